/*
 * Spawns eight pairs of opposite bubbles, turning the pair a little each step and changing color
 * per pair, then returns control to the game mode.
 */
using UnityEngine;
using System.Collections;

public class SpiralPattern : AbstractSpawnPattern {

	public override IEnumerator startAnimation (GameMode mode)
	{
		float spawnAngle = 0;
		int colorIndex = (int)AbstractBubble.getRandomColor ();
		bh.spawnColor = (BubbleColor)colorIndex;
		yield return new WaitForSeconds(0.5f);
		for (int i = 0; i < 8; i++) {
			bh.spawnAngle = spawnAngle;
			bh.spawn();
			// Adding π twice puts the second bubble opposite the first and brings the angle round
			// by a full 2π.
			spawnAngle += Mathf.PI;
			bh.spawnAngle = spawnAngle;
			bh.spawn();
			spawnAngle += Mathf.PI;
			
			// Extra turn after each pair: none after pair 0, 15° after pairs 1–4 and 7, 7.5° after
			// pairs 5–6.
			if ((i >= 1 && i <= 4) || i > 6) {
				spawnAngle += 15f / 180 * Mathf.PI;
			} else if (i > 4 && i <= 6) {
				spawnAngle += 7.5f / 180 * Mathf.PI;
			}

			bh.spawnColor = (BubbleColor)(++colorIndex % 4);
			
			yield return new WaitForSeconds(0.5f);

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
