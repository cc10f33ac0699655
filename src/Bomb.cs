/*
 * A bomb runs a timed explosion from Start, so the timer counts from spawning, not from contact.
 * It blinks three times, grows its destruction sprite and explosion, then starts destroying every
 * other bubble within the explosion radius and removes itself without the pop animation. Calling
 * startDestruction from outside stops the timer, so a bomb removed earlier never explodes.
 */
using UnityEngine;
using System.Collections;

public class Bomb : AbstractBubble
{
	public SpriteRenderer overlayRenderer;
	public SpriteRenderer explosionRenderer;
	
	private Color transparent = new Color (1, 1, 1, 0);
	
	/// <summary>
	/// Final explosion scale factor; it is also the multiple of the bomb radius searched for
	/// bubbles to destroy.
	/// </summary>
	private const float maxScale = 2.7f;
	
	protected override void Start ()
	{
		base.Start ();
		
		explosionRenderer.enabled = false;
		destructionSpriteTransform.gameObject.SetActive (false);
		
		// Started by name so that startDestruction can stop it with StopCoroutine by name.
		StartCoroutine ("explosionRoutine");
	}
	
	public override IEnumerator startDestruction (float delay, bool playAnimation, ScoreHandler.SCORETYPE scoreType)
	{
		StopCoroutine ("explosionRoutine");
		
		// The bomb never plays the base pop animation, whatever the caller passes.
		return base.startDestruction (delay, false, scoreType);
	}
	
	private IEnumerator explosionRoutine ()
	{
		float animationDuration = 0.5f;
		float startTime;
		
		// fill bubble
		render.color = Color.white;
		
		// blink thrice
		for (int i = 0; i < 3; i++) {
			
			// Each blink fades the overlay in for 0.5 s and out for 0.5 s, so three blinks take
			// about 3 s.
			startTime = Time.time;
			
			while (Time.time - startTime < animationDuration) {
				overlayRenderer.color = Color.Lerp (transparent, Color.white, (Time.time - startTime) / animationDuration);
				
				yield return null;
			}
			
			startTime = Time.time;
			
			while (Time.time - startTime < animationDuration) {
				overlayRenderer.color = Color.Lerp (Color.white, transparent, (Time.time - startTime) / animationDuration);
				
				yield return null;
			}
		}
		
		render.sortingLayerName = "Destroyed";
		overlayRenderer.sortingLayerName = "Destroyed";
		
		Vector3 oldScale = new Vector3 (0.375f, 0.375f, 1);
		Vector3 newScale = new Vector3 (0, 0, 1);
		
		explosionRenderer.enabled = true;
		destructionSpriteTransform.gameObject.SetActive (true);
		
		// display newly colored sprite and expand it
		startTime = Time.time;
		animationDuration = 0.15f;
		
		AudioHandler.Instance.play (AudioHandler.SOUNDTYPE.POP, BubbleColor.bomb);
		while (Time.time - startTime < animationDuration) {
			// The destruction sprite grows linearly from 0 to 0.375 over 0.15 s and is set to
			// exactly 0.375 after the loop.
			newScale.x = (oldScale.x * ((Time.time - startTime) / animationDuration));
			newScale.y = (oldScale.y * ((Time.time - startTime) / animationDuration));
			
			destructionSpriteTransform.localScale = newScale;

			
			yield return null;
		}
		
		newScale = oldScale;
		
		
		destructionSpriteTransform.localScale = newScale;
		
		Vector3 oldExpScale = explosionRenderer.transform.localScale;
		
		// expand the explosion
		startTime = Time.time;
		
		while (Time.time - startTime < animationDuration) {
			// The explosion scale goes from 1 to 2.7 times its starting scale; halfway through it
			// is 1.85 times.
			newScale.x = (oldExpScale.x * (1 + ((Time.time - startTime) / animationDuration) * (maxScale - 1)));
			newScale.y = (oldExpScale.y * (1 + ((Time.time - startTime) / animationDuration) * (maxScale - 1)));
			
			explosionRenderer.transform.localScale = newScale;

			yield return null;
		}
		
		destroyContactingBubbles ();
		
		// add to score
		ScoreHandler.Instance.addToScoreSingle (ScoreHandler.SCORETYPE.BOMB, BubbleColor.bomb);
		
		StartCoroutine (startDestruction (0.05f, false, ScoreHandler.SCORETYPE.BOMB));
	}
	
	private void destroyContactingBubbles ()
	{
		// There is no layer mask, so every collider in range is checked, but only objects with an
		// AbstractBubble component are destroyed.
		Collider2D[] colliders = Physics2D.OverlapCircleAll (transform.position, radius * maxScale);

		int count = 0;
		
		foreach (Collider2D coll in colliders) {
			AbstractBubble bubble = coll.GetComponent<AbstractBubble> ();
			
			if (bubble != null && !bubble.inDestruction && bubble != this) {
				// The delay grows with distance, one second per five units; a bubble 1 unit away
				// pops after 0.2 s, giving an outward ripple.
				bubble.StartCoroutine (bubble.startDestruction ((transform.position - bubble.transform.position).magnitude / 5f, true, ScoreHandler.SCORETYPE.UNCONNECTED));
				count++;
			}
		}
		
		// All affected bubbles are scored as one unconnected group.
		ScoreHandler.Instance.addToScoreGroup (count, ScoreHandler.SCORETYPE.UNCONNECTED);
		
		GameManager.Instance.bubbleGroupDestroyed (0, null);
	}
	
	
}
