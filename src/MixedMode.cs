/*
 * Game mode in which a spawn pattern fills the ring, after which bubbles keep spawning and, past
 * score thresholds, timed events drop rings of bubbles or destroyable blocks. Each popped group
 * speeds the game up and schedules a LateUpdate check that destroys bubbles no longer linked to
 * the centre or to any block. When nothing touches the centre or a block, the round is cleared and
 * restartRoutine plays the outro and intro with a new pattern. Blocks are kept in a list so they
 * take part in connectivity, colour switching, greying and clearing.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MixedMode : GameMode {

	public GameObject blockDummy;
	public GameObject colorSwitchingBlockDummy;
	public GameObject destroyableBlockDummy;

	/// <summary>
	/// Blocks spawned this round. Entries can be null after destruction, so every loop checks for
	/// null.
	/// </summary>
	public List<Block> blocks;

	/// <summary>
	/// bubbleGroupDestroyed sets this and LateUpdate consumes it once, so the connectivity check
	/// runs after that frame's updates.
	/// </summary>
	private bool checkConnectedLateUpdate;
	private Bubble destructionStartingBubble;

	private float currentEventDelay;
	private float startEventDelay = 20.0f;
	private float minEventDelay = 7.0f;

	private AbstractSpawnPattern currentPattern;
	private int bubblesAmount = 6;

	/// <summary>
	/// Half the score needed for the next difficulty jump.
	/// </summary>
	private int lastDifficultyJump = 50000;
	private bool eventRoutineRunning;

	void LateUpdate() {
		if (checkConnectedLateUpdate) {
			checkConnectedLateUpdate = false;
			checkForConnectedBubbles (destructionStartingBubble);
		}
	}

	public override void run() {
		round = new RoundStats();
		round.init();

		eventRoutineRunning = false;
		currentEventDelay = startEventDelay;

		BubblesHandler.Instance.automaticSpawn = false;

		BubblesHandler.Instance.randomSpawnAngle = false;

		blocks = new List<Block> ();

		// A pattern left from an earlier round is destroyed before introRoutine adds a new one.
		if (currentPattern != null) {
			Destroy (currentPattern);
			currentPattern = null;
		}

		StartCoroutine (introRoutine ());
	}

	IEnumerator introRoutine() {
		// play intro animation
		yield return StartCoroutine(introTransitionAnimation(false));

		// The integer Random.Range excludes its upper bound, so each of the four patterns is
		// equally likely.
		switch (UnityEngine.Random.Range (0, 4)) {
		case 0:
			currentPattern = gameObject.AddComponent<FilledCirclePattern>();
			break;
		case 1:
			currentPattern = gameObject.AddComponent<FlowerPattern>();
			break;
		case 2:
			currentPattern = gameObject.AddComponent<StarPattern>();
			break;
		case 3:
			currentPattern = gameObject.AddComponent<TriAnglePattern>();
			break;
		}

		if (!UIHandler.Instance.gamePaused) {
			gameManager.gameRunning = true;
		}

		yield return StartCoroutine (currentPattern.startAnimation(this));
	}

	public override void startSpawns() {
		BubblesHandler.Instance.touchEnabled = true;
		BubblesHandler.Instance.randomSpawnAngle = true;
		BubblesHandler.Instance.automaticSpawn = true;
		BubblesHandler.Instance.spawnColor = BubbleColor.auto;
	}

	IEnumerator eventRoutine() {
		eventRoutineRunning = true;

		while (true) {
			BubblesHandler.Instance.automaticSpawn = true;
			// Spawning runs for half the event delay minus 1.2 spawn delays: with a delay of 20
			// and a spawnDelay of 2, that is 10 - 2.4 = 7.6 seconds.
			yield return new WaitForSeconds(currentEventDelay / 2 - 1.2f * BubblesHandler.Instance.spawnDelay);

			BubblesHandler.Instance.automaticSpawn = false;

			// Waits until 0.5 seconds plus 1.15 spawn delays have passed since the last spawn.
			yield return new WaitForSeconds(0.5f + 1.15f * BubblesHandler.Instance.spawnDelay - Time.time + BubblesHandler.Instance.lastSpawnTime);

			int chosen;

			// Below 6000 points the event is a ring of 3 bubbles and below 10000 a ring of 6.
			// Above that it is a coin flip between a ring of 6 and a destroyable block.
			if (ScoreHandler.Instance.getScore() < 6000) {
				chosen = 0;
				bubblesAmount = 3;
			} else if (ScoreHandler.Instance.getScore() < 10000) {
				chosen = 0;
				bubblesAmount = 6;
			} else {
				chosen = UnityEngine.Random.Range (0, 2);
				bubblesAmount = 6;
			}

			if (chosen == 0) {
				spawnMultipleBubbles (bubblesAmount, BubbleColor.auto);
			}
			
			if (chosen == 1) {
				spawnBlock (destroyableBlockDummy);
			}

			// wait until has finished and recharged
			yield return new WaitForSeconds(1.2f * BubblesHandler.Instance.spawnDelay);

			BubblesHandler.Instance.automaticSpawn = true;

			// wait until next event
			yield return new WaitForSeconds(currentEventDelay / 2);
		}
	}

	private void spawnBlock(GameObject blockDummy) {
		// Places the block on the virtual spawn circle at a random angle around the ring's centre.
		float angle = UnityEngine.Random.Range (0, 2 * Mathf.PI);

		Vector3 pos = BubblesHandler.Instance.transform.position;
		pos.x += Mathf.Cos (angle) * BubblesHandler.Instance.virtualSpawnRadius;
		pos.y += Mathf.Sin (angle) * BubblesHandler.Instance.virtualSpawnRadius;

		GameObject newBlock = Instantiate (blockDummy, pos, Quaternion.identity);

		Block block = newBlock.GetComponent<Block> ();
		blocks.Add (block);
	}

	// stop game and all coroutines
	public override void stop() {
		base.stop ();
	}

	// react to destruction
	public override void bubbleGroupDestroyed(int count, Bubble startingBubble) {
		// Each popped group shortens spawnDelay by 1.6% and raises speed by 1.5%, clamped to the
		// GameManager's current limits. Event delay and joker chance drop by 1% down to their
		// floors.
		BubblesHandler.Instance.spawnDelay = Mathf.Max (BubblesHandler.Instance.spawnDelay * 0.984f, gameManager.currentSpawnDelayMin);
		BubblesHandler.Instance.speed = Mathf.Min (BubblesHandler.Instance.speed * 1.015f, gameManager.currentSpeedMax);

		currentEventDelay = Mathf.Max (currentEventDelay * 0.99f, minEventDelay);

		gameManager.jokerPossibility = Mathf.Max(gameManager.jokerPossibility *  0.99f, gameManager.currentJokerPossibilityMin);

		// The check is deferred to LateUpdate, so if several groups pop in one frame, only the
		// last starting bubble is kept.
		checkConnectedLateUpdate = true;
		destructionStartingBubble = startingBubble;

		round.logEvent(RoundStats.RoundEventType.POP, startingBubble != null ? startingBubble.color : BubbleColor.auto, count);

		// jump difficulty thresholds
		if (ScoreHandler.Instance.getScore () > lastDifficultyJump * 2) {
			lastDifficultyJump *= 2;
			gameManager.currentSpawnDelayMin *= 0.94f;
			gameManager.currentSpeedMax *= 1.06f;

			minEventDelay *= 0.94f;
		}
	}

	// start a new round of the game
	private void refillGame() {
		BubblesHandler.Instance.automaticSpawn = false;
		BubblesHandler.Instance.randomSpawnAngle = false;
		BubblesHandler.Instance.touchEnabled = false;

		StartCoroutine (restartRoutine ());
	}

	IEnumerator restartRoutine() {
		gameManager.gameRunning = false;

		// play outro animation
		yield return StartCoroutine(outroTransitionAnimation(false));

		yield return StartCoroutine(introRoutine());

		setDifficulty ();

		// Above 1000 points the event routine restarts straight after a refill. Otherwise
		// checkForConnectedBubbles starts it later, above 10000.
		if (ScoreHandler.Instance.getScore () > 1000) {
			StartCoroutine(eventRoutine());
		}
	}

	// remove all remaining blocks and bubbles
	private void removeAllBlocksAndBubbles() {
		BubblesHandler.Instance.reset (false);

		AudioHandler.Instance.play (AudioHandler.SOUNDTYPE.CLEAR, BubbleColor.auto);

		blocks = new List<Block> ();
	}

	private void checkForConnectedBubbles(Bubble startingBubble) {
		// start event
		if (!eventRoutineRunning && ScoreHandler.Instance.getScore() > 10000) {
			StartCoroutine(eventRoutine());
		}

		// check for unconnected bubbles
		List<AbstractBubble> contacting = BubblesHandler.Instance.getContactingBubbles(BubblesHandler.Instance.transform.position);
		foreach (Block b in blocks) {
			if (b != null) {
				contacting.AddRange(BubblesHandler.Instance.getContactingBubbles(b.transform.position));
			}
		}

		List<AbstractBubble> connected = new List<AbstractBubble>();
		connected = BubblesHandler.Instance.getConnectedBubbles(contacting, connected);

		int count = 0;
		Vector3 center = (startingBubble != null) ? startingBubble.transform.position : Vector3.zero;

		foreach (AbstractBubble b in BubblesHandler.Instance.bubbles) {
			if (b != null) {
				// The exact type checks leave out subclasses, so only plain bubbles and jokers are
				// destroyed when cut off, never blocks.
				if (b.GetType () == typeof(Bubble) || b.GetType () == typeof(Joker)) {
					if (!connected.Contains (b) && !b.inDestruction && b.hasCollided) {
						 
						// The timing argument grows with distance from the popped bubble, so a
						// loose bubble 5 units away passes 1.
						b.StartCoroutine(b.startDestruction((center - b.transform.position).magnitude / 5, scoreType : ScoreHandler.SCORETYPE.UNCONNECTED));

						ScoreHandler.Instance.addToScoreSingle(ScoreHandler.SCORETYPE.UNCONNECTED, b.color);

						count++;
					}
				}
			}
		}

		if (count > 0) {
			ScoreHandler.Instance.addToScoreGroup(count, ScoreHandler.SCORETYPE.UNCONNECTED);
			round.logEvent(RoundStats.RoundEventType.UNCONNECTED, BubbleColor.auto, count);

			gameManager.checkBubbleDistance(null);
		}

		// clear round
		if (contacting.Count == 0) {
			StopAllCoroutines ();
			eventRoutineRunning = false;

			ScoreHandler.Instance.addToScoreSingle(ScoreHandler.SCORETYPE.CLEAR, BubbleColor.auto);

			removeAllBlocksAndBubbles();
			refillGame();
		}
	}

	public override void removeBlock(AbstractBubble bubble) {
		// Only objects carrying a Block component are removed from the list; anything else is
		// ignored.
		Block block = bubble.GetComponent<Block> ();
		if (block != null) {
			blocks.Remove (block);
		}
	}

	// switch colors of color switching blocks
	public override void hasPositionedBubble() {
		foreach (Block b in blocks) {

			if (b == null) {
				continue;
			}

			ColorSwitchingBlock colorSwitchingBlock = b.GetComponent<ColorSwitchingBlock> ();

			if (colorSwitchingBlock != null) {
				colorSwitchingBlock.switchColor ();
			}
		}
	}

	// handles a bubble outside of the play area
	public override void bubbleOutOfRange(AbstractBubble bubble) {
		// The analytics event is logged before base greys the bubbles. stop then ends this mode's
		// coroutines and notifies the GameManager.
		AnalyticsHandler.Instance.logEvent (AnalyticsHandler.CATEGORY_GAME, "Finished", 0, string.Empty);

		base.bubbleOutOfRange (bubble);

		foreach (Block b in blocks) {
			if (b != null) {
				b.StartCoroutine (b.changeColor (Color.grey, b.transform.position.magnitude / 5));
			}
		}

		stop ();

		AudioHandler.Instance.stop (AudioHandler.SOUNDTYPE.DANGER);

		ScoreHandler.Instance.gameFinished ();
	}

	public override List<AbstractBubble> getAllBubbles() {
		// Builds a new list with live blocks first and then the handler's bubbles, so
		// destroyAllBubbles clears the blocks too.
		List<AbstractBubble> bubbles = new List<AbstractBubble> ();
		foreach(Block b in blocks) {
			if (b != null) {
				bubbles.Add (b);
			}
		}
		bubbles.AddRange (BubblesHandler.Instance.bubbles);

		return bubbles;
	}
}
