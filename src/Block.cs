/*
 * A Block survives removals of contacting bubbles: contactingBubbleRemoved counts hits and shows
 * how many remain. Only the call after maxHitCount starts its destruction and reports a pop to the
 * score, the round log and GameManager.
 */
using UnityEngine;
using System.Collections;

public class Block : Bubble
{
	// 0 = normal
	// 1 = hit once
	
	protected int hitCount = 0;
	protected int maxHitCount = 2;
	
	public bool destroyAble = true;
	
	public virtual void contactingBubbleRemoved (Bubble contactingBubble)
	{
		
		if (hitCount < maxHitCount && destroyAble) {
			hitCount++;
			// With maxHitCount 2, the text reads 2 after the first hit and 1 after the second; the
			// third call destroys the block.
			pointsMesh.text = (maxHitCount+1-hitCount).ToString ();
		} 
		else if (!inDestruction && destroyAble)
		{
			StartCoroutine (startDestruction (0f, true, ScoreHandler.SCORETYPE.SAMECOLOR));
			
			// add to score
			ScoreHandler.Instance.addToScoreSingle (ScoreHandler.SCORETYPE.SAMECOLOR, color);
			
			GameManager.Instance.currentMode.round.logEvent(RoundStats.RoundEventType.POP, BubbleColor.block, 1);
			GameManager.Instance.bubbleGroupDestroyed (0, this);
		}
	}
	
	public override IEnumerator startDestruction (float delay, bool playAnimation = true, ScoreHandler.SCORETYPE scoreType = ScoreHandler.SCORETYPE.DEFAULT)
	{
		GameManager.Instance.removeBlock (this);
		
		return base.startDestruction (delay, true, scoreType);
	}
	
	protected override void setRotation ()
	{
		// Unlike the base class, the block takes the handler's full rotation, while its text stays
		// unrotated in world space.
		myTransform.rotation = BubblesHandler.Instance.transform.rotation;
		
		pointsMesh.transform.rotation = Quaternion.identity;
		
		if (!isPositioning) {
			pointsMesh.transform.localPosition = transform.InverseTransformPoint (pointsMeshLPOffset + transform.position);
		}
	}
}
