/*
 * Drives one bubble from spawn to removal. While flying, it moves its theoretical position toward
 * the BubblesHandler each frame; until that position is inside the spawn circle, the bubble is
 * drawn pinned to that circle and fades in. A trigger contact with a placed bubble or a collector
 * picks the nearest free hex neighbour slot and parents the bubble to the handler at that slot.
 * The sprite is left behind at its old position, and Update slides it home before reporting to
 * GameManager. Removal runs through startDestruction, which flags the bubble and disables its
 * collider before the optional pop animation and Destroy.
 */
using UnityEngine;
using System.Collections;

public class AbstractBubble : MonoBehaviour
{
	/// <summary>
	/// Set on the first accepted trigger contact; while false, Update treats the bubble as flying,
	/// and positionOnSide resets it to false when no free slot is found.
	/// </summary>
	[HideInInspector]
	public bool hasCollided = false;
	/// <summary>
	/// True while the collider already sits in its grid slot but the sprite is still sliding toward
	/// it; Update clears it once the sprite arrives.
	/// </summary>
	[HideInInspector]
	public bool isPositioning = false;
	/// <summary>
	/// Once startDestruction sets this, Update does nothing more for this bubble.
	/// </summary>
	[HideInInspector]
	public bool inDestruction = false;
	
	public BubbleColor color;
	
	/// <summary>
	/// Neighbour slot chosen in positionOnSide, first in world space, then converted into the
	/// handler's local space.
	/// </summary>
	protected Vector3 targetPos = new Vector3 ();
	/// <summary>
	/// Unclamped flight position; the visible position only follows it once it is inside the spawn
	/// radius.
	/// </summary>
	protected Vector3 theoreticalPos = new Vector3 ();
	
	protected Transform myTransform;
	public Transform spriteTransform;
	
	[HideInInspector]
	public float radius;
	
	[HideInInspector]
	public SpriteRenderer render;
	private Color spriteColor;
	
	public Transform destructionSpriteTransform;
	private Vector2 viewPortPos = new Vector2 ();
	
	public TextMesh pointsMesh;
	/// <summary>
	/// World-space offset of the score text below the bubble centre, re-applied after every move.
	/// </summary>
	protected Vector3 pointsMeshLPOffset = new Vector3 (0, -0.02f, 0);
	
	protected bool destructionAnimationRunning = false;
	/// <summary>
	/// Makes the spawn sound play once per bubble, on the first frame the fade-in alpha passes 0.1.
	/// </summary>
	protected bool didPlaySpawnSound = false;
	
	public ParticleSystem flyParticles;
	public ParticleSystem destructionParticles;
	
	protected virtual void Awake ()
	{
		render = spriteTransform.GetComponent<SpriteRenderer> ();
		
		// Sprite and score text start fully transparent, so the bubble only appears as
		// positionOnScreenEdge raises alpha.
		spriteColor = render.color;
		spriteColor.a = 0;
		render.color = spriteColor;
		pointsMesh.color = spriteColor;
	}
	
	// Use this for initialization
	protected virtual void Start ()
	{
		myTransform = transform;
		theoreticalPos = myTransform.position;
		
		// Uses the x scale only, so uniform scaling is assumed; e.g. collider radius 0.5 at scale
		// 0.4 gives 0.2.
		radius = GetComponent<CircleCollider2D> ().radius * transform.localScale.x;
	}
	
	public static BubbleColor getRandomColor ()
	{
		// Random.Range with ints excludes the upper bound, so only enum values 0 to 3 can come
		// out.
		return (BubbleColor)Random.Range (0, 4);	
	}
	
	public void setColor (BubbleColor c)
	{
		color = c;
		
		// The sprite array is indexed by the enum value, so it needs an entry for every color
		// passed in.
		render.sprite = BubblesHandler.Instance.bubbleSprites[(int)c];
	}
		
