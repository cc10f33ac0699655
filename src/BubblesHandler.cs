/*
 * Keeps the play field centre as a singleton and owns the list of live bubbles. Each frame it
 * turns a touch or mouse drag into rotation of the whole field and spawns a new bubble on a ring
 * around itself when the timer runs out. It also walks contact lists outward from its centre to
 * find which settled bubbles are still connected, and destroys the rest with an UNCONNECTED score.
 * GameManager destroys and recreates it for every game, calling reset first.
 */
using UnityEngine;
using System.Collections.Generic;

public class BubblesHandler : MonoBehaviour {	
	/// <summary>
	/// Assigned in Awake, so a newly created handler replaces the old reference.
	/// </summary>
	public static BubblesHandler Instance;
	public GameObject bubbleDummy;
	public GameObject jokerDummy;
	public GameObject blockDummy;
    public GameObject bombDummy;
	[HideInInspector]
	public float lastSpawnTime;
	[HideInInspector]
	public Transform myTransform;
	[HideInInspector]
	public List<AbstractBubble> bubbles = new List<AbstractBubble>();
    [HideInInspector]
	public bool touchEnabled = true;
	public float autoRotationSpeed;

	/// <summary>
	/// auto chooses between a random normal colour and a joker; any other value forces that kind of
	/// spawn.
	/// </summary>
	public BubbleColor spawnColor = BubbleColor.auto;
	public bool automaticSpawn = true;
    public bool randomSpawnAngle = true;
    public float maxRadius;
    public float blockRadius;
    public float spawnAngle;
	public float spawnDelay = 1f;
	public float speed = 1f;
    /// <summary>
    /// spawnRadius is the distance Joker uses to decide whether it may rotate; new bubbles are
    /// placed at virtualSpawnRadius.
    /// </summary>
    public float spawnRadius = 2.815f;
    public float virtualSpawnRadius = 5f;

	private bool isRotating;
	private bool rotatingLeft;
	private bool rotatingTop;
	private float offsetAngle;
	private float newAngle;
	
    public Sprite[] bubbleSprites;

	// Use this for initialization
	void Awake() {
		Instance = this;
		lastSpawnTime = Time.time;
		myTransform = transform;
		// Radius of the centre's own collider, used as the base for the contact search around the
		// centre.
		blockRadius = GetComponent<CircleCollider2D>().radius;
    }


	/// <summary>
	/// Last drag position; besides driving rotation it also aims spawns away from the finger.
	/// </summary>
	Vector2 lastTouchPos = new Vector2();
	/// <summary>
	/// Each axis of a drag adds d cubed times 5 plus d times 50 degrees; for example a 0.2 unit
	/// drag gives 0.04 + 10 = 10.04 degrees.
	/// </summary>
	float cubicFactor = 5f;
	float linearFactor = 50f;
	Vector2 deltaPos = new Vector2();
	
	// Update is called once per frame
	void Update () {
        handleTouch();

		// Spawns when more than spawnDelay seconds of game time have passed since the last one.
		if (Time.time - lastSpawnTime > spawnDelay && automaticSpawn) {
			lastSpawnTime = Time.time;
			spawn();
		}

		// Adds a fixed angle every frame, so automatic rotation speed follows the frame rate.
		transform.Rotate(Vector3.forward * autoRotationSpeed);
	}
	
