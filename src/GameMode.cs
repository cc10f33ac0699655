/*
 * Base behaviour for game modes that drive the ring of bubbles held by BubblesHandler. run plays a
 * rotation intro, subclasses decide when spawning starts, and stop or an out-of-range bubble ends
 * the game. The intro and outro coroutines turn the handler's transform to a multiple of 60
 * degrees and share one SmoothDamp velocity field. Subclasses override the empty hooks and
 * getAllBubbles, which destroyAllBubbles uses to decide what to clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class GameMode : MonoBehaviour {

	protected GameManager gameManager;
	protected float transitionDuration = 0.6f;

	public RoundStats round;

	/// <summary>
	/// SmoothDamp carries this between frames. The outro resets it before turning, while the intro
	/// reuses whatever it already holds.
	/// </summary>
	private Vector3 smoothDampVelocity = new Vector3();

	protected virtual void Awake() {
		gameManager = GameManager.Instance;
	}

	public virtual void run() {
		// play intro animation
		StartCoroutine(introTransitionAnimation());
	}

	public virtual void startSpawns() {

	}

	public virtual void stop() {
		BubblesHandler.Instance.automaticSpawn = false;
		BubblesHandler.Instance.touchEnabled = false;
		StopAllCoroutines ();

		gameManager.gameStopped ();
	}

	// destroy all bubbles
	public virtual void destroyAllBubbles(bool immediate = false) {

		foreach (AbstractBubble bubble in getAllBubbles()) {
			if (bubble != null) {

				// Collided bubbles are destroyed without scoring unless immediate is set, and a
				// bubble 10 units from the world origin passes 2 as the timing argument.
				// Uncollided bubbles are removed at once.
				if (!immediate && bubble.hasCollided) {
					bubble.StartCoroutine (bubble.startDestruction (bubble.transform.position.magnitude / 5, scoreType : ScoreHandler.SCORETYPE.SCORELESS));
				} else {
					DestroyImmediate (bubble.gameObject);
				}
			}
		}
	}

	/*
	 * the outro rotation animation that is played at the end of a game
	 * also destroys all remaining bubbles and triggers the start of a new game
	 */
	protected virtual IEnumerator outroTransitionAnimation(bool autoRunNextGame = true) {
		yield return new WaitForSeconds (0.5f);

		Transform ringTransform = BubblesHandler.Instance.transform;
		// Aims two 60-degree steps past the current step: at z = 75, (int)(75/60) is 1, so the
		// target is 180.
		Vector3 targetRingAngle = new Vector3 (0, 0, ((int)(ringTransform.eulerAngles.z / 60) + 2) * 60);
		smoothDampVelocity = new Vector3 ();

		// Exits once the remaining gap is within about one step, and unlike the intro it never
		// snaps to the target.
		while (ringTransform != null && Mathf.Abs((ringTransform.eulerAngles - targetRingAngle).z % 360) > 60.1f) {
			Vector3 next = Vector3.SmoothDamp (ringTransform.eulerAngles, targetRingAngle, ref smoothDampVelocity, transitionDuration);
			// eulerAngles reads back in the 0–360 range, so once a frame passes 360 the target
			// drops by 360 to keep the same gap.
			if (next.z > 360) {
				targetRingAngle.z -= 360;
			}
			ringTransform.eulerAngles = next;
			yield return null;
		}

		// gameStopped is called only when autoRunNextGame is set. Bubbles are then cleared without
		// animation.
		if (autoRunNextGame && gameManager != null) {
			gameManager.gameStopped();
		}

		destroyAllBubbles(true);

		if (gameManager != null) {
			gameManager.checkBubbleDistance(null);
		}
	}

	/*
	 * the intro rotation animation that is played at the beginning of a game
	 */
	protected virtual IEnumerator introTransitionAnimation(bool autoReenableTouch = true) {
		BubblesHandler.Instance.touchEnabled = false;

		Transform ringTransform = BubblesHandler.Instance.transform;
		Vector3 targetRingAngle = new Vector3 (0, 0, ((int)(ringTransform.eulerAngles.z / 60) + 2) * 60);

		while (Mathf.Abs((ringTransform.eulerAngles - targetRingAngle).z % 360) > 0.3f) {
			Vector3 next = Vector3.SmoothDamp (ringTransform.eulerAngles, targetRingAngle, ref smoothDampVelocity, transitionDuration);
			if (next.z > 360) {
				targetRingAngle.z -= 360;
			}
			ringTransform.eulerAngles = next;
			yield return null;
		}

		ringTransform.eulerAngles = targetRingAngle;

		// Callers that re-enable touch themselves pass false, as MixedMode does.
		if (autoReenableTouch && BubblesHandler.Instance != null) {
			BubblesHandler.Instance.touchEnabled = true;
		}
	}

	// spawn as many bubbles as are specified
	public virtual void spawnMultipleBubbles(int bubblesAmount = 6, BubbleColor bubbleColor = BubbleColor.auto) {
		BubblesHandler.Instance.randomSpawnAngle = false;
		// Spaces the bubbles evenly from a random start angle: with 6 bubbles each step is 2π/6,
		// which is 60 degrees.
		float angle = Random.Range(0.0f, 2 * Mathf.PI);
		for (int i = 0; i < bubblesAmount; i++) {
			BubblesHandler.Instance.spawnAngle = angle;

			if (bubbleColor == BubbleColor.auto) {
				BubblesHandler.Instance.spawnColor = AbstractBubble.getRandomColor ();
			} else {
				BubblesHandler.Instance.spawnColor = bubbleColor;
			}
			BubblesHandler.Instance.spawn ();
			angle += (2 * Mathf.PI) / bubblesAmount;
		}
		// Afterwards this restores automatic colour and random angles, whatever they were before
		// the call.
		BubblesHandler.Instance.spawnColor = BubbleColor.auto;
		BubblesHandler.Instance.randomSpawnAngle = true;
	}

	protected virtual void setDifficulty() {

	}

	public virtual void removeBlock(AbstractBubble block) {

	}

	public virtual void hasPositionedBubble() {

	}

	public virtual void bubbleOutOfRange(AbstractBubble bubble) {
		gameManager.gameRunning = false;

		// A spawn delay of float.MaxValue and a speed of 0 freeze spawning and movement before the
		// remaining bubbles turn grey.
		BubblesHandler.Instance.spawnDelay = float.MaxValue;
		BubblesHandler.Instance.speed = 0;

		foreach (AbstractBubble b in BubblesHandler.Instance.bubbles) {
			if (b != null) {
				b.StartCoroutine (b.changeColor (Color.grey, b.transform.position.magnitude / 5));
			}
		}
	}

	public virtual List<AbstractBubble> getAllBubbles() {
		return BubblesHandler.Instance.bubbles;
	}

	public abstract void bubbleGroupDestroyed (int count, Bubble startingBubble);
}
