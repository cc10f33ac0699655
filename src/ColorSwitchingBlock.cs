/*
 * A block with its own colour that reacts when a bubble group of that colour is removed beside it.
 * The first such hit fades it, and the next starts its destruction and reports to GameManager.
 */
using UnityEngine;

public class ColorSwitchingBlock : Block {
    
    public BubbleColor currentColor;    
    
    protected override void Start()
    {
        base.Start();
        // With maxHitCount 1, one hit fades the block and the second destroys it.
        hitCount = 0;
        maxHitCount = 1;
    }

    public void switchColor()
    {
        BubbleColor newColor;
        // Redraws until the colour differs from the current one.
        do
        {
            newColor = AbstractBubble.getRandomColor();

        } while (newColor == currentColor);
        currentColor = newColor;
        updateSpriteColor();
    }

    private void updateSpriteColor()
    {
        // Starts from white and zeroes channels to tint, keeping the current alpha.
        Color rgb = Color.white;
        rgb.a = this.render.color.a;
        switch (currentColor)
        {
            case BubbleColor.blue: rgb.r = 0; rgb.g = 0; break;
            case BubbleColor.orange: rgb.b = 0; break;
            case BubbleColor.violet: rgb.g = 0; break;
            case BubbleColor.white: rgb.r = 0; rgb.b = 0; break;
            default: break;
        }
        this.render.color = rgb;   
    }

    public override void contactingBubbleRemoved(Bubble contactingBubble)
    {
        // The bubble passed in is the one that triggered the group's removal, so its colour stands
        // for the group.
        if (contactingBubble.color == currentColor)
        {
            this.onHit();
        }
    }
       
    public void onHit()
    {
        Debug.Log("hit " + this.hitCount);
        if (this.hitCount < this.maxHitCount)
        {
            Debug.Log("changing Color");
            this.hitCount++;
            Color col = this.render.color;
            // Each hit lowers alpha by 1/(maxHitCount+1), which is 0.5 with the value set in
            // Start.
            col.a = col.a - 1f / (this.maxHitCount + 1);
            this.render.color = col;
            return;
        }
        else
        {
            Debug.Log("starting destruction");
            StartCoroutine(startDestruction(0f, true));
            // A zero-size group report makes GameManager recompute the farthest bubble distance.
            GameManager.Instance.bubbleGroupDestroyed(0, this);
        }
    }
	
}
