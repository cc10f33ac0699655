/*
 * Manages two consumable items backed by Soomla store balances: "bomb_item" drives clear-all and
 * "joker_spawn" drives joker burst. Each frame, Update greys out or enables the item panel. During
 * an item's cooldown it also swaps that item's button for a countdown. Each use method checks the
 * game state, stamps the use time, takes one item from the store, refreshes the labels and then
 * acts on the bubbles. Store balance events also refresh the labels. A separate coroutine pulses
 * both buttons until stopBlinking clears its flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;

public class ItemsHandler : MonoBehaviour
{
    /// <summary>
    /// Cooldown in seconds. Update compares Time.time minus the last use time against these values.
    /// </summary>
    private const float clearAllTimeout = 30f;
    private const float jokerBurstTimeout = 10f;
    public static ItemsHandler Instance;
    public GameObject clearAllButton;
    public GameObject clearAllCountdown;
    public GameObject jokerBurstButton;
    public GameObject jokerBurstCountdown;
    public Text clearAllBallsText;
    public Text clearAllBallsPlusText;
    public Text jokerBurstText;
    public Text jokerBurstPlusText;
    public Text clearAllCountdownText;
    public Text jokerBurstCountdownText;
    public CanvasGroup itemsGroup;

    public RectTransform jokerBurstTransform;
    public RectTransform clearAllTransform;
    public RectTransform itemsPanel;
    /// <summary>
    /// These defaults are shown until SoomlaStore is initialized, because getItemAvailableCounts
    /// leaves them untouched before that.
    /// </summary>
    private int clearAllBallsCount = 3;
    private int jokerBurstCount = 3;
    private float lastClearAllTime;
    private float lastJokerBurstTime;
    private bool itemsEnabled = true;
    private bool isBlinking = false;

    void Awake()
    {
        Instance = this;
        // Subscribed here and removed in OnDestroy, so the static store event stops calling into
        // this object once it is destroyed.
        StoreEvents.OnGoodBalanceChanged += onGoodBalanceChanged;
    }

    void OnDestroy()
    {
        StoreEvents.OnGoodBalanceChanged -= onGoodBalanceChanged;
    }

    void Start()
    {
        resetTimeouts();
        updateTexts();
    }

    public void resetTimeouts()
    {
        // With float.MinValue, Time.time minus the last use time is huge, so no countdown shows
        // until an item is actually used.
        lastClearAllTime = float.MinValue;
        lastJokerBurstTime = float.MinValue;
    }

    void Update()
    {
        if (BubblesHandler.Instance != null)
        {
            // The items are usable when touch and items are both enabled, or at any time the
            // tutorial is open.
            if ((BubblesHandler.Instance.touchEnabled && itemsEnabled)
                || TutorialHandler.Instance.isOpen)
            {
                itemsGroup.interactable = true;
                clearAllBallsText.color = Color.white;
                jokerBurstText.color = Color.white;
                clearAllBallsPlusText.color = Color.white;
                jokerBurstPlusText.color = Color.white;
            }
            else
            {
                itemsGroup.interactable = false;
                clearAllBallsText.color = Color.gray;
                jokerBurstText.color = Color.gray;
                clearAllBallsPlusText.color = Color.gray;
                jokerBurstPlusText.color = Color.gray;
            }

            // This check runs after the colour block, so an active cooldown greys its labels again
            // even while the panel is interactable.
            if (Time.time - lastJokerBurstTime < jokerBurstTimeout)
            {
                if (!jokerBurstCountdown.activeSelf)
                {
                    jokerBurstCountdown.SetActive(true);
                    jokerBurstButton.SetActive(false);
                }
                // The +1 combined with int truncation gives a countdown from 10 down to 1. For a
                // use at t=100: at 100.5 the value is (int)10.5 = 10, and at 109.5 it is (int)1.5
                // = 1.
                jokerBurstCountdownText.text = ((int)(jokerBurstTimeout + 1 - Time.time + lastJokerBurstTime)).ToString();
                jokerBurstText.color = Color.gray;
                jokerBurstPlusText.color = Color.gray;
            }
            else
            {
                if (jokerBurstCountdown.activeSelf)
                {
                    jokerBurstCountdown.SetActive(false);
                    jokerBurstButton.SetActive(true);
                }
            }

            if (Time.time - lastClearAllTime < clearAllTimeout)
            {
                if (!clearAllCountdown.activeSelf)
                {
                    clearAllCountdown.SetActive(true);
                    clearAllButton.SetActive(false);
                }
                clearAllCountdownText.text = ((int)(clearAllTimeout + 1 - Time.time + lastClearAllTime)).ToString();
                clearAllBallsText.color = Color.gray;
                clearAllBallsPlusText.color = Color.gray;
            }
            else
            {
                if (clearAllCountdown.activeSelf)
                {
                    clearAllCountdown.SetActive(false);
                    clearAllButton.SetActive(true);
                }
            }
        }
    }

    void onGoodBalanceChanged(VirtualGood good, int balance, int amountAdded)
    {
        updateTexts();
    }

    private void getItemAvailableCounts()
    {
        if (!SoomlaStore.Initialized)
        {
            return;
        }

        // Only called after the initialization check, so both counts always come from the store
        // here.
        clearAllBallsCount = StoreInventory.GetItemBalance("bomb_item");
        jokerBurstCount = StoreInventory.GetItemBalance("joker_spawn");
    }

    public void updateTexts()
    {
        getItemAvailableCounts();

        // Counts above 99 are shown as "99". A count of zero or less hides the number and shows
        // the plus label instead.
        if (clearAllBallsCount > 0)
        {
            clearAllBallsText.enabled = true;
            clearAllBallsPlusText.enabled = false;

            if (clearAllBallsCount < 100)
            {
                clearAllBallsText.text = clearAllBallsCount.ToString();
            }
            else
            {
                clearAllBallsText.text = "99";
            }
        }
        else
        {
            clearAllBallsText.enabled = false;
            clearAllBallsPlusText.enabled = true;
        }

        if (jokerBurstCount > 0)
        {
            jokerBurstText.enabled = true;
            jokerBurstPlusText.enabled = false;

            if (jokerBurstCount < 100)
            {
                jokerBurstText.text = jokerBurstCount.ToString();
            }
            else
            {
                jokerBurstText.text = "99";
            }
        }
        else
        {
            jokerBurstText.enabled = false;
            jokerBurstPlusText.enabled = true;
        }
    }

    public void clearAllBalls()
    {
        // Use is allowed only while the game runs with touch enabled, or whenever the tutorial is
        // open.
        if ((!GameManager.Instance.gameRunning || !BubblesHandler.Instance.touchEnabled) && !TutorialHandler.Instance.isOpen)
        {
            return;
        }

        // The live store balance is checked here, not the cached count. An empty balance shows the
        // store prompt instead.
        if (StoreInventory.GetItemBalance("bomb_item") <= 0)
        {
            showOpenStorePopUp();
            return;
        }

        // The cooldown starts before the item is taken, so the countdown shows from the next
        // Update.
        lastClearAllTime = Time.time;

        AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_ITEM, "Used", 1, "Clear All");
        EventHandler.incrementEvent("YOUR_CLEAR_ALL_EVENT_ID", 1);
        StoreInventory.TakeItem("bomb_item", 1);
        updateTexts();

        // Touch is switched off before the bubbles are destroyed. Each destruction gets the
        // bubble's distance from the world origin divided by 5. For example, a bubble at (3,4)
        // gets 1 and one at (10,0) gets 2.
        BubblesHandler.Instance.touchEnabled = false;
        foreach (AbstractBubble b in GameManager.Instance.currentMode.getAllBubbles())
        {
            if (b != null && !b.inDestruction)
            {
                b.StartCoroutine(b.startDestruction(b.transform.position.magnitude / 5f, true, ScoreHandler.SCORETYPE.ITEM));
            }
        }

        // GameManager is told once for the whole clear, after every destruction coroutine has been
        // started.
        GameManager.Instance.bubbleGroupDestroyed(0, null);
    }

    private void reenableItems()
    {
        itemsEnabled = true;
    }

    public void startJokerBurst()
    {
        if ((!GameManager.Instance.gameRunning || !BubblesHandler.Instance.touchEnabled) && !TutorialHandler.Instance.isOpen)
        {
            return;
        }

        if (StoreInventory.GetItemBalance("joker_spawn") <= 0)
        {
            return;
        }

        lastJokerBurstTime = Time.time;

        AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_ITEM, "Used", 1, "Joker Burst");
        EventHandler.incrementEvent("YOUR_JOKER_BURST_EVENT_ID", 1);
        StoreInventory.TakeItem("joker_spawn", 1);
        updateTexts();

        // A use spawns six joker bubbles through the current game mode.
        GameManager.Instance.currentMode.spawnMultipleBubbles(6, BubbleColor.joker);
    }

    /// <summary>
    /// The first prompt (didGetFreeItem is 0) uses the free-offer label and marks Item-type shop
    /// entries as free. Clicking either label opens the Items tab and sets the flag, so later
    /// prompts use the plain store label.
    /// </summary>
    private void showOpenStorePopUp()
    {
        PopUp popUp = new PopUp();
        popUp.description = "哎哟，好像你没有金币了,\n去商店买点金币！";


        Button.ButtonClickedEvent onClick = new Button.ButtonClickedEvent();
        onClick.AddListener(() =>
        {
            openStore("Items");
            PlayerPrefs.SetInt("didGetFreeItem", 1);
        });

        if (PlayerPrefs.GetInt("didGetFreeItem", 0) == 0)
        {
            popUp.addButton("免费金币", onClick);

            Shop.Instance.setItemsFree(IAPItem.IAPItemType.Item, true);
        }
        else
        {
            popUp.addButton("进入商店", onClick);
        }

        popUp.lineCount = 3;

        PopUpHandler.Instance.showPopUp(popUp);
    }

    private void openStore(string tab = "Items")
    {
        // The game is paused before the store opens, so play does not continue behind it.
        UIHandler.Instance.pauseGame();
        UIHandler.Instance.openStore();
        Shop.Instance.changeTab(tab);
        AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_ITEM, "Open Store", 0, "After showing no items left PopUp");
    }

    public void startBlinking()
    {
        // The flag guard keeps a single routine running. stopBlinking only clears the flag, so the
        // current cycle finishes and then the scales are restored.
        if (!isBlinking)
        {
            isBlinking = true;
            StartCoroutine("blinkingRoutine");
        }
    }

    public void stopBlinking()
    {
        isBlinking = false;
    }

    IEnumerator blinkingRoutine()
    {
        // Both buttons are scaled from the joker button's starting scale.
        Vector3 normalScale = jokerBurstTransform.localScale;
        Vector3 biggerScale = jokerBurstTransform.localScale;

        biggerScale.x *= 1.1f;
        biggerScale.y *= 1.1f;

        float waitTimestamp = Time.unscaledTime;

        while (isBlinking)
        {
            // One cycle grows over 5 frames to 110% (i/4 gives 0, 0.25 … 1) and shrinks over 10
            // frames (i/9). The cycle length therefore depends on frame rate.
            for (int i = 0; i < 5; i++)
            {
                jokerBurstTransform.localScale = Vector3.Lerp(normalScale, biggerScale, i / 4f);
                clearAllTransform.localScale = Vector3.Lerp(normalScale, biggerScale, i / 4f);
                yield return null;
            }

            for (int i = 0; i < 10; i++)
            {
                jokerBurstTransform.localScale = Vector3.Lerp(biggerScale, normalScale, i / 9f);
                clearAllTransform.localScale = Vector3.Lerp(biggerScale, normalScale, i / 9f);
                yield return null;
            }
            // The 0.5 s pause uses unscaled time, so it still elapses while the game is paused
            // with timeScale at 0.
            waitTimestamp = Time.unscaledTime;

            while (Time.unscaledTime - waitTimestamp < 0.5f)
            {
                yield return null;
            }
        }

        // Once the flag is cleared, both buttons are reset to the starting scale.
        jokerBurstTransform.localScale = normalScale;
        clearAllTransform.localScale = normalScale;
    }
}
