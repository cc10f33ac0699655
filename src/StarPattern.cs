/*
 * Spawns nine bubbles at 120° steps, so each of three spokes gets three bubbles, with a one-second
 * pause between groups of three and a new color per bubble.
 */
using UnityEngine;
using System.Collections;

public class StarPattern : AbstractSpawnPattern {

	public override IEnumerator startAnimation (GameMode mode)
	{
		float spawnAngle = 0;
		int colorIndex = (int)AbstractBubble.getRandomColor ();
		bh.spawnColor = (BubbleColor)colorIndex;
		yield return new WaitForSeconds(0.5f);
		for (int i = 0; i < 8 + 1; i++) {
			if (i % 3 == 0 && i != 0) {
				yield return new WaitForSeconds (1f);
			}
			// The index advances before the first spawn, so the opening color is the one after the
			// random pick.
			bh.spawnColor = (BubbleColor)(++colorIndex % 4);
			bh.spawnAngle = spawnAngle;
			bh.spawn ();
			
			spawnAngle += 360f / 3 / 180 * Mathf.PI;
		}
		yield return new WaitForSeconds(2.5f);
		
		mode.startSpawns();
		Destroy(this);
	}
	
	protected override void setDifficulty(){
		rows = 2;
		if(ScoreHandler.Instance.getScore() > 30000){
			rows = 3;
		}
		if(ScoreHandler.Instance.getScore() > 100000){
			rows = 4;
		}
	}
}