	// Update is called once per frame
	void Update ()
	{
		if (!GameManager.Instance.gameRunning || inDestruction || BubblesHandler.Instance == null) {
			return;
		}
		
		if (!hasCollided) {
			setRotation ();
		
			// MoveTowards never overshoots the handler position, and the step scales with frame
			// time.
			theoreticalPos = Vector2.MoveTowards (theoreticalPos, BubblesHandler.Instance.myTransform.position, BubblesHandler.Instance.speed * Time.deltaTime);
			viewPortPos = Camera.main.WorldToViewportPoint (theoreticalPos);
		
			// Compares the distance from the world origin, not from the handler, with the spawn
			// radius.
			if (theoreticalPos.magnitude < BubblesHandler.Instance.spawnRadius) {
				spriteColor.a = 1;
				render.color = spriteColor;

				myTransform.position = theoreticalPos;
				pointsMesh.transform.position = pointsMeshLPOffset + myTransform.position;
				
				// Fly particles run only in special mode; the joker keeps the particle system's
				// own start color.
				if ((flyParticles != null) && (ScoreHandler.Instance != null) && (ScoreHandler.Instance.isInSpecialMode) && !flyParticles.isPlaying) {
					if (color != BubbleColor.joker) {
						flyParticles.startColor = HexatizedColors.getBubbleColor (color);
					}
					flyParticles.Play ();
				}
				
				// Returning here skips positionOnScreenEdge, which would otherwise pull the bubble
				// back onto the spawn circle.
				return;
			}
		
			positionOnScreenEdge ();
		} else {
		
			// target ist bereits gesetzt
			if (isPositioning) {
				
				if (flyParticles != null) {
					flyParticles.Stop ();
				}
				
				// The sprite's local offset shrinks at 1.5 times flight speed; dividing by the
				// lossy scale converts that world-space speed into local units.
				Vector3 newSpriteLocalPos = Vector3.MoveTowards (spriteTransform.localPosition, Vector3.zero, 
					BubblesHandler.Instance.speed * Time.deltaTime * 1.5f / myTransform.lossyScale.x);
				
				spriteTransform.localPosition = newSpriteLocalPos;
				
				// The text follows the sliding sprite: its world offset converted to local space,
				// plus the sprite's current offset.
				pointsMesh.transform.localPosition = transform.InverseTransformPoint (pointsMeshLPOffset + transform.position) + newSpriteLocalPos;
			
				setRotation ();
			
				// Within 0.01 local units, the sprite is snapped onto the collider and positioning
				// ends.
				if (spriteTransform.localPosition.magnitude < 0.01f) {
					isPositioning = false;

					spriteTransform.localPosition = Vector3.zero;
					
					pointsMesh.transform.localPosition = transform.InverseTransformPoint (pointsMeshLPOffset + transform.position);
					
					// this change needs to happen when the sprite is positioned (not when the collider is positioned)
					if (color == BubbleColor.block) {
						// A placed block joins the Collector layer with a solid collider, and
						// OnTriggerEnter2D of flying bubbles accepts that layer as an anchor.
						gameObject.layer = LayerMask.NameToLayer ("Collector");
						GetComponent<CircleCollider2D> ().isTrigger = false;
					}
					
					onPositioningFinished ();
				}
			} else if (!inDestruction) {
				setRotation ();
			}
		}
	}
	
	protected virtual void onPositioningFinished ()
	{
		// GameManager receives either bubbleOutOfRange from checkOutOfRange or hasPositionedBubble
		// here, never both.
		if (!checkOutOfRange ()) {
			GameManager.Instance.hasPositionedBubble (this);
		}
	}
	
	protected virtual void setRotation ()
	{
		// Sets the world rotation to the handler's y angle with x and z at zero, so the bubble
		// stays upright although its parent turns around z.
		myTransform.eulerAngles = new Vector3 (0, BubblesHandler.Instance.transform.eulerAngles.y, 0);
		pointsMesh.transform.localPosition = transform.InverseTransformPoint (pointsMeshLPOffset + transform.position);
	}
	
	private void positionOnScreenEdge ()
	{
		Vector3 newWorldPos = myTransform.position;
		
		viewPortPos = viewPortPos * 2;
		viewPortPos = viewPortPos - Vector2.one;
		
		// The bubble is drawn at the same angle around the origin as its flight position, but
		// clamped to the spawn circle.
		float alpha = Mathf.Atan2 (theoreticalPos.y, theoreticalPos.x);
		newWorldPos.x = Mathf.Cos (alpha) * (BubblesHandler.Instance.spawnRadius);
		newWorldPos.y = Mathf.Sin (alpha) * (BubblesHandler.Instance.spawnRadius);
		
		float theoMag = theoreticalPos.magnitude;
		float newMag = newWorldPos.magnitude;
		
		// get the alpha value
		spriteColor.a = (newMag - theoMag) * 0.6f + 1f;
		pointsMesh.color = spriteColor;
		
		if (!didPlaySpawnSound && (spriteColor.a > 0.1f)) {
			AudioHandler.Instance.play (AudioHandler.SOUNDTYPE.SPAWN, color);
			didPlaySpawnSound = true;
			
		}
		
		render.color = spriteColor;
		
		myTransform.position = newWorldPos;
		pointsMesh.transform.localPosition = transform.InverseTransformPoint (pointsMeshLPOffset + transform.position);
	}
	
