/*
 * Registers itself as the single instance in Awake and stays hidden until play. Start records the
 * rest scale and color and pins the sprite to the bottom edge of the orthographic camera. play
 * stretches the sprite vertically while fading it out, and stop, called at the end or from
 * outside, restores the rest state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 *  Displays a rising, fading overlay on the bottom of the screen,
 *  indicating that special mode started.
 */
public class SpecialModeAnimator : MonoBehaviour 
{
	public static SpecialModeAnimator Instance;
	private SpriteRenderer render;
	private bool isPlaying = false;
	
	private Vector3 startScale;
	private Vector3 targetScale;
	
	private Color startColor;
	
	private float animDuration = 0.8f;
	
	// Use this for initialization
	void Awake () 
	{
		Instance = this;
		render = GetComponent<SpriteRenderer>();
		render.enabled = false;
	}
	
	void Start()
	{
		startScale = transform.localScale;	
		startColor = render.color;
		
		placeOnScreenBottom();
		calcTargetScale();
	}
	
	private void placeOnScreenTop()
	{
		transform.position = new Vector3(0, Camera.main.orthographicSize, 3);	
	}
	
	private void placeOnScreenBottom()
	{
		transform.position = new Vector3(0, -Camera.main.orthographicSize, 3);	
	}
	
	private void calcTargetScale()
	{
		// The target y scale is the screen height divided by half the sprite's current world
		// height; orthographicSize 5 and height 2 give 10.
		targetScale = new Vector3(transform.localScale.x, (Camera.main.orthographicSize * 2) / (render.bounds.size.y / 2), transform.localScale.z);
	}
	
	public void play()
	{
		// Calls made while the animation is running are ignored rather than restarting it.
		if(isPlaying)
		{
			return;	
		}
		
		isPlaying = true;
		StartCoroutine("fillRoutine");
	}
	
	public void stop()
	{
		isPlaying = false;
		StopCoroutine("fillRoutine");	
		transform.localScale = startScale;
		render.enabled = false;
		render.color = startColor;
	}
	
	IEnumerator fillRoutine()
	{
		render.enabled = true;
		
		float startTime = Time.time;	
		Vector3 newScale = startScale;
		Color newColor = startColor;
		while(Time.time - startTime < animDuration)
		{
			newScale.y = Mathf.Lerp(startScale.y, targetScale.y, (Time.time - startTime) / animDuration);
			transform.localScale = newScale;
			
			// Alpha falls from 0.2 to 0, whatever the alpha of the start color.
			newColor.a = (1 - ((Time.time - startTime) / animDuration)) * 0.2f;
			render.color = newColor;
			
			yield return null;	
		}
		
		stop();
	}
}
