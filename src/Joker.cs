/*
 * A wildcard bubble that picks a real colour the first time it checks neighbours. It prefers the
 * colour of the touching bubble with the largest same-colour list, then the most common touching
 * colour, then a random one. While its colour is joker or above, it links with any bubble. It
 * spins while flying, and when it passes maxRadius it destroys its group instead of reporting
 * itself out of range.
 */
using UnityEngine;

public class Joker : Bubble {

    /// <summary>
    /// Makes the colour choice happen only once.
    /// </summary>
    bool didSetColor = false;
    private Vector3 eulerRotationPerFrame = new Vector3(0f, 0f, 8f);

    protected override void checkColor(Bubble bubble) {
		if (color < BubbleColor.joker) {
			base.checkColor(bubble);
		} else {
			if (bubble != null && bubble != this && !contactingSameColor.Contains(bubble)) {
				contactingSameColor.Add(bubble);
                if (bubble.contactingSameColor.Count > 0) {
                    addToContactingSameColor(bubble.contactingSameColor);
                }
                bubble.addToContactingSameColor(this.contactingSameColor);
                bubble.addToContactingSameColor(this);
			}
		}
	}

    private BubbleColor chooseColor(Collider2D[] colliders) {
        // One counter per colour; relies on every colour below joker casting to an index from 0 to
        // 3.
        int[] count = new int[4];
        BubbleColor maxColor = BubbleColor.blue;
        int max = 0;
        foreach (Collider2D col in colliders) {
            Bubble bubble = col.GetComponent<Bubble>();
            if (bubble != null && bubble.color < BubbleColor.joker && bubble.hasCollided) {
                count[(int)bubble.color]++;
                // Strictly greater keeps the first on ties; for example a blue neighbour with 3
                // partners beats an orange one with 1.
                if (bubble.contactingSameColor.Count > max) {
                    maxColor = bubble.color;
                    max = bubble.contactingSameColor.Count;
                }
            }
        }
        //joker is trapped-->random color
        if (max > 0) {
            return maxColor;
        } else {
            // Starts from a random colour so that the loop returns it when no neighbour is
            // counted.
            int maxIndex = (int)AbstractBubble.getRandomColor();
            int maxCount = 0;
            for (int i = 0; i < count.Length; i++) {
                if (count[i] > maxCount) {
                    maxCount = count[i];
                    maxIndex = i;
                }
            }
            return (BubbleColor)maxIndex;
        }
    }

    /// <summary>
    /// Starts destruction of every block among the colliders, then reports a zero-size group so the
    /// farthest distance is recomputed.
    /// </summary>
    private void destroyContactingBlock(Collider2D[] colliders) {
        AbstractBubble block;
        foreach (Collider2D col in colliders) {
            block = col.GetComponent<AbstractBubble>();
            if (block != null && block.color == BubbleColor.block) {
                block.StartCoroutine(block.startDestruction(0f,true, ScoreHandler.SCORETYPE.SAMECOLOR));
            }
        }
        GameManager.Instance.bubbleGroupDestroyed(0, this);
    }

    public override bool checkNeighbours() {
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, radius * 1.4f);
        // The colour is fixed before linking, so checkColor below compares with the chosen colour.
        if (!didSetColor) {
            setColor(chooseColor(colliders));
        }
        didSetColor = true;

        foreach (Collider2D col in colliders) {
            Bubble contactedBubble = col.GetComponent<Bubble>();
            this.checkColor(contactedBubble);
            if (contactedBubble != null && contactedBubble.color != BubbleColor.block && col.gameObject != this.gameObject && !contactingBubbles.Contains(contactedBubble)) {
                contactingBubbles.Add(contactedBubble);
                contactedBubble.addContactingBubble(this);
            }
        }

        return contactingSameColor.Count > 1;
    }

    protected override void setRotation() {
        // No rotation handling without a handler or while farther out than spawnRadius.
        if (BubblesHandler.Instance == null || theoreticalPos.magnitude > BubblesHandler.Instance.spawnRadius) {
            return;
        }
        if (!this.hasCollided && !this.isPositioning) {
            // Spins 8 degrees per frame while in flight; once positioning or settled, the base
            // rotation applies.
            transform.eulerAngles += eulerRotationPerFrame;
        } else if (this.isPositioning || this.hasCollided) {
            base.setRotation();
        }
    }

    protected override bool checkOutOfRange() {
        // Never reports out of range: past maxRadius it destroys its own same-colour group,
        // including itself.
        if (myTransform.localPosition.magnitude > BubblesHandler.Instance.maxRadius) {
            destroyContactingBubbles();
        }
        return false;
    }
}
