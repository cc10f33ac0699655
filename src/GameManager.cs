/*
 * Coordinates a game as a singleton. runGame resets state, replaces BubblesHandler with a fresh
 * prefab instance, sets the starting speed and spawn delay, and runs either a newly added
 * TutorialMode or the mixed mode. Bubble events (group destroyed, bubble positioned, bubble out of
 * range) pass through it to the score handler and the current mode. Group and position events also
 * update the farthest settled-bubble distance, which drives the outer circle animator. The first
 * out-of-range event pauses the game for a second chance, and the next one ends it.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
    public static GameManager Instance;
    public GameMode currentMode;
    public GameMode mixedMode;
    public bool gameOver;
    public bool gameRunning = true;
    public float jokerPossibilityStart = 0.05f;
    public float spawnDelayStart = 1.4f;
    public float speedStart = 1.3f;
    public float speedMax = 2.5f;
    public float spawnDelayMin = 0.6f;
    public float jokerPossibilityMin = 0.01f;
    [HideInInspector]
    public float jokerPossibility = 0.05f;
    [HideInInspector]
    public float currentSpeedMax;
    [HideInInspector]
    public float currentSpawnDelayMin;
    [HideInInspector]
    public float currentJokerPossibilityMin;
    public GameObject BubblesHandlerDummy;
    /// <summary>
    /// Largest distance from the origin among settled bubbles.
    /// </summary>
    private float currentMaxBubbleDistance;
    [HideInInspector]
    public OutterCircleAnimator outterCircleAnimator;
    public int appStartCounter;
    /// <summary>
    /// Out-of-range events this game: at 0 the second chance is offered, and after that the game
    /// ends.
    /// </summary>
    private int bubbleOutOfRangeCount = 0;

    void Awake()
    {
        Instance = this;
        Application.targetFrameRate = 60;
        appStartCounter = PlayerPrefs.GetInt("StartCounter", 0);
    }

    void Start()
    {
        // A start counter of 0 means first launch, so scores are initialized and store setup waits
        // for that.
        if (appStartCounter == 0) {
            Shop.Instance.initializeSoomlaOnFinish = true;
            Shop.Instance.initializeScores();
        }
        CcClass.CreateInstance();
        Shop.Instance.initializeSoomla();
        PlayerPrefs.SetInt("StartCounter", appStartCounter + 1);
        PlayerPrefs.SetFloat("PlayTimeSinceStart", 0f);
    }

    public bool shouldCountScoreUp() {
        // True only after at least two out-of-range events.
        if (bubbleOutOfRangeCount > 1) {
            return true;
        }
        return false;
    }
	
    public void runGame()
    {
        initDifficultyLimits();
        bubbleOutOfRangeCount = 0;
        currentMaxBubbleDistance = 0f;
        AudioHandler.Instance.stop(AudioHandler.SOUNDTYPE.DANGER);
        gameRunning = true;
        gameOver = false;
        ScoreHandler.Instance.resetScore();
        if (!UIHandler.Instance.isScreenOpened())
        {
            // Time is unfrozen only when no UI screen is open.
            Time.timeScale = 1f;
        }
        UIHandler.Instance.open(UIHandler.UIPanel.InGameUI);
        UIHandler.Instance.setVisibleHUD(true);
        UIHandler.Instance.gamePaused = false;
        ItemsHandler.Instance.resetTimeouts();
        jokerPossibility = jokerPossibilityStart;
        if (BubblesHandler.Instance != null)
        {
            // The old handler's bubbles are removed at once before it is destroyed. The instance
            // created next sets BubblesHandler.Instance in its Awake, which the lines below rely
            // on.
            BubblesHandler.Instance.reset(true);
            DestroyImmediate(BubblesHandler.Instance.gameObject);
        }
        GameObject handler = Instantiate(BubblesHandlerDummy, Vector3.zero, Quaternion.identity);
        outterCircleAnimator = handler.GetComponentInChildren<OutterCircleAnimator>();
        outterCircleAnimator.reset();
        Debug.Log("rounds played: " + PlayerPrefs.GetInt("RoundsPlayed", 0));
        if (PlayerPrefs.GetInt("RoundsPlayed", 0) == 0)
        {
            // The very first round plays slower, for example 1.3 × 0.93 = 1.209.
            BubblesHandler.Instance.speed = speedStart * 0.93f;
            BubblesHandler.Instance.spawnDelay = spawnDelayStart;
        }
        else
        {
            BubblesHandler.Instance.speed = speedStart;
            BubblesHandler.Instance.spawnDelay = spawnDelayStart;
        }
        if (PlayerPrefs.GetInt("didShowBeginnersTut", 0) == 0)
        {
            currentMode = gameObject.AddComponent<TutorialMode>();
        }
        else
        {
            currentMode = mixedMode;
        }
        currentMode.run();
    }

    private void initDifficultyLimits() {
        currentSpawnDelayMin = spawnDelayMin;
        currentSpeedMax = speedMax;
        currentJokerPossibilityMin = jokerPossibilityMin;
    }

    public void gameStopped()
    {
        if (currentMode.round != null)
        {
            currentMode.round.finalize();
        }
        ItemsHandler.Instance.stopBlinking();
        UIHandler.Instance.openGameOverMenu(currentMode.round);
        SpecialModeAnimator.Instance.stop();
    }

	public void bubbleGroupDestroyed(int count, Bubble startingBubble) {
        // Score is added first, then the mode is told, then a full distance rescan runs because
        // bubbles have been removed.
        ScoreHandler.Instance.addToScoreGroup(count, ScoreHandler.SCORETYPE.SAMECOLOR);
        if (currentMode != null) {
            currentMode.bubbleGroupDestroyed(count, startingBubble);
        } else {
            Debug.LogError("current mode == null");
        }
        checkBubbleDistance();
    }

    public virtual void removeBlock(AbstractBubble block) {
        currentMode.removeBlock(block);
    }

	public void hasPositionedBubble(AbstractBubble b) {
        currentMode.hasPositionedBubble();
        // Passing the bubble means only a new maximum can change the tracked distance.
        checkBubbleDistance(b);
    }

    public void bubbleOutOfRange(AbstractBubble bubble) {
        if (PlayerPrefs.GetInt("vibation", 1) == 1)
        {
            Handheld.Vibrate();
        }
        // Post-increment: the first call sees 0 and the counter becomes 1.
        if (bubbleOutOfRangeCount++ == 0)
        {
            gameRunning = false;
            UIHandler.Instance.pauseGame();
            SecondChanceMenu.Instance.open(bubble);
        }
        else
        {
            gameOver = true;
            currentMode.bubbleOutOfRange(bubble);
        }
    }

    public void checkBubbleDistance(AbstractBubble b = null) {
        //get the distance from middle of the bubble with the greatest distance to middle of screen
        float distance = 0f;
        if (b != null) {
            distance = b.transform.position.magnitude;
            // A closer bubble cannot raise the maximum; for example with the maximum at 1.5, a
            // bubble at 1.2 returns early without updating the animator.
            if (distance < currentMaxBubbleDistance) {
                return;
            }
            currentMaxBubbleDistance = distance;
        } else {
            // Full rescan over settled, live bubbles, because the old maximum may belong to a
            // removed bubble.
            currentMaxBubbleDistance = 0f;
            foreach (AbstractBubble bubble in currentMode.getAllBubbles()) {
                if (bubble != null && bubble.hasCollided && !bubble.inDestruction) {
                    distance = bubble.transform.position.magnitude;
                    if (distance > currentMaxBubbleDistance) {
                        currentMaxBubbleDistance = distance;
                    }
                }
            }
        }
        outterCircleAnimator.checkBubbleDistance(currentMaxBubbleDistance);
        // Beyond 1.7 the item tutorial opens once, and a stored flag stops it from opening again.
        if (currentMaxBubbleDistance > 1.7f && PlayerPrefs.GetInt("didShowItemTut", 0) == 0) {
            PlayerPrefs.SetInt("didShowItemTut", 1);
            TutorialHandler.Instance.openTutorial("didShowItemTut");
        }
    }

    private void stopCurrentMode() {
        // Tutorial rounds are not finalized here.
        if (currentMode.round != null && currentMode.GetType() != typeof(TutorialMode)) {
            currentMode.round.finalize();
        }
        currentMode.StopAllCoroutines();
        currentMode = null;
    }

    public void deleteAllGameElements() {
        BubblesHandler.Instance.reset(true);
        DestroyImmediate(BubblesHandler.Instance.gameObject);
        stopCurrentMode();
    }
}
