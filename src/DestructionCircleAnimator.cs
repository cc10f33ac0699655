/*
 * Runs a one-off area blast. The circle and its background fade in over two seconds at a random
 * point on a ring around the world origin. Every bubble under the circle is then destroyed for
 * bonus score, and a strike sprite grows in before everything is hidden again. Callers start it
 * with play, passing a callback that runs just before the bubbles are destroyed, and can cancel it
 * with stop.
 */
using UnityEngine;
using System.Collections;

public class DestructionCircleAnimator : MonoBehaviour
{

    public SpriteRenderer circle;
    public SpriteRenderer background;
    public SpriteRenderer strike;

    public float distanceOffset = 1.24f;
    private float radius;
    Color transparent = new Color(1, 1, 1, 0);

    private bool isRunning = false;
    public delegate void DestructionFinished();
    private DestructionFinished finishedDel;

    void Start()
    {
        // The radius is half the circle sprite's world width and sets the area checked in
        // destroyAllBubbles.
        radius = (circle.bounds.max - circle.bounds.min).x / 2;
        hide();
    }

    public void play(DestructionFinished _del)
    {
        finishedDel = _del;

        // A second play while running only replaces the callback; the routine already under way
        // calls the new one.
        if (!isRunning)
        {
            StartCoroutine(blinkingRoutine());
        }
        isRunning = true;
    }

    public void stop()
    {
        StopAllCoroutines();
        hide();
    }

    private void hide()
    {
        circle.color = transparent;
        background.color = transparent;
        strike.color = transparent;
        isRunning = false;
    }

    IEnumerator blinkingRoutine()
    {
        positionRandom();
        // Uses scaled Time.time, so the fade-in halts while timeScale is 0.
        float startTime = Time.time;
        float duration = 2;

        Color colorTemp = transparent;
        while (Time.time - startTime < duration)
        {
            colorTemp.a = (Time.time - startTime) / duration;
            background.color = colorTemp;
            circle.color = colorTemp;
            yield return null;
        }
        finishedDel();
        destroyAllBubbles();

        background.color = transparent;
        colorTemp = transparent;
        Vector3 scale = strike.transform.localScale;
        Vector3 scaleTemp = strike.transform.localScale;
        int steps = 10;
        // The strike grows from a tenth of its scale to full over ten frames, with alpha rising
        // from 0.33 to 0.6.
        for (int i = 1; i <= steps; i++)
        {
            scaleTemp.x = scale.x * i / steps;
            scaleTemp.y = scale.y * i / steps;
            strike.transform.localScale = scaleTemp;
            colorTemp.a = 0.3f + ((float)i / steps * 0.3f);
            strike.color = colorTemp;
            yield return null;
        }
        hide();
    }

    private void positionRandom()
    {
        float angle = Random.value * 2 * Mathf.PI;
        Vector3 pos = transform.position;
        // x and y are set absolutely, at distanceOffset from the origin; only z keeps the current
        // position.
        pos.x = Mathf.Cos(angle) * distanceOffset;
        pos.y = Mathf.Sin(angle) * distanceOffset;
        transform.position = pos;
    }

    private void destroyAllBubbles()
    {
        Collider2D[] bubblesToDestroy = Physics2D.OverlapCircleAll(transform.position, radius, LayerMask.GetMask("Default", "CollidedBubble"));
        foreach (Collider2D b in bubblesToDestroy)
        {
            Bubble bubble = b.GetComponent<Bubble>();
            if (bubble != null && !bubble.inDestruction)
            {
                bubble.StartCoroutine(bubble.startDestruction(0, true, ScoreHandler.SCORETYPE.BONUS));
            }
        }
        // The score counts every collider found, including bubbles that were already being
        // destroyed and were skipped above.
        ScoreHandler.Instance.addToScoreGroup(bubblesToDestroy.Length, ScoreHandler.SCORETYPE.BONUS);
        GameManager.Instance.bubbleGroupDestroyed(0, null);
    }

}
