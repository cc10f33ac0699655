/*
 * Spawns bubbles one at a time, four frames apart, in rows whose count setDifficulty fixes at two,
 * cycling through four colors from a random start; after 2.5 s it calls the mode's startSpawns and
 * destroys itself.
 */
using UnityEngine;
using System.Collections;

public class FilledCirclePattern : AbstractSpawnPattern {

	public override IEnumerator startAnimation (GameMode mode)
	{
		setDifficulty();
		int startIndex = Random.Range(0, 4);
		while (currentRow <= rows) {
			for (int j = 0; j < currentRow * 6; j++) {
				BubbleColor color = (BubbleColor)(startIndex++ % 4);
				BubblesHandler.Instance.spawnColor = color;
				// Row r holds 6r bubbles spaced π/(3r) apart, so row 1 has six at 60° steps and
				// row 2 has twelve at 30° steps.
				BubblesHandler.Instance.spawnAngle = Mathf.PI / currentRow / 3 * j;
				BubblesHandler.Instance.spawn();
				yield return null;
				yield return null;
				yield return null;
				yield return null;
			}
			currentRow++;
			yield return new WaitForSeconds(0.175f);
		}
		yield return new WaitForSeconds(2.5f);
		mode.startSpawns();
		Destroy(this);
	}
	
	protected override void setDifficulty(){
		rows = 2;
	}
}
