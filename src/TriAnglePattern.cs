/*
 * Spawns a scripted run of triangles and paired bubbles with manual angles and colors, pausing 0.5
 * s between groups, then waits 2.5 s, calls the mode's startSpawns and destroys this component.
 */
using UnityEngine;
using System.Collections;

public class TriAnglePattern : AbstractSpawnPattern {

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
			// 360 / 180 is integer 2, so the step is 2π/3 and this group lands at 0°, 120° and
			// 240°.
			spawnAngle += 360 / 180 * Mathf.PI / 3;
		}
		
		yield return new WaitForSeconds(0.5f);
		bh.spawnColor = (BubbleColor)(++colorIndex % 4);
		spawnAngle = 60f / 180 * Mathf.PI;
		for(int i = 0; i < 3; i++){
			bh.spawnAngle = spawnAngle;
			bh.spawn();
			spawnAngle += 360 / 180 * Mathf.PI / 3;
		}
		yield return new WaitForSeconds(0.5f);
		
		
		// Keeps the second color, at 30°, 150° and 270°.
		spawnAngle = 30f / 180 * Mathf.PI;
		for(int i = 0; i < 3; i++){
			bh.spawnAngle = spawnAngle;
			bh.spawn();
			spawnAngle += 360 / 180 * Mathf.PI / 3;
		}
		yield return new WaitForSeconds(0.5f);
		
		spawnAngle = -30f / 180 * Mathf.PI;
		bh.spawnColor = (BubbleColor)(++colorIndex % 4);
		// Steps alternate 30° and 90°, giving -30°, 0°, 90°, 120°, 210° and 240°.
		for(int i = 0; i < 6; i++){
			bh.spawnAngle = spawnAngle;
			bh.spawn();
			if(i % 2 == 1){
				spawnAngle += 90f / 180 * Mathf.PI;
			} else {
				spawnAngle += 30f / 180 * Mathf.PI;
			}
		}
		
		yield return new WaitForSeconds(0.5f);
		spawnAngle = 20f / 180 * Mathf.PI;
		bh.spawnColor = (BubbleColor)(++colorIndex % 4);
		// Colors alternate between the current index and the next, starting with the current;
		// angles step 40° then 80°, giving 20°, 60°, 140°, 180°, 260° and 300°.
		for(int i = 0; i < 6; i++){
			bh.spawnAngle = spawnAngle;
			bh.spawn();
			if(i % 2 == 0){
				bh.spawnColor = (BubbleColor)((colorIndex + 1) % 4);
			} else {
				bh.spawnColor = (BubbleColor)(colorIndex % 4);
			}
			if(i % 2 == 1){
				spawnAngle += 80f / 180 * Mathf.PI;
			} else {
				spawnAngle += 40f / 180 * Mathf.PI;
			}
		}
		
		yield return new WaitForSeconds(0.5f);
		// These three use the color left by the last loop step, the current index, at 40°, 160°
		// and 280°.
		spawnAngle = 40f / 180 * Mathf.PI;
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
