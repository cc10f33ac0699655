/*
 * Draws a horizontal bar sprite over a background along the bottom edge of the main orthographic
 * camera's view, and eases the bar's width toward a clamped 0–1 value each frame. setValue only
 * stores the target unless told to jump. Update moves the shown value toward that target, filling
 * faster than it drains, and hides the container whenever the HUD is hidden.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{

    public GameObject container;
    public Transform bar;
    public Transform background;

    private float value;
    private float xOffset;
    private Vector3 currentScale;
    private Vector3 targetScale;
    private float displayedValue;

    void Awake()
    {
        // This is the left edge of the view, because half the visible width is orthographicSize
        // times aspect.
        xOffset = -Camera.main.orthographicSize * Camera.main.aspect;

        placeOnScreenBottom();
        calcTargetScale();
        setValue(0.0f);
    }

    void placeOnScreenTop()
    {
        bar.position = new Vector3(xOffset, Camera.main.orthographicSize, -0.1f);
        background.position = new Vector3(xOffset, Camera.main.orthographicSize, 0.0f);
    }

    void placeOnScreenBottom()
    {
        bar.position = new Vector3(xOffset, -Camera.main.orthographicSize, -0.1f);
        background.position = new Vector3(xOffset, -Camera.main.orthographicSize, 0.0f);
    }

    void calcTargetScale()
    {
        SpriteRenderer sprite = bar.GetComponent<SpriteRenderer>();

        // The X scale makes the sprite four half-widths wide (size 5 and aspect 1.6 give 32
        // units). The Y scale makes it orthographicSize×0.03 tall, which is 0.15 units at size 5.
        targetScale = new Vector3(
            Camera.main.orthographicSize * Camera.main.aspect * 4.0f / sprite.bounds.size.x,
            Camera.main.orthographicSize * 0.015f / (sprite.bounds.size.y / 2.0f),
            bar.localScale.z);

        currentScale = targetScale;
        currentScale.x = 0.0f;

        bar.localScale = currentScale;
        background.localScale = targetScale;
    }

    void calcScale(float percentage)
    {
        currentScale.x = targetScale.x * percentage;
        bar.localScale = currentScale;
    }

    public void setValue(float _value, bool immediate = false)
    {
        value = Mathf.Clamp01(_value);

        if (immediate)
        {
            displayedValue = value;
            calcScale(displayedValue);
        }
    }

    private void Update()
    {
        if (UIHandler.Instance.isHUDVisible())
        {
            container.SetActive(true);
        }
        else
        {
            container.SetActive(false);
        }

        if (value > displayedValue)
        {
            // The bar rises at 0.2 per second (empty to full in 5 s) and falls at 0.071 per second
            // (about 14 s).
            displayedValue
                = Mathf.MoveTowards(displayedValue, value, 0.2f * Time.deltaTime);
        }
        else
        {
            displayedValue
                = Mathf.MoveTowards(displayedValue, value, 0.071f * Time.deltaTime);
        }

        calcScale(displayedValue);
    }
}