	protected virtual bool checkOutOfRange ()
	{
		// After positionOnSide has parented the bubble, local position is relative to the handler,
		// so this measures distance from the handler centre.
		if (myTransform.localPosition.magnitude > BubblesHandler.Instance.maxRadius) {
			GameManager.Instance.bubbleOutOfRange (this);
			return true;
		}
		
		return false;
	}
	
	protected virtual void OnTriggerEnter2D (Collider2D coll)
	{
		// Anchors are placed bubbles and collectors; contacts are ignored if this bubble already
		// collided or if the other collider is a Bubble being destroyed.
		if (((coll.gameObject.layer == LayerMask.NameToLayer ("CollidedBubble"))
			|| (coll.gameObject.layer == LayerMask.NameToLayer ("Collector"))) && !hasCollided &&
			!((coll.GetComponent<Bubble>() != null) && (coll.GetComponent<Bubble>().inDestruction))) {
			
			hasCollided = true;
			
			positionBubble (coll);

			isPositioning = true;
		}
	}
	
	private void positionBubble (Collider2D coll)
	{
		float angle, gunAngle, additionalAngle;
		
		Vector3 vDiff = myTransform.position - coll.transform.position;
		
		// Direction from the anchor to this bubble, in degrees, mapped to 0..360.
		angle = Mathf.Atan2 (vDiff.y, vDiff.x) / Mathf.PI * 180f;
		
		if (angle < 0) {
			angle = angle + 360;
		}
		
		// The handler's z rotation tilts the hex grid, so slot directions lie at 60 times k plus
		// an offset.
		gunAngle = BubblesHandler.Instance.transform.eulerAngles.z;
		
		if (gunAngle < 0) {
			gunAngle = gunAngle + 360;
		}
		
			
		// Reduces the rotation to an offset in -30..30: a gun angle of 10 gives 10, and 50 gives
		// -10.
		additionalAngle = ((gunAngle + 30) % 60) - 30;
		
		// Picks the slot direction nearest the contact angle: with offset 10 and contact angle 95,
		// (95+30-10)/60 truncates to 1, so side 1 points at 70 degrees; % 6 wraps 6 back to side
		// 0.
		positionOnSide ((int)((angle + 30 - additionalAngle) / 60) % 6, additionalAngle, coll);
	}
	
	private void positionOnSide (int side, float bubblesHandlerOffsetAngle, Collider2D coll, int incrementCount = 0)
	{
		// The slot centre is two radii from the anchor centre, so the two bubbles touch.
		targetPos = coll.transform.position;
		
		float angle = side * 60 + bubblesHandlerOffsetAngle;
		
		targetPos.x += Mathf.Cos (angle * Mathf.PI / 180) * radius * 2;
		targetPos.y += Mathf.Sin (angle * Mathf.PI / 180) * radius * 2;
		
		Collider2D overlap = checkOverlapOnTargetPosition ();
		
		// check for overlap
		if ((overlap != null) && (overlap != coll)) {
			
			// if there is an overlap try 5 more times
			if (incrementCount < 5) {
				// Tries the next slot counter-clockwise; five retries cover all six sides, and
				// side values above 5 work because cos and sin repeat every 360 degrees.
				positionOnSide (side + 1, bubblesHandlerOffsetAngle, coll, incrementCount + 1);
			} else {
				// if it does not work just pos it further outside
				Vector3 newPos = ((coll.transform.position - myTransform.position) * 1.1f) + myTransform.position;
                // Pushes the bubble two more radii away from the world origin and returns it to
                // flying from there, so it can collide again later.
                float outwardAngle = Mathf.Atan2(newPos.y, newPos.x);
                newPos = new Vector3(Mathf.Cos(outwardAngle) * radius * 2, Mathf.Sin(outwardAngle) * radius * 2) + newPos;

				myTransform.position = newPos;
				theoreticalPos = newPos;
				
				hasCollided = false;
				isPositioning = false;
			}
			return;
		}
		
		// SetParent keeps the world position; the collider then jumps to the slot while the sprite
		// is put back at the old world position, and Update closes that gap.
		myTransform.SetParent (BubblesHandler.Instance.transform);
		targetPos = BubblesHandler.Instance.transform.InverseTransformPoint (targetPos);
		
		Vector3 oldPosition = myTransform.position;
		
		myTransform.localPosition = targetPos;
		spriteTransform.position = oldPosition;
		
		// From now on this bubble is itself an anchor for later bubbles.
		gameObject.layer = LayerMask.NameToLayer ("CollidedBubble");
	}
	