	private Vector2 getTouchPosition() {
		if (Application.isMobilePlatform) {
			// On mobile only the first touch is used.
			return Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);	
		} else {
			return Camera.main.ScreenToWorldPoint(Input.mousePosition);	
		}
	}

	private bool isTouching() {
		if (Application.isMobilePlatform) {
			return Input.touchCount > 0;
		} else {
			return Input.GetMouseButton(0);
		}
	}
	
	private void handleTouch() {
		if (GameManager.Instance.gameRunning && isTouching() && touchEnabled) {
			calcRotation();
			transform.eulerAngles = new Vector3(0, 0, newAngle);
		} else {
			// Clearing this makes the next touch re-anchor instead of jumping by the distance
			// moved while released.
			isRotating = false;
		}
	}

    public void spawnBomb(Vector3 position) {
        var bomb = Instantiate(bombDummy, position, Quaternion.identity);
        bomb.GetComponent<AbstractBubble>().setColor(BubbleColor.bomb);
        if (GameManager.Instance.currentMode.round != null) {
            GameManager.Instance.currentMode.round.logEvent(RoundStats.RoundEventType.SPAWN, bomb.GetComponent<AbstractBubble>().color);
        }
        bubbles.Add(bomb.GetComponent<AbstractBubble>());
    }

	private void calcRotation() {
		Vector2 position = getTouchPosition();

		// The first frame of a drag only records the anchor and the current field angle.
		if (!isRotating) {
			rotatingLeft = position.x < 0;
			rotatingTop = position.y > 0;
			isRotating = true;
			lastTouchPos = position;
			offsetAngle = transform.eulerAngles.z;
			newAngle = offsetAngle;
			return;
		}

		deltaPos = position - lastTouchPos;
		rotatingLeft = position.x < 0;
		rotatingTop = position.y > 0;
		newAngle = offsetAngle;
		
		// Signs follow the quadrant so a drag around the centre turns the field the same way. For
		// example, on the right side, dragging up 0.1 adds 0.005 + 5 = 5.005 degrees; the same
		// drag on the left subtracts it.
		if (rotatingLeft) {
			newAngle += -deltaPos.y * deltaPos.y * deltaPos.y * cubicFactor - deltaPos.y * linearFactor;
		} else {
			newAngle += deltaPos.y * deltaPos.y * deltaPos.y * cubicFactor + deltaPos.y * linearFactor;
		}
		
		if (rotatingTop) {
			newAngle -= deltaPos.x * deltaPos.x * deltaPos.x * cubicFactor + deltaPos.x * linearFactor;
		} else {
			newAngle += deltaPos.x * deltaPos.x * deltaPos.x * cubicFactor + deltaPos.x * linearFactor;
		}

		// The running offset is wrapped by % 360, which keeps it between -360 and 360, while
		// newAngle is applied unwrapped.
		offsetAngle = newAngle % 360;
		lastTouchPos = position;
	}

	public void spawn() {
        float angle;
        float touchAngle = Mathf.Atan2(lastTouchPos.y, lastTouchPos.x);
        if (randomSpawnAngle) { 
            // The range starts π/8 past the last touch angle and spans 1.75π, ending π/8 before
            // it, so a 45 degree sector centred on the last touch is never used. Without random
            // spawning, spawnAngle is used as radians.
            angle = Random.Range(0f, Mathf.PI * 1.75f) + touchAngle + Mathf.PI / 8f;
        } else {
            angle = spawnAngle;
        }

		Vector3 spawnPosition = myTransform.position;
        spawnPosition.x += Mathf.Cos(angle) * virtualSpawnRadius;
        spawnPosition.y += Mathf.Sin(angle) * virtualSpawnRadius;
		
		GameObject b;
		// An explicit normal colour, or auto with a roll above jokerPossibility, makes a normal
		// bubble. An explicit block or bomb makes that prefab, and every other case becomes a
		// joker; for example a jokerPossibility of 0.05 makes about 5% of auto spawns jokers.
		if ((spawnColor != BubbleColor.auto && spawnColor < BubbleColor.joker) || (Random.value > GameManager.Instance.jokerPossibility && spawnColor == BubbleColor.auto)) {
			b = Instantiate(bubbleDummy, spawnPosition, Quaternion.identity);
			b.GetComponent<AbstractBubble>().setColor(spawnColor != BubbleColor.auto ? spawnColor : AbstractBubble.getRandomColor());
		} else if (spawnColor == BubbleColor.block) {
			b = Instantiate(blockDummy, spawnPosition, Quaternion.identity);
			b.GetComponent<AbstractBubble>().setColor(BubbleColor.block);
		} else if (spawnColor == BubbleColor.bomb) {
            b = Instantiate(bombDummy, spawnPosition, Quaternion.identity);
            b.GetComponent<AbstractBubble>().setColor(BubbleColor.bomb);
        } else {
			b = Instantiate(jokerDummy, spawnPosition, Quaternion.identity);
			b.GetComponent<AbstractBubble>().setColor(BubbleColor.joker);
		}
		
		if (GameManager.Instance.currentMode.round != null) {
			GameManager.Instance.currentMode.round.logEvent(RoundStats.RoundEventType.SPAWN, b.GetComponent<AbstractBubble>().color);
		}
		bubbles.Add(b.GetComponent<AbstractBubble>());
	}

	/// <summary>
	/// Contacts around the centre seed the walk. Every settled, live bubble the walk does not reach
	/// is destroyed and scored as unconnected, using its distance from the starting bubble, or from
	/// the origin when that is null.
	/// </summary>
	public void checkForConnectedBubbles(Bubble startingBubble) {
		List<AbstractBubble> contactingBubbles = getContactingBubbles(transform.position);
		List<AbstractBubble> connectedBubbles = new List<AbstractBubble>();
		connectedBubbles = getConnectedBubbles(contactingBubbles, connectedBubbles);
        Vector3 pos = startingBubble != null ? startingBubble.transform.position : Vector3.zero;
        foreach (AbstractBubble b in bubbles) {
            if (!connectedBubbles.Contains(b) && b != null && !b.inDestruction && b.hasCollided) {
                    b.StartCoroutine(b.startDestruction((pos - b.transform.position).magnitude / 5f, true, ScoreHandler.SCORETYPE.UNCONNECTED));
                    ScoreHandler.Instance.addToScoreSingle(ScoreHandler.SCORETYPE.UNCONNECTED, b.color);
            }
        } 
	}
	
	public List<AbstractBubble> getContactingBubbles(Vector3 pos) {
		List<AbstractBubble> contactingBubbles = new List<AbstractBubble>();
		// Only settled, live bubbles that are neither blocks nor bombs count as touching the
		// centre, within 1.3 times the centre radius.
		Collider2D[] colliders = Physics2D.OverlapCircleAll(pos, blockRadius * 1.3f);
		foreach (Collider2D col in colliders) {
			AbstractBubble sb = col.GetComponent<AbstractBubble>();
			if (col.gameObject != this.gameObject && sb != null &&  sb.hasCollided && !sb.inDestruction && sb.color != BubbleColor.block && sb.color != BubbleColor.bomb) {
				contactingBubbles.Add(sb);
			}
		}
		return contactingBubbles;
	}

	public List<AbstractBubble> getConnectedBubbles(List<AbstractBubble> contactingBubbles, List<AbstractBubble> connectedBubbles) {
		foreach (AbstractBubble sb in contactingBubbles) {
			if (sb != null) {
				// Only objects whose exact type is Bubble or Joker are followed, through their
				// contactingBubbles lists. Anything else, and anything reachable only through it,
				// counts as unconnected; Contains prevents revisiting.
				if (sb.GetType() == typeof(Bubble) || sb.GetType() == typeof(Joker)) {
					if (!sb.inDestruction &&!connectedBubbles.Contains(sb)) {
						connectedBubbles.Add(sb);
						connectedBubbles = getConnectedBubbles((sb as Bubble).contactingBubbles, connectedBubbles);
					}
				}
			}
		}

		return connectedBubbles;
	}
	
	public void removeBubble(Bubble b) {
		if (bubbles.Contains(b)) {
			bubbles.Remove(b);
		}
	}

	/// <summary>
	/// Uses the mode's list of all bubbles when a mode exists, otherwise the handler's own list.
	/// Immediate destruction is used when the handler itself is about to be destroyed. The list is
	/// replaced at the end either way.
	/// </summary>
	public void reset(bool destroyImmediate = false) {
        List<AbstractBubble> bubblesToDestroy = new List<AbstractBubble>();
        if (GameManager.Instance.currentMode != null) {
            bubblesToDestroy.AddRange(GameManager.Instance.currentMode.getAllBubbles());
        } else {
            bubblesToDestroy = bubbles;
        }
		foreach (AbstractBubble b in bubblesToDestroy) {
			if (b != null) {
				if (destroyImmediate) {
					DestroyImmediate(b.gameObject);
				} else if (!b.inDestruction) {
					b.StartCoroutine(b.startDestruction(b.transform.position.magnitude / 5f, true, ScoreHandler.SCORETYPE.DEFAULT));
				}
			}
		}
		bubbles = new List<AbstractBubble>();
	}
}
