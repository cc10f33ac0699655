/*
 * Shows a short toast by fading a panel's alpha in, holding it, then fading it out, all in
 * unscaled time so it runs during pauses. Calling showText again stops the running toast and
 * restarts it with the new text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NotificationPopUp : MonoBehaviour
{
    private float fadeTime = 0.2f;
    private float startTime;

    private bool visible = false;

    public static NotificationPopUp Instance;

    public Text text;
    public CanvasGroup panel;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // The toast starts hidden and empty.
        hide();
    }

    public void showText(string title = "item purchased", float duration = 1.5f)
    {
        text.text = title;

        StopAllCoroutines();

        // If a toast is already showing, the fade-in is skipped and alpha jumps straight to 1, so
        // the panel does not flash back to 0.
        if (visible)
        {
            StartCoroutine(showItemAnimation(false, duration));
        }
        else
        {
            StartCoroutine(showItemAnimation(true, duration));
        }
    }

    IEnumerator showItemAnimation(bool fadeIn, float visibilityTime = 1.5f)
    {
        visible = true;
        startTime = Time.unscaledTime;

        if (fadeIn)
        {
            while (Time.unscaledTime - startTime < fadeTime)
            {
                // Alpha rises linearly over fadeTime. With 0.2 s, at 0.1 s in the alpha is 0.5.
                panel.alpha = Mathf.Lerp(0, 1, (Time.unscaledTime - startTime) / fadeTime);
                yield return null;
            }
        }
        // The loop exits before the fraction reaches 1, so the alpha is set to exactly 1 here.
        panel.alpha = 1f;
        startTime = Time.unscaledTime;

        while (Time.unscaledTime - startTime < visibilityTime)
        {
            yield return null;
        }

        startTime = Time.unscaledTime;

        while (Time.unscaledTime - startTime < fadeTime)
        {
            panel.alpha = Mathf.Lerp(1, 0, (Time.unscaledTime - startTime) / fadeTime);
            yield return null;
        }

        panel.alpha = 0f;
        // Cleared when the fade-out finishes or on hide; a toast stopped mid-way by showText leaves
        // visible true.
        visible = false;
    }

    public void hide()
    {
        StopAllCoroutines();
        panel.alpha = 0f;
        text.text = string.Empty;
        visible = false;
    }
}