	private Collider2D checkOverlapOnTargetPosition ()
	{
		// The probe radius is half the bubble radius, so bubbles only touching the slot's edge are
		// not counted; the first hit other than this bubble's own collider is returned.
		Collider2D[] found = Physics2D.OverlapCircleAll (targetPos, radius / 2, LayerMask.GetMask
			       		("Collector", "CollidedBubble"));

		foreach (Collider2D coll in found) {
			
			if (coll.gameObject != gameObject) {
				return coll;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Applies the color to sprite and text after the delay; it only runs when started with
	/// StartCoroutine.
	/// </summary>
	public IEnumerator changeColor (Color c, float delay)
	{
		yield return new WaitForSeconds (delay);
		
		render.color = c;
		pointsMesh.color = c;
	}
	
	public virtual IEnumerator startDestruction (float delay, bool playAnimation = true, ScoreHandler.SCORETYPE scoreType = ScoreHandler.SCORETYPE.DEFAULT)
	{
		// The flag and the disabled collider take effect before the delay, so the bubble stops
		// updating and colliding immediately, even while waiting.
		inDestruction = true;
		render.sortingLayerName = "Destroyed";
		transform.localPosition = new Vector3 (transform.localPosition.x, transform.localPosition.y, 0.5f);
		
		if (color == BubbleColor.block) {
			GameManager.Instance.removeBlock (this);
		}
		
		GetComponent<CircleCollider2D> ().enabled = false;
		
		if (delay > 0f) {
			yield return new WaitForSeconds (delay);
		}
		
		if (playAnimation) {
			yield return StartCoroutine (playDestructionAnimation (scoreType));
		}
		
		if (pointsMesh != null) {
			pointsMesh.text = string.Empty;
		}
		
		// Destroy takes effect at the end of the frame, so StopAllCoroutines still runs.
		Destroy (gameObject);
		StopAllCoroutines ();
	}
	
	protected virtual IEnumerator playDestructionAnimation (ScoreHandler.SCORETYPE scoreType)
	{	
		float startTime = Time.time;
		float animDuration = 0.15f;
		
		Vector3 newScale = destructionSpriteTransform.localScale;
		
		destructionAnimationRunning = true;
		AudioHandler.Instance.play (AudioHandler.SOUNDTYPE.POP, color);
		
		while (Time.time - startTime < animDuration) {
			// The pop sprite grows from zero to the bubble sprite's scale over 0.15 s.
			newScale = Vector3.Lerp (Vector3.zero, spriteTransform.localScale, (Time.time - startTime) / animDuration);
			destructionSpriteTransform.localScale = newScale;
			
			yield return null;
		}
		
		// play particles
		if (destructionParticles && (ScoreHandler.Instance != null) && ScoreHandler.Instance.isInSpecialMode) {
			// Emits ten particles in the bubble's color, only in special mode.
			destructionParticles.startColor = HexatizedColors.getBubbleColor (color);
			destructionParticles.Emit (10);
		}
		
		startTime = Time.time;
		animDuration = 0.3f;
		
		// Score text is shown for same-color pops and for unconnected bubbles; other score types
		// end after the particles.
		if (((pointsMesh != null) && (scoreType == ScoreHandler.SCORETYPE.SAMECOLOR)) || (scoreType == ScoreHandler.SCORETYPE.UNCONNECTED)) {
			// set the color and the points
			render.enabled = false;
			
			pointsMesh.characterSize = 0.11f;
			pointsMesh.transform.localEulerAngles = Vector3.zero;
			
			// Per-bubble score for this type and color; a score of 0 leaves the text empty.
			pointsMesh.text = ScoreHandler.Instance.getScoreEach (scoreType, color).ToString ();
			
			if (pointsMesh.text == "0") {
				pointsMesh.text = string.Empty;
			}
			
			Color oldColor = pointsMesh.color;
			Color targetColor = oldColor;
			targetColor.a = 0;
		
			while (Time.time - startTime < animDuration) {
				// Because of the -1 the fade starts halfway through the 0.3 s and is done at the
				// end (Lerp clamps t).
				pointsMesh.color = Color.Lerp (oldColor, targetColor, (Time.time - startTime) / animDuration * 2 - 1);
				
				// Keeps the text flat to the screen and below the centre while it fades.
				pointsMesh.transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, 0);
				pointsMesh.transform.localPosition = transform.InverseTransformPoint (pointsMeshLPOffset + transform.position);
				
				yield return null;
			}
			
			pointsMesh.text = string.Empty;
		}
	}
}
