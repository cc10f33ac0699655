/*
 * Lays the logo bubbles out in a row, then keeps each one drifting toward random points near its
 * start position. Unscaled time keeps the motion going while the game is paused.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogoAnimator : MonoBehaviour
{

    public bool onUnitCircle = false;
    public List<Transform> bubbles = new List<Transform>();
    private List<Vector3> startPosition = new List<Vector3>();
    private List<Vector3> targetPosition = new List<Vector3>();
    public List<Vector2> offsetPosition = new List<Vector2>();
    public Vector2 positionVariation = new Vector2();
    public float speed = 1;

    void Start()
    {
        setStartPositions();
        setTargetPositions();
    }

    private void setStartPositions()
    {
        Vector3 position = new Vector3();
        for (int i = 0; i < bubbles.Count; i++)
        {
            // Bubbles are spread evenly from x = -0.86 to 0.82; with five bubbles the step is
            // 0.42, giving -0.86, -0.44, -0.02, 0.40 and 0.82 before offsets. offsetPosition needs
            // one entry per bubble.
            position.x = -0.86f + 1.68f / (bubbles.Count - 1) * i + offsetPosition[i].x;
            position.y = 0.4f + offsetPosition[i].y;
            position.z = bubbles[i].position.z;
            startPosition.Add(position);
            bubbles[i].position = position;
        }
    }

    private void setTargetPositions()
    {
        for (int i = 0; i < bubbles.Count; i++)
        {
            targetPosition.Add(new Vector3());
            setTargetPosition(i);
        }
    }

    private void setTargetPosition(int index)
    {
        Vector3 target = startPosition[index];
        if (onUnitCircle)
        {
            // A random point on the unit sphere, scaled and flattened, lands anywhere inside the
            // ellipse with these half-widths; otherwise the target lies in a rectangle of plus or
            // minus positionVariation.
            Vector3 off = Random.onUnitSphere;
            off.x *= positionVariation.x;
            off.y *= positionVariation.y;
            off.z = 0;
            target += off;
        }
        else
        {
            target.x += (Random.value * 2 - 1) * positionVariation.x;
            target.y += (Random.value * 2 - 1) * positionVariation.y;
        }
        targetPosition[index] = target;
    }

    private void move()
    {
        for (int i = 0; i < bubbles.Count; i++)
        {
            // Within 0.01 of its target, a bubble gets a new target instead of moving that frame.
            if ((bubbles[i].position - targetPosition[i]).magnitude > 0.01f)
            {
                bubbles[i].position = Vector3.MoveTowards(bubbles[i].position, targetPosition[i], speed * Time.unscaledDeltaTime);
            }
            else
            {
                this.setTargetPosition(i);
            }
        }
    }

    void Update()
    {
        move();
    }
}
