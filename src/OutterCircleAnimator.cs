/*
 * Drives the outer circle's warning animations for two overlapping states, danger and a special
 * event. checkBubbleDistance switches danger on and off from the farthest bubble distance. Danger
 * also starts the danger sound, logs a round event and makes items blink. The special event owns
 * the visuals while it runs; danger stays flagged underneath, and its blinking resumes when the
 * special event stops. Every blinking coroutine is started right after StopAllCoroutines, so only
 * one runs at a time.
 */
using UnityEngine;
using System.Collections;

public class OutterCircleAnimator : MonoBehaviour
{

    public enum AnimEventType
    {
        Danger,
        SpecialEvent,
        None
    }

    /// <summary>
    /// Read from the renderer in Awake, so the color set in the scene is restored after each
    /// animation.
    /// </summary>
    private Color outterCircleStartColor;
    public static Color yellow = new Color(1.00f, 0.74509805f, 0.23529412f);
    public static Color violet = new Color(0.40392157f, 0.22745098f, 0.7176471f);
    public static Color transparent = new Color(1, 1, 1, 0);
    public SpriteRenderer outterCircleRenderer;
    public SpriteRenderer circleBackgroundRenderer;

    private bool inSpecialEvent = false;
    private bool inDanger = false;

    private AnimEventType currentlyPlaying = AnimEventType.None;

    void Awake()
    {
        outterCircleStartColor = outterCircleRenderer.color;
        circleBackgroundRenderer.color = transparent;
    }


    public void checkBubbleDistance(float currentMaxBubbleDistance)
    {
        // Above 1.7, danger is requested on every call, and play's guards make the repeats do
        // nothing.
        if (currentMaxBubbleDistance > 1.7f)
        {
            play(AnimEventType.Danger);
        }
        else
        {
            stop(AnimEventType.Danger);
        }
    }

    public void play(AnimEventType eventType)
    {
        // Danger is ignored while already flagged, even if the special event holds the visuals, so
        // its sound, log entry and item blinking happen once per danger period.
        if (currentlyPlaying == eventType || (eventType == AnimEventType.Danger && inDanger))
            return;
        switch (eventType)
        {
            case AnimEventType.Danger:
                inDanger = true;
                AudioHandler.Instance.play(AudioHandler.SOUNDTYPE.DANGER);
                GameManager.Instance.currentMode.round.logEvent(RoundStats.RoundEventType.CIRCLE_TURENED_YELLOW);
                ItemsHandler.Instance.startBlinking();
                // During a special event, danger still sets its flag and plays its sound but
                // leaves the visuals to the special event.
                if (!inSpecialEvent)
                {
                    circleBackgroundRenderer.color = Color.white;
                    StopAllCoroutines();
                    currentlyPlaying = AnimEventType.Danger;
                    StartCoroutine(outterCircleBlinking(outterCircleStartColor, yellow, transparent, Color.white));
                }
                break;
            case AnimEventType.SpecialEvent:
                inSpecialEvent = true;
                StopAllCoroutines();
                currentlyPlaying = AnimEventType.SpecialEvent;
                StartCoroutine(outterCircleBlinking(Color.white, Color.white, transparent, new Color(0, 0.95686275f, 1)));
                break;
        }
    }

    public void stop(AnimEventType eventType)
    {
        switch (eventType)
        {
            case AnimEventType.Danger:
                // The danger sound plays under a special event too, so it stops with danger.
                if (inDanger)
                    AudioHandler.Instance.stop(AudioHandler.SOUNDTYPE.DANGER);
                inDanger = false;
                ItemsHandler.Instance.stopBlinking();
                //if its the current animation, stop it
                if (currentlyPlaying == AnimEventType.Danger)
                {
                    resetColors();
                    StopAllCoroutines();
                    currentlyPlaying = AnimEventType.None;
                }
                break;
            case AnimEventType.SpecialEvent:
                inSpecialEvent = false;
                //if its the current animation, stop it
                if (currentlyPlaying == AnimEventType.SpecialEvent)
                {
                    resetColors();
                    StopAllCoroutines();
                    currentlyPlaying = AnimEventType.None;

                    // Danger that began or persisted during the special event takes the visuals
                    // back once the special event ends.
                    if (inDanger)
                    {
                        currentlyPlaying = AnimEventType.Danger;
                        StartCoroutine(outterCircleBlinking(outterCircleStartColor, yellow, transparent, Color.white));
                    }

                }
                break;
            // Any other value, such as None, resets everything.
            default:
                {
                    reset();
                    break;
                }
        }
    }

    private void resetColors()
    {
        outterCircleRenderer.color = outterCircleStartColor;
        circleBackgroundRenderer.color = transparent;
    }

    /// <summary>
    /// Clears the flags, the colors and the coroutine only; it calls neither AudioHandler nor
    /// ItemsHandler.
    /// </summary>
    public void reset()
    {
        StopAllCoroutines();
        resetColors();
        inDanger = false;
        inSpecialEvent = false;
        currentlyPlaying = AnimEventType.None;
    }

    /// <summary>
    /// Loops until StopAllCoroutines. Every 0.5 seconds of unscaled time the direction flips, so
    /// the outer color swings from color2 to color1 and the background from BG1 to BG2, then back.
    /// Color.Lerp clamps its factor, so a frame past 0.5 seconds just holds the end color.
    /// </summary>
    public IEnumerator outterCircleBlinking(Color outterCircleColor1, Color outterCircleColor2, Color circleBGColor1, Color circleBGColor2)
    {
        bool direction1 = true;

        Color currentCircleBGColor = transparent;
        Color currentOutterCircleColor;
        float duration = 0.5f;

        float startTime = Time.unscaledTime;
        while (true)
        {
            if (direction1)
            {
                currentOutterCircleColor = Color.Lerp(outterCircleColor2, outterCircleColor1, ((Time.unscaledTime - startTime) / duration));
                currentCircleBGColor = Color.Lerp(circleBGColor1, circleBGColor2, ((Time.unscaledTime - startTime) / duration));
            }
            else
            {
                currentOutterCircleColor = Color.Lerp(outterCircleColor1, outterCircleColor2, ((Time.unscaledTime - startTime) / duration));
                currentCircleBGColor = Color.Lerp(circleBGColor2, circleBGColor1, ((Time.unscaledTime - startTime) / duration));

            }

            if (Time.unscaledTime - startTime > duration)
            {
                startTime = Time.unscaledTime;
                direction1 = !direction1;
            }
            yield return null;

            // Colors are applied after the yield, so each frame shows the value computed in the
            // previous one.
            outterCircleRenderer.color = currentOutterCircleColor;
            circleBackgroundRenderer.color = currentCircleBGColor;
        }
    }

    public bool isInDanger()
    {
        return inDanger;
    }
}
