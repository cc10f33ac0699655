/*
 * Spawns a fixed three-stage flower with manual angles, moving to the next of four colors for each
 * stage, then after 2.5 s calls the mode's startSpawns and destroys this component.
 */
using UnityEngine;
using System.Collections;

public class FlowerPattern : AbstractSpawnPattern {

	public override IEnumerator startAnimation (GameMode mode)
	{
		bh.automaticSpawn = false;
		bh.randomSpawnAngle = false;
		
		float spawnAngle = 0;
		int colorIndex = (int)AbstractBubble.getRandomColor ();
		bh.spawnColor = (BubbleColor)colorIndex;
		for(int i = 0; i < 3; i++){
			bh.spawnAngle = spawnAngle;
			bh.spawn();
			// 360 / 180 is integer division giving 2, so each step is 2π/3 and the bubbles land at
			// 0°, 120° and 240°.
			spawnAngle += 360 / 180 * Mathf.PI / 3;
		}
		yield return new WaitForSeconds(0.5f);
		colorIndex = (++colorIndex) % 4;
		bh.spawnColor = (BubbleColor)colorIndex;
		// Six bubbles at 30°, 90°, … 330°, between the first three.
		spawnAngle = 30f / 180 * Mathf.PI;
		for(int i = 0; i < 6; i++){
			bh.spawnAngle = spawnAngle;
			bh.spawn();
			spawnAngle += 60f / 180 * Mathf.PI;
		}
		yield return new WaitForSeconds(0.5f);
		colorIndex = (++colorIndex) % 4;
		bh.spawnColor = (BubbleColor)colorIndex;
		// Three more at 60°, 180° and 300°.
		spawnAngle = 60f / 180 * Mathf.PI;
		for(int i = 0; i < 3; i++){
			bh.spawnAngle = spawnAngle;
			bh.spawn();
			spawnAngle += 360 / 180 * Mathf.PI / 3;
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
