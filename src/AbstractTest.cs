/*
 * Base for automated tests of the bubble game. Start saves the spawn delay and speed, and runTest
 * stores the calling handler and the start time, then restores that saved state. testFinished
 * reports the elapsed unscaled time back to the handler.
 */
using UnityEngine;

public class AbstractTest : MonoBehaviour {

	private float startTime;
	public float duration;

	protected BubblesHandler bubblesHandler;

	private float defaultSpawnDelay;
	private float defaultSpeed;

	protected TestHandler testHandler;

	public string testResult = string.Empty;

	protected virtual void Awake(){
		bubblesHandler = BubblesHandler.Instance;
	}

	protected virtual void Start(){
		bubblesHandler = BubblesHandler.Instance;
		defaultSpawnDelay = bubblesHandler.spawnDelay;
		defaultSpeed = bubblesHandler.speed;
	}

	public virtual void runTest(TestHandler handler){
		testHandler = handler;
		// Unscaled time keeps the measured duration independent of Time.timeScale.
		startTime = Time.unscaledTime;
		resetBubblesHandler();
	}

	protected virtual void testFinished(){
		duration = Time.unscaledTime - startTime;
		testHandler.testComplete();
	}

	protected void resetBubblesHandler(){
		bubblesHandler.reset(false);
		ScoreHandler.Instance.resetScore();
		// Writing back the values saved in Start undoes changes a test made, such as the delay set
		// by deactivateAutoSpawn.
		bubblesHandler.spawnDelay = defaultSpawnDelay;
		bubblesHandler.speed = defaultSpeed;
	}

	protected void deactivateAutoSpawn(){
		bubblesHandler.randomSpawnAngle = false;
		bubblesHandler.spawnDelay = float.MaxValue;
	}

}
