/*
 * Bubbles find their neighbours with a physics overlap circle and keep two lists: every bubble
 * they touch, and bubbles of the same colour. Same-colour links are merged in both directions, so
 * a group spreads from bubble to bubble. When a bubble finishes positioning with at least two
 * same-colour partners, the whole group is gathered recursively. Touching blocks are then
 * notified. Each member is removed from BubblesHandler and starts destruction, with a value that
 * grows with its distance from the triggering bubble.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bubble : AbstractBubble {
	/// <summary>
	/// Merged from neighbours' lists as well as from direct contact, so it can hold bubbles this
	/// one does not touch; checkNeighbours never clears it.
	/// </summary>
	public List<AbstractBubble> contactingSameColor = new List<AbstractBubble>();
	public List<AbstractBubble> contactingBubbles = new List<AbstractBubble>();

	public virtual bool checkNeighbours() {
		// 1.4 times the radius reaches past this bubble's own collider to catch touching
		// neighbours; the result also contains this bubble's own collider, which the loop
		// excludes.
		Collider2D[] colliders = Physics2D.OverlapCircleAll(myTransform.position, radius * 1.4f);

		// Rebuilt on every call; each neighbour found also gets this bubble added, which keeps the
		// contact relation two-way.
		contactingBubbles = new List<AbstractBubble>();
		
		foreach(Collider2D col in colliders) {
			var contactedBubble = col.GetComponent<Bubble>();
            
            checkColor(col.gameObject.GetComponent<Bubble>());
			if (contactedBubble != null && contactedBubble.color != BubbleColor.block && col.gameObject != this.gameObject && !contactingBubbles.Contains(contactedBubble)) {
				contactingBubbles.Add(contactedBubble);
				contactedBubble.addContactingBubble(this);
			}
		}

		// More than one partner means a group of at least three including this bubble; for example
		// two partners return true.
		return contactingSameColor.Count > 1;
	}

	protected override void onPositioningFinished() {
		if (checkNeighbours()) {
			destroyContactingBubbles();
		} else {
			base.onPositioningFinished();
		}
	}
	
	protected void destroyContactingBubbles() {
		List<Bubble> bubblesInLine = new List<Bubble>();
		bubblesInLine.Add(this);
		// The recursive walk starts from a list already holding this bubble, so count includes it.
		bubblesInLine = attachContactingBubbles(bubblesInLine);
        int count = bubblesInLine.Count;
		// Blocks are gathered while every member is still in place and registered.
		checkContactingBlocks(bubblesInLine);

		while (bubblesInLine.Count > 0) {
			if (bubblesInLine[0] != null) {
                ScoreHandler.Instance.addToScoreSingle(ScoreHandler.SCORETYPE.SAMECOLOR, bubblesInLine[0].color);
                bubblesInLine[0].StopAllCoroutines();
                BubblesHandler.Instance.removeBubble(bubblesInLine[0]);
                // The first argument is the member's distance from this bubble divided by 5, for
                // example 1.0 units gives 0.2, so farther members get larger values.
                bubblesInLine[0].StartCoroutine(bubblesInLine[0].startDestruction((bubblesInLine[0].transform.position - myTransform.position).magnitude / 5f, true, ScoreHandler.SCORETYPE.SAMECOLOR));
			}
			bubblesInLine.RemoveAt(0);
		}
        // Groups of five or more (count above 4) leave a bomb where this bubble was, except in
        // TutorialMode.
        if (count > 4 && GameManager.Instance.currentMode.GetType() != typeof(TutorialMode))
        {
            BubblesHandler.Instance.spawnBomb(transform.position);
        }
        // Set before bubbleGroupDestroyed so the distance rescan in GameManager, which skips
        // bubbles in destruction, ignores this one.
        inDestruction = true;
        GameManager.Instance.bubbleGroupDestroyed(count, this);
        StopAllCoroutines();
        BubblesHandler.Instance.removeBubble(this);
		StartCoroutine(startDestruction(0f, true, ScoreHandler.SCORETYPE.SAMECOLOR));
	}

	/// <summary>
	/// Any block within 1.5 radii of any member is collected once and notified once, with this
	/// bubble as the argument, so colour checks in blocks compare against this bubble's colour.
	/// </summary>
	private void checkContactingBlocks(List<Bubble> bubblesInLine) {
		List<Block> contactedBlocks = new List<Block>();
		Collider2D[] colliders = null;

		foreach (Bubble bub in bubblesInLine) {
			if (bub != null) {
				colliders = Physics2D.OverlapCircleAll(bub.transform.position, bub.radius * 1.5f);
				foreach (Collider2D col in colliders) {
					var contactedBlock = col.GetComponent<Block>();
					if (contactedBlock != null && !contactedBlocks.Contains(contactedBlock))
						contactedBlocks.Add(contactedBlock);
				}
			}
		}

        foreach(Block b in contactedBlocks) {
            b.contactingBubbleRemoved(this);
        }
	}
	
	/// <summary>
	/// Depth-first walk over same-colour links; because links are two-way, the Contains check is
	/// what stops it looping back, and the same list is passed down and returned.
	/// </summary>
	public List<Bubble> attachContactingBubbles(List<Bubble> bubbles) {
		foreach (Bubble bub in contactingSameColor) {
			if (!bubbles.Contains(bub)) {
				bubbles.Add(bub);
				bubbles = bub.attachContactingBubbles(bubbles);
			}
		}
		
		return bubbles;
	}
	
	protected override void OnTriggerEnter2D(Collider2D coll) {
		base.OnTriggerEnter2D(coll);
        // A contact that does not complete a group plays the connect sound instead.
        if (!checkNeighbours())
            AudioHandler.Instance.play(AudioHandler.SOUNDTYPE.CONNECT, color);
	}
	
	protected virtual void checkColor(Bubble bubble) {
		// Only colours below joker match here; linking is mutual and lists are merged, so if A
		// touches B and B already knows C, A gains B and C, and B gains A and A's partners.
		if (bubble != null && bubble != this && bubble.color == color && color < BubbleColor.joker && !contactingSameColor.Contains(bubble)) {
			contactingSameColor.Add(bubble);
            if (bubble.contactingSameColor.Count > 0) {
                addToContactingSameColor(bubble.contactingSameColor);
            }
            bubble.addToContactingSameColor(this.contactingSameColor);
            bubble.addToContactingSameColor(this);
        }
	}

	public void addToContactingSameColor(List<AbstractBubble> bubbles) {
        foreach(AbstractBubble b in bubbles) {
            // Skips null entries, bubbles already being destroyed, duplicates and self.
            if(b != null && !b.inDestruction && !contactingSameColor.Contains(b) && b != this) {
                contactingSameColor.Add(b);
            }
        }
	}

	public void addToContactingSameColor(AbstractBubble bubble) {
		if (!contactingSameColor.Contains(bubble) && bubble != this) {
			contactingSameColor.Add(bubble);
		}
	}
	
	public void addContactingBubble(AbstractBubble bubble) {
		if (bubble != null && !contactingBubbles.Contains(bubble) && bubble != this) {
			contactingBubbles.Add(bubble);
		}
	}
}
