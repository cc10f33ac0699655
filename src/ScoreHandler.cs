/*
 * Keeps the running score, prices each destroyed bubble or event from PlayerPrefs overrides with
 * built-in defaults, and animates the score display. Points added during a frame collect in
 * frameScoreSum. LateUpdate turns each nonzero frame into one queued batch, and scoreAnimRoutine
 * counts the batches into the visible score one at a time, so scoreSum runs ahead of the text.
 * Every SAMECOLOR or UNCONNECTED score advances a counter; at 50 it starts a timed special mode
 * that doubles each getScoreEach result, drives a progress bar and shows a banner. Clears add a
 * growing bonus along with a rising hexatized text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class ScoreHandler : MonoBehaviour
{
    public enum SCORETYPE
    {
        SAMECOLOR, UNCONNECTED, ITEM, BONUS, CLEAR, SCORELESS, BOMB, DEFAULT
    };
    public static ScoreHandler Instance;

    public Text scoreText;
    public Text addToScoreText;
    public Text hexatizedText;

    public Text commentsText;

    // 破壊の割合によるSPECIALMODE
    public bool isInSpecialMode;
    public ProgressBar destructionCircleProgressBar;

    // 変数
    private long scoreSum;
    /// <summary>
    /// Score currently shown in scoreText; it trails scoreSum while batches are still animating.
    /// </summary>
    private long currentScoreInText;
    /// <summary>
    /// Number of clears so far this game; each one raises the next clear bonus.
    /// </summary>
    private int clearCount;
    private int frameScoreSum;
    private float startTime;
    /// <summary>
    /// Guards against starting a second scoreAnimRoutine while one is already draining the queue.
    /// </summary>
    private bool coroutineRunning;

    // textの座標を保存
    private Vector3 hexatizedTextStartPos;
    private Vector3 commentsTextStartPos;

    // DestroyedPer
    private int destroyedSinceSpecialMode;

    //----------------------------------------------------------
    private Queue<int> frameScoreQueue = new Queue<int>();
    /// <summary>
    /// Each batch shows its "+ N" for 0.4 s, counts up over 0.4 s and then pauses 0.4 s, so one
    /// batch takes 1.2 s.
    /// </summary>
    private float visibleDuration = 0.4f;
    private float inVisibleDuration = 0.4f;

    private int minDestructionsForSpecialMode = 50;   // 規定値

    //----------------------------------------------------------
    private void Awake()
    {
        Instance = this;

        hexatizedTextStartPos = hexatizedText.rectTransform.position;
        commentsTextStartPos = commentsText.rectTransform.position;
    }

    //----------------------------------------------------------
    private void Start()
    {
        initTexts();
    }

    //----------------------------------------------------------
    private void initTexts()
    {
        scoreText.text = "0";
        addToScoreText.text = string.Empty;
        hexatizedText.text = string.Empty;
        commentsText.text = string.Empty;
    }

    //----------------------------------------------------------
    private void LateUpdate()
    {
        // Frames with zero score are skipped, so idle frames do not queue empty batches. The bar
        // shows progress toward special mode; for example, 25 of 50 destructions gives 0.5.
        if (frameScoreSum != 0)
        {
            frameScoreQueue.Enqueue(frameScoreSum);

            startScoreAnimation();

            if(!isInSpecialMode)
            {
                destructionCircleProgressBar.setValue((float)destroyedSinceSpecialMode / minDestructionsForSpecialMode);
            }
        }
        frameScoreSum = 0;
    }

    //----------------------------------------------------------
    public int getScoreEach(SCORETYPE type, BubbleColor color)
    {
        // Special mode doubles the whole per-bubble total, base part and colour part alike.
        int multiply = 1;
        if (isInSpecialMode)
        {
            multiply = 2;
        }
        switch (type)
        {
            case SCORETYPE.SAMECOLOR:
                return (PlayerPrefs.GetInt("ScoreTypeScore" + type.ToString(), 50) + getColorScore(color)) * multiply;
            case SCORETYPE.UNCONNECTED:
                // Only the plain colours, below joker, score here; other colours add nothing.
                if (color < BubbleColor.joker)  // 水玉ならスコア加算
                {
                    return (PlayerPrefs.GetInt("ScoreTypeScore" + type.ToString(), 30) + getColorScore(color)) * multiply;
                }
                else
                {
                    return 0;
                }
            case SCORETYPE.ITEM:
                return 0;
            case SCORETYPE.CLEAR:
                // Only a clear reported with the auto colour pays. The bonus grows by
                // ClearCountScore per earlier clear, so with the defaults the first clear gives
                // 3000 and the second 4000, or 6000 and 8000 in special mode.
                if (color == BubbleColor.auto)
                {
                    return (PlayerPrefs.GetInt("ScoreTypeScore" + type.ToString(), 3000) + clearCount * PlayerPrefs.GetInt("ClearCountScore", 1000)) * multiply;   
                }
                else
                {
                    return 0;
                }
            case SCORETYPE.BONUS:
                return (PlayerPrefs.GetInt("ScoreTypeScore" + type.ToString(), 50) + getColorScore(color)) * multiply;
            case SCORETYPE.BOMB:
                return 100 * multiply;   // 仮置
            default:
                return 0;
        }
    }

    //----------------------------------------------------------
    private int getColorScore(BubbleColor color)
    {
        // Plain colours default to no extra points and block defaults to 1000; each can be
        // overridden by a PlayerPrefs key named after the colour.
        if (color < BubbleColor.joker)  // 水玉ならスコア加算
        {
            return PlayerPrefs.GetInt("ColorScore" + color.ToString(), 0);
        }
        else if (color == BubbleColor.block)
        {
            return PlayerPrefs.GetInt("ColorScore" + color.ToString(), 1000);
        }
        else
        {
            return 0;
        }
    }

    //----------------------------------------------------------
    private int getScoreGroup(SCORETYPE scoreType, int members)
    {
        if (scoreType == SCORETYPE.SAMECOLOR)
        {
            // Pays for members beyond three: five same-coloured bubbles give 200 with the default.
            // Three or fewer give zero or less, which addToScoreGroup discards.
            return PlayerPrefs.GetInt("MoreThan3Score", 100) * (members - 3);
        }
        return 0;
    }

    //----------------------------------------------------------
    public void addToScoreSingle(SCORETYPE scoreType, BubbleColor color = BubbleColor.auto)
    {
        int score = getScoreEach(scoreType, color);
        // Zero-value events such as ITEM return here, so they neither count toward special mode
        // nor start a clear animation.
        if (score == 0)
        {
            return;
        }

        scoreSum += score;
        frameScoreSum += score;

        // clear or specialmode ------------------
        if (scoreType == SCORETYPE.CLEAR)
        {
            // StartCoroutine runs the routine up to its first yield at once, so its bonus text
            // reads clearCount before the increment below and matches the points just added.
            StartCoroutine("clearAnimRoutine");
            clearCount++;
        }

        if(scoreType == SCORETYPE.SAMECOLOR || scoreType == SCORETYPE.UNCONNECTED)
        {
            destroyedSinceSpecialMode++;

            // Destructions during special mode still count, but the count is reset when special
            // mode ends.
            if(destroyedSinceSpecialMode >= minDestructionsForSpecialMode
                && !isInSpecialMode)
            {
                startSpecialModeRoutine();
            }
        }

    }

    //----------------------------------------------------------
    public void addToScoreGroup(int members, SCORETYPE scoreType)
    {
        if (members == 0)
        {
            return;
        }

        int score = getScoreGroup(scoreType, members);
        if (score > 0)
        {
            scoreSum += score;
            frameScoreSum += score;
        }
    }

    //----------------------------------------------------------
    private void startScoreAnimation()
    {
        if (!coroutineRunning && frameScoreQueue.Count > 0)
        {
            StartCoroutine("scoreAnimRoutine");
        }
    }

    //----------------------------------------------------------
    IEnumerator scoreAnimRoutine()
    {
        coroutineRunning = true;
        long currentBatch;

        while (frameScoreQueue.Count > 0)
        {
            currentBatch = frameScoreQueue.Dequeue();
            addToScoreText.text = "+ " + StringHelper.addTSDSpace(currentBatch.ToString());
            yield return new WaitForSeconds(inVisibleDuration);

            startTime = Time.time;

            while (Time.time - startTime < visibleDuration)
            {
                // The counter value is truncated to a multiple of ten. For example, starting from
                // 1200 with a batch of 350, halfway through gives 1375 shown as 1370, and the
                // remaining 175 is shown as 170.
                scoreText.text = StringHelper.addTSDSpace((10 * ((int)(currentScoreInText + (int)(currentBatch * ((Time.time - startTime) / visibleDuration))) / 10)).ToString());
                addToScoreText.text = "+ " + StringHelper.addTSDSpace((10 * ((currentBatch - (int)(currentBatch * ((Time.time - startTime) / visibleDuration))) / 10)).ToString());
                yield return null;
            }

            // The exact total is set after the loop, so the rounding never leaves the display
            // short.
            currentScoreInText += currentBatch;
            scoreText.text = StringHelper.addTSDSpace(currentScoreInText.ToString());
            addToScoreText.text = string.Empty;
            yield return new WaitForSeconds(inVisibleDuration);
        }

        coroutineRunning = false;
    }

    //----------------------------------------------------------
    IEnumerator clearAnimRoutine()
    {
        float duration = 2.0f;
        float startTime = Time.time;

        // init the position of hexatizedText
        hexatizedText.enabled = true;
        hexatizedText.rectTransform.position = hexatizedTextStartPos;

        string setText = "hexatized\n<color=#FFBE3C>+ ";
        if (isInSpecialMode)
        {
            // getScoreEach has already doubled the bonus, so half of it is shown beside the x2
            // tag.
            setText += getScoreEach(SCORETYPE.CLEAR, BubbleColor.auto) / 2 + " x2 bonus</color>";
        }
        else
        {
            setText += getScoreEach(SCORETYPE.CLEAR, BubbleColor.auto) + " bonus</color>";
        }
        hexatizedText.text = setText;
        hexatizedText.canvasRenderer.SetAlpha(0.0f);

        duration = 0.5f;
        // The text fades in over 0.5 s while rising 20 units per second for 1.5 s, then fades out
        // over 1 s while still rising, about 50 units in all.
        hexatizedText.CrossFadeAlpha(1.0f, duration, false);
        while (Time.time - startTime < 3.0f * duration)
        {
            hexatizedText.rectTransform.Translate(Vector3.up * 20.0f * Time.deltaTime);
            yield return null;
        }

        duration = 1.0f;
        startTime = Time.time;
        hexatizedText.CrossFadeAlpha(0.0f, duration, false);
        while (Time.time - startTime < duration)
        {
            hexatizedText.rectTransform.Translate(Vector3.up * 20.0f * Time.deltaTime);
            yield return null;
        }

        hexatizedText.enabled = false;
    }

    //----------------------------------------------------------
    private void OnEnable()
    {
        // Re-enabling snaps the display to the real total and hides the clear text, since stopped
        // routines cannot finish their own cleanup.
        StopCoroutine("scoreAnimRoutine");
        coroutineRunning = false;
        currentScoreInText = scoreSum;
        scoreText.text = StringHelper.addTSDSpace(currentScoreInText.ToString());

        StopCoroutine("clearAnimRoutine");
        hexatizedText.enabled = false;
        hexatizedText.rectTransform.position = hexatizedTextStartPos;
    }

    //----------------------------------------------------------
    public long getScore()
    {
        return scoreSum;
    }

    //----------------------------------------------------------
    public void resetScore()
    {
        // StopAllCoroutines also ends a running special mode, which is why the flag is cleared by
        // hand at the end.
        StopAllCoroutines();
        scoreSum = 0;
        scoreText.text = "0";
        addToScoreText.text = string.Empty;
        commentsText.text = string.Empty;
        hexatizedText.text = string.Empty;
        frameScoreQueue = new Queue<int>();
        frameScoreSum = 0;
        currentScoreInText = 0;
        clearCount = 0;
        coroutineRunning = false;
        initTexts();
        destroyedSinceSpecialMode = 0;
        destructionCircleProgressBar.setValue(0.0f, true);
        isInSpecialMode = false;
    }

    //----------------------------------------------------------
    public void startSpecialModeRoutine()
    {
        if (isInSpecialMode)
        {
            return;
        }

        // Snaps the bar full, then lets it drain to zero. At ProgressBar's falling rate of 0.071
        // per second, draining takes about 14 s, the length of the banner loop below.
        destructionCircleProgressBar.setValue(1.0f, true);
        destructionCircleProgressBar.setValue(0.0f);

        // audio
        AudioHandler.Instance.play(AudioHandler.SOUNDTYPE.SPECIALMODE);

        // Animation
        SpecialModeAnimator.Instance.play();

        StopCoroutine("spcialModeAnimRoutine");
        StartCoroutine("specialModeAnimRoutine");
    }

    IEnumerator specialModeAnimRoutine()
    {
        // special mode
        isInSpecialMode = true;
        commentsText.enabled = true;
        commentsText.rectTransform.position = commentsTextStartPos;
        commentsText.text = "<color=#7D56C1>double score</color>";
        commentsText.canvasRenderer.SetAlpha(0.0f);

        // Ten cycles of two 0.7 s waits keep special mode on for about 14 s while the banner
        // pulses between full and 0.7 alpha.
        for (int i = 0; i < 10; i++)
        {
            commentsText.CrossFadeAlpha(1.0f, 0.7f, false);
            yield return new WaitForSeconds(0.7f);
            commentsText.CrossFadeAlpha(0.7f, 0.7f, false);
            yield return new WaitForSeconds(0.7f);
        }

        commentsText.enabled = false;
        commentsText.text = string.Empty;

        // Counting toward the next special mode starts over only now, so destructions made during
        // special mode do not carry over.
        destroyedSinceSpecialMode = 0;
        isInSpecialMode = false;

        // OutterCircleAnimatorのstop（強制収束を禁止する）
        GameManager.Instance.outterCircleAnimator.stop(OutterCircleAnimator.AnimEventType.SpecialEvent);
    }

    //----------------------------------------------------------
    public void gameFinished()
    {
        // Clears the progress counter and empties the bar at once, without touching special mode
        // or the score.
        destroyedSinceSpecialMode = 0;
        destructionCircleProgressBar.setValue(0.0f, true);
    }
}
