/*
 * Runs the beginner tutorial as a game mode through three states. Controls lays out six bubbles,
 * fades in two arrows and waits for the player to turn the circle. Pop feeds one bubble at a time
 * in the lowest remaining color, driven by the pop and placement callbacks. Finish shows a closing
 * text, stores the shown flag in PlayerPrefs and restarts the UI. run must come first, since it
 * creates the arrows the fade coroutines use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialMode : GameMode
{
    /// <summary>
    /// Both handlers are read from their singletons once, when this component is constructed; later
    /// reassignments of Instance aren't seen here.
    /// </summary>
    public BubblesHandler bubblesHandler = BubblesHandler.Instance;
    private UIHandler ui = UIHandler.Instance;

    private TutorialState currentState;
    private GameObject[] arrows = new GameObject[2];

    /// <summary>
    /// Limits the pop-everything hint to the first destroyed group.
    /// </summary>
    private bool didDestroyFirstBubble;

    void loadResources()
    {
        try
        {
            // If the prefab isn't found, nothing is created and both arrow slots stay null.
            var arrow = Resources.Load("ArrowDummy") as GameObject;
            if(arrow != null)
            {
                // Arrows sit just inside the spawn radius at 120° and, after adding π, at 300°;
                // each turns by its angle minus 90°, giving 30° and 210°.
                float angle = 2 * Mathf.PI / 3;
                float distance = bubblesHandler.spawnRadius - 0.5f;

                arrows[0] = Instantiate(arrow, new Vector3(Mathf.Cos(angle) * distance,
                        Mathf.Sin(angle) * distance, -1), Quaternion.identity);
                arrows[0].transform.parent = transform;
                arrows[0].transform.Rotate(Vector3.forward * ((angle * 180 / Mathf.PI) - 90));
                Debug.Log(angle * 180 / Mathf.PI - 90);

                angle += Mathf.PI;

                arrows[1] = Instantiate(arrow, new Vector3(Mathf.Cos(angle) * distance,
                        Mathf.Sin(angle) * distance, -1), Quaternion.identity);
                arrows[1].transform.parent = transform;
                arrows[1].transform.Rotate(Vector3.forward * ((angle * 180 / Mathf.PI) - 90));
                Debug.Log(angle * 180 / Mathf.PI - 90);
            }
        }
        catch(System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    public override void run()
    {
        // Arrows must exist before Controls starts, because showArrowsRoutine reads their
        // renderers before its first yield.
        loadResources();

        setState(TutorialState.Controls);
    }

    /// <summary>
    /// currentState is written only after the switch, so code run inside a case, such as
    /// fillPattern, still sees the previous state; on the first call that is the enum default,
    /// Controls.
    /// </summary>
    private void setState(TutorialState state)
    {        
        Debug.Log("set state: " + state);

        switch(state)
        {
            case TutorialState.Controls:

                TutorialHandler.Instance.openTutorial("didShowBeginnersTut");
                TutorialHandler.Instance.setTutorialText("滑动以\n旋转大圆圈", 0f, 0.2f);

                bubblesHandler.touchEnabled = true;
                ui.setVisibleHUD(false);

                fillPattern();
                StartCoroutine("introRoutine");
                StartCoroutine("showArrowsRoutine");
                break;

            case TutorialState.Pop:
                bubblesHandler.touchEnabled = true;
                ui.setVisibleHUD(false);

                spawnBubbleOfRemainingColor();
                break;

            case TutorialState.Finish:

                // Later spawnBubbleOfRemainingColor calls can request Finish again; this return
                // keeps the text and timers from being scheduled twice.
                if(currentState == state)
                	return;

            	TutorialHandler.Instance.setTutorialText("非常棒, 让我们\n开始游戏!", 0.3f, 0.2f);
                
                Invoke("hideText", 4.2f);
                Invoke("closeTutorial", 5);

                // Set now as well as in closeTutorial, so the flag is saved even if the delayed
                // call never runs.
                PlayerPrefs.SetInt("didShowBeginnersTut", 1);
                break;
        }

        currentState = state;
    }

    private void hideText()
    {
    	TutorialHandler.Instance.setTutorialText(string.Empty, 0.5f, 0.2f);
    }

    private void closeTutorial()
    {
        TutorialHandler.Instance.close();
        PlayerPrefs.SetInt("didShowBeginnersTut", 1);
        UIHandler.Instance.restart();
    }

    /// <summary>
    /// Spawns the next Pop bubble at 90° on the virtual spawn radius, in the lowest color value
    /// among live bubbles; auto acts as the upper bound, so only colors below it in the enum count.
    /// </summary>
    private void spawnBubbleOfRemainingColor()
    {
        var nextColor = BubbleColor.auto;

        // When no bubble contacts the handler's position, the remaining bubbles are destroyed and
        // the tutorial ends without spawning.
        if(bubblesHandler.getContactingBubbles(BubblesHandler.Instance.transform.position).Count == 0)
        {
            destroyAllBubbles(false);
            setState(TutorialState.Finish);
            return;
        }

        foreach(AbstractBubble bubble in bubblesHandler.bubbles)
        {
            // Skipping destroyed and dying bubbles keeps a just-popped color from being spawned
            // again.
            if(bubble != null && !bubble.inDestruction && bubble.color < nextColor)
                nextColor = bubble.color;
        }

        if(nextColor != BubbleColor.auto)
        {
            spawn(90, bubblesHandler.virtualSpawnRadius, nextColor);
        }
        else
        {
            setState(TutorialState.Finish);
        }
    }

    IEnumerator introRoutine()
    {
        var startTime = Time.time;
        var duration = 3.0f;

        bool didMoveCircle = false;

        // Loops until the circle has been turned and three seconds have passed, whichever comes
        // later.
        while(!didMoveCircle || Time.time - startTime < duration)
        {
            // eulerAngles.z is always in 0..360, so it is taken into -180..180 first: a small turn to
            // the negative side reads near 360 and must not count.
            if(Mathf.Abs(Mathf.Repeat(bubblesHandler.transform.eulerAngles.z + 180, 360) - 180) > 20)
            {
                didMoveCircle = true;
            }

            yield return null;
        }

        TutorialHandler.Instance.setTutorialText("连接三个或者更多气泡\n以得分", 0.3f, 0.2f);

        StartCoroutine("hideArrowsRoutine");

        yield return new WaitForSeconds(5f);

        setState(TutorialState.Pop);
    }

    IEnumerator showArrowsRoutine()
    {
        float startTime = Time.time;
        float duration = 0.3f;

        SpriteRenderer left = arrows[0].GetComponentInChildren<SpriteRenderer>();
        SpriteRenderer right = arrows[1].GetComponentInChildren<SpriteRenderer>();
        Color color = Color.white;

        // Alpha grows linearly, e.g. 0.15 s into 0.3 s gives 0.5; the loop's last frame stays
        // below 1, so full opacity is set afterwards.
        while(Time.time - startTime < duration)
        {
            color.a = (Time.time - startTime) / duration;

            left.color = color;
            right.color = color;

            yield return null;
        }

        color.a = 1;
        left.color = color;
        right.color = color;
    }

    IEnumerator hideArrowsRoutine()
    {
        float startTime = Time.time;
        float duration = 0.3f;

        SpriteRenderer left = arrows[0].GetComponentInChildren<SpriteRenderer>();
        SpriteRenderer right = arrows[1].GetComponentInChildren<SpriteRenderer>();
        Color color = Color.white;

        while(Time.time - startTime < duration)
        {
            color.a = 1 - ((Time.time - startTime) / duration);

            left.color = color;
            right.color = color;

            yield return null;
        }

        color.a = 0;
        left.color = color;
        right.color = color;

        Destroy(arrows[0].gameObject);
        Destroy(arrows[1].gameObject);
    }

    private enum TutorialState
    {
        Controls,
        Pop,
        Finish,
    }

    /// <summary>
    /// Clears the circle and lays out two rings of three bubbles 120° apart, the inner at two block
    /// radii and the outer at four. Colors cycle through enum values 0–3 from orange and restart at
    /// orange for the outer ring, so i=0 and i=3 both place orange at 0°. Both state branches build
    /// the same layout.
    /// </summary>
    private void fillPattern()
    {
        // Rotation is reset so introRoutine's 20° check measures the player's turn from zero.
        bubblesHandler.transform.rotation = Quaternion.identity;

        destroyAllBubbles(true);

        var color = BubbleColor.orange;
        float eulerAngle = 0;
        float distance = bubblesHandler.blockRadius * 2;

        switch(currentState)
        {
            case TutorialState.Controls:
                
                for(int i = 0; i < 6; i++)
                {
                    spawn(eulerAngle, distance, color).render.color = Color.white;
                    color = (BubbleColor)(((int)color + 1) % 4);

                    eulerAngle += 360 / 3.0f;

                    if(i == 2)
                    {
                        color = BubbleColor.orange;
                        distance *= 2;
                    }
                }
                break;

            case TutorialState.Pop:
                
                for(int i = 0; i < 6; i++)
                {
                    spawn(eulerAngle, distance, color).render.color = Color.white;
                    color = (BubbleColor)(((int)color + 1) % 4);

                    eulerAngle += 360 / 3.0f;

                    if(i == 2)
                    {
                        color = BubbleColor.orange;
                        distance *= 2;
                    }
                }
                break;
        }
    }  

    /// <summary>
    /// Converts degrees and distance to x/y at z 0 and picks a prefab: non-auto colors below joker
    /// use the plain bubble, and so does auto when Random.value exceeds jokerPossibility. Of the
    /// rest, block and bomb get their own prefabs, and anything else becomes a joker, including an
    /// auto that loses the roll.
    /// </summary>
    private AbstractBubble spawn(float eulerAngle, float distance, BubbleColor spawnColor)
    {

        Vector3 pos = new Vector3();
        pos.x = Mathf.Cos(eulerAngle / 180 * Mathf.PI) * distance;
        pos.y = Mathf.Sin(eulerAngle / 180 * Mathf.PI) * distance;

        GameObject new_bubble;

        if((spawnColor != BubbleColor.auto && spawnColor < BubbleColor.joker) ||
            (Random.value > GameManager.Instance.jokerPossibility && spawnColor == BubbleColor.auto)
        )
        {
            new_bubble = Instantiate(bubblesHandler.bubbleDummy, pos, Quaternion.identity);
            new_bubble.GetComponent<AbstractBubble>().setColor(spawnColor != BubbleColor.auto ?
                    spawnColor : AbstractBubble.getRandomColor());
        }
        else if(spawnColor == BubbleColor.block)
        {
            new_bubble = Instantiate(bubblesHandler.blockDummy, pos, Quaternion.identity);
            new_bubble.GetComponent<AbstractBubble>().setColor(BubbleColor.block);
        }
        else if(spawnColor == BubbleColor.bomb)
        {
            new_bubble = Instantiate(bubblesHandler.bombDummy, pos, Quaternion.identity);
            new_bubble.GetComponent<AbstractBubble>().setColor(BubbleColor.bomb);
        }
        else
        {
            new_bubble = Instantiate(bubblesHandler.jokerDummy, pos, Quaternion.identity);
            new_bubble.GetComponent<AbstractBubble>().setColor(BubbleColor.joker);
        }

        // Registered in the handler's list, which spawnBubbleOfRemainingColor scans for remaining
        // colors.
        bubblesHandler.bubbles.Add(new_bubble.GetComponent<AbstractBubble>());
        return new_bubble.GetComponent<AbstractBubble>();
    }

    /// <summary>
    /// Each popped group triggers the next feed bubble at once, or Finish when none remain.
    /// </summary>
    public override void bubbleGroupDestroyed(int count, Bubble startingBubble)
    {
        spawnBubbleOfRemainingColor();

        if(!didDestroyFirstBubble)
        {
            TutorialHandler.Instance.setTutorialText("弹出所有的气泡\n来完成教程", 0.3f, 0.2f);
            didDestroyFirstBubble = true;
        }
    }

    public override void hasPositionedBubble()
    {
        // Outside Pop, placements don't spawn anything.
        if(currentState == TutorialState.Pop)
        {
            spawnBubbleOfRemainingColor();
        }
    }

    /// <summary>
    /// Both transitions defer unchanged to GameMode.
    /// </summary>
    protected override IEnumerator introTransitionAnimation (bool autoReenableTouch)
    {
        return base.introTransitionAnimation(autoReenableTouch);
    }

    protected override IEnumerator outroTransitionAnimation (bool autoRunNextGame)
    {
        return base.outroTransitionAnimation(autoRunNextGame);
    }
}
