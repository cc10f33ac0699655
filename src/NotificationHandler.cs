/*
 * Builds informational prompts as PopUp objects and shows them through PopUpHandler. Start asks
 * for a login on every third app start when the player is not logged in. It also detects a changed
 * bundle version. The delayed game-over prompts wait in unscaled time and then do nothing if the
 * game-over menu has closed meanwhile. The rating reward is paid once, guarded by the didRateGame
 * flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;

public class NotificationHandler : MonoBehaviour
{
    public static NotificationHandler Instance;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // The prompt fires when the counter is a multiple of 3, for example on the 3rd, 6th and
        // 9th start.
        if (GameManager.Instance.appStartCounter % 3 == 0 && !SocialPlatformHandler.Instance.isLoggedIn())
        {
            SocialPlatformHandler.Instance.showLoginPopUp();
        }

        // The current version is saved after the check, so the update prompt shows once per
        // version change.
        if (PlayerPrefs.GetString("BundleVersion", string.Empty) != GoogleAnalyticsV3.instance.bundleVersion)
        {
            showOnUpdatePopUp();
            PlayerPrefs.SetString("BundleVersion", GoogleAnalyticsV3.instance.bundleVersion);
        }
    }

    private void showOnUpdatePopUp()
    {

    }

    private void showRatingPopUp()
    {
        PopUp popUp = new PopUp();
        popUp.description = "Do you like hexatized?\nRate the game and get\n<color=#FFBE3C>50 coins</color> for free!";

        popUp.lineCount = 3;

        Button.ButtonClickedEvent onClick = new Button.ButtonClickedEvent();
        onClick.AddListener(() =>
        {
            onWantingToRate();
        });

        popUp.addButton("rate the game", onClick);

        PopUpHandler.Instance.showPopUp(popUp);
    }

    public void onWantingToRate()
    {
        // The 50 coins are given only on the first call with the store initialized. The flag is
        // set regardless, so a first call before initialization never pays out later.
        if (SoomlaStore.Initialized && PlayerPrefs.GetInt("didRateGame", 0) == 0)
        {
            StoreInventory.GiveItem("hexatized_currency", 50);
        }
        PlayerPrefs.SetInt("didRateGame", 1);

        // The thank-you prompt appears on every call, even when no reward was given.
        PopUp popUp = new PopUp();
        popUp.description = "Thank you for rating!\n<color=#FFBE3C>Reward: 50 coins</color>";
        popUp.lineCount = 2;
        popUp.addButton("OK");
        PopUpHandler.Instance.showPopUp(popUp);

        // The rating is logged and the store page opened only on Android.
        if (Application.platform == RuntimePlatform.Android)
        {
            AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_SOCIAL, "Rating", 0L, "Play Store");

            Application.OpenURL("https://play.google.com/store/apps/details?id=com.Elriro.Bubbles");
        }
    }

    public void showBoostsPopUp(float delay)
    {
        StartCoroutine(showBoostRoutine(delay));
    }

    /// <summary>
    /// The delay uses unscaled time so it elapses even while the game is paused.
    /// </summary>
    IEnumerator showBoostRoutine(float delay)
    {
        float waitTimestamp = Time.unscaledTime;

        while (Time.unscaledTime - waitTimestamp < delay)
        {
            yield return null;
        }
        showBoostPopUp();
    }

    public void showBoostPopUp()
    {
        // Returns if the game-over menu has closed, so a delayed prompt is dropped when the player
        // has already moved on.
        if (!GameOverMenu.Instance.isOpen)
        {
            return;
        }

        PopUp popUp = new PopUp();
        popUp.description = "Try to <color=#FFBE3C>boost up bubbles</color>\nto reach a higher score!";

        popUp.lineCount = 2;

        Button.ButtonClickedEvent onClick = new Button.ButtonClickedEvent();
        onClick.AddListener(() =>
        {
            openBoostsMenu();
        });

        popUp.addButton("get free booster", onClick);

        PopUpHandler.Instance.showPopUp(popUp);
    }

    private void openBoostsMenu()
    {
        UIHandler.Instance.pauseGame();
        UIHandler.Instance.openStore();
        // Opens the store on its Points tab, unlike the item prompt, which opens Items.
        Shop.Instance.changeTab("Points");
        AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_ITEM, "Open Store", 0, "After showing booster PopUp");
    }

    public void showShareHighscorePopUp(float delay)
    {
        StartCoroutine(showShareHighScoreRoutine(delay));
    }

    IEnumerator showShareHighScoreRoutine(float delay)
    {
        float waitTimestamp = Time.unscaledTime;

        while (Time.unscaledTime - waitTimestamp < delay)
        {
            yield return null;
        }
        showShareHighscorePopUp();
    }

    public void showShareHighscorePopUp()
    {
        if (!GameOverMenu.Instance.isOpen)
        {
            return;
        }

        PopUp popUp = new PopUp();
        popUp.description = "Share your score on\n Facebook and get\n<color=#FFBE3C>20 coins</color> for free!";

        popUp.lineCount = 3;

        Button.ButtonClickedEvent onClick = new Button.ButtonClickedEvent();
        onClick.AddListener(() =>
        {
            onWantingToShare();
        });

        popUp.addButton("share", onClick);

        PopUpHandler.Instance.showPopUp(popUp);
    }

    void onWantingToShare()
    {
        FacebookHandler.Instance.shareHighscore(true);
    }
}
