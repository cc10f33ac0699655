/*
 * Tracks achievement unlocks and incremental progress for the social platform, and turns each
 * confirmed unlock into a 20-coin reward with a pop-up. During play, callers queue ids with
 * addAchievement and counts with reportProgressAfterRound. checkAchievementsCurrentRound then
 * reports everything, and onGameOverMenuOpened shows the pop-ups built in the meantime.
 * PlayerPrefs keeps a per-id unlocked flag and a percentage; the flag stops a reward being paid
 * twice, and the percentage decides when an incremental achievement has reached 100. Unlocks that
 * land while the game-over menu is closed are counted and summarised in one deferred pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using GooglePlayGames;

class AchievementHandler : MonoBehaviour
{
    /// <summary>
    /// One queued increment: the achievement id and the raw count that reportProgress hands
    /// unchanged to IncrementAchievement, not a percentage.
    /// </summary>
    public struct Progress
    {
        public string id;
        public int value;
    }

    #region achievement ids
    public const string ACH_DESTROY_TSD = "YOUR_ACH_DESTROY_TSD_ID";
    public const string ACH_DESTROY_10TSD = "YOUR_ACH_DESTROY_10TSD_ID";
    public const string ACH_DESTROY_100TSD = "YOUR_ACH_DESTROY_100TSD_ID";
    public const string ACH_5_WHITE = "YOUR_ACH_5_WHITE_ID";
    public const string ACH_5_BLUE = "YOUR_ACH_5_BLUE_ID";
    public const string ACH_5_ORANGE = "YOUR_ACH_5_ORANGE_ID";
    public const string ACH_5_VIOLET = "YOUR_ACH_5_VIOLET_ID";
    public const string ACH_DESTROY_VIOLET_500 = "YOUR_ACH_DESTROY_VIOLET_500_ID";
    public const string ACH_DESTROY_VIOLET_5_TSD = "YOUR_ACH_DESTROY_VIOLET_5_TSD_ID";
    public const string ACH_DESTROY_VIOLET_50_TSD = "YOUR_ACH_DESTROY_VIOLET_50_TSD_ID";
    public const string ACH_DESTROY_ORANGE_500 = "YOUR_ACH_DESTROY_ORANGE_500_ID";
    public const string ACH_DESTROY_ORANGE_5_TSD = "YOUR_ACH_DESTROY_ORANGE_5_TSD_ID";
    public const string ACH_DESTROY_ORANGE_50_TSD = "YOUR_ACH_DESTROY_ORANGE_50_TSD_ID";
    public const string ACH_DESTROY_WHITE_500 = "YOUR_ACH_DESTROY_WHITE_500_ID";
    public const string ACH_DESTROY_WHITE_5_TSD = "YOUR_ACH_DESTROY_WHITE_5_TSD_ID";
    public const string ACH_DESTROY_WHITE_50_TSD = "YOUR_ACH_DESTROY_WHITE_50_TSD_ID";
    public const string ACH_DESTROY_BLUE_500 = "YOUR_ACH_DESTROY_BLUE_500_ID";
    public const string ACH_DESTROY_BLUE_5_TSD = "YOUR_ACH_DESTROY_BLUE_5_TSD_ID";
    public const string ACH_DESTROY_BLUE_50_TSD = "YOUR_ACH_DESTROY_BLUE_50_TSD_ID";
    public const string ACH_1_HOUR_NONSTOP = "YOUR_ACH_1_HOUR_NONSTOP_ID";
    public const string ACH_2_HOUR_NONSTOP = "YOUR_ACH_2_HOUR_NONSTOP_ID";
    public const string ACH_4_HOUR_NONSTOP = "YOUR_ACH_4_HOUR_NONSTOP_ID";
    public const string ACH_50TSD_NO_YELLOW_CIRCLE = "YOUR_ACH_50TSD_NO_YELLOW_CIRCLE_ID";
    public const string ACH_SCORE_10_TSD = "YOUR_ACH_SCORE_10_TSD_ID";
    public const string ACH_SCORE_100_TSD = "YOUR_ACH_SCORE_100_TSD_ID";
    public const string ACH_SCORE_1_MIO = "YOUR_ACH_SCORE_1_MIO_ID";
    #endregion

    #region leaderboard ids
    public const string LEADERBOARD = "YOUR_LEADERBOARD_ID";
    #endregion

    public static AchievementHandler Instance;

    /// <summary>
    /// Ids queued by addAchievement without immediate. The list is replaced after each round
    /// report, so an id that unlockAchievement skips (signed out) is not retried from here.
    /// </summary>
    List<string> achToUnlock = new List<string>();
    List<Progress> progressToReport = new List<Progress>();
    /// <summary>
    /// Counts unlocks confirmed while the game-over menu was closed. showAchievementUnlockedPopUp
    /// reads it for the text and coin figure, then zeroes it.
    /// </summary>
    int achievementsUnlocked = 0;

    /// <summary>
    /// Pop-ups built between rounds, held until onGameOverMenuOpened shows them in the order they
    /// were added.
    /// </summary>
    List<PopUp> popUpsOnGameOver = new List<PopUp>();

    void Awake()
    {
        Instance = this;
    }

    bool isAchievementUnlocked(string id)
    {
        // A missing key reads as 0, so an id that was never marked counts as locked.
        if (PlayerPrefs.GetInt("ACH_UNLOCKED" + id, 0) == 0)
            return false;
        else
            return true;
    }

    void setAchievementUnlocked(string id)
    {
        PlayerPrefs.SetInt("ACH_UNLOCKED" + id, 1);
    }

    /// <summary>
    /// The stored percentage only grows. reportProgressAfterRound adds to it, and reportProgress
    /// compares it with 100 to decide whether a successful increment finished the achievement.
    /// </summary>
    void setAchievementProgress(string id, float progress)
    {
        PlayerPrefs.SetFloat("ACH_PROGRESS" + id, progress);
    }

    float getAchievementProgress(string id)
    {
        return PlayerPrefs.GetFloat("ACH_PROGRESS" + id, 0);
    }

    void incrementAchievementProgress(string id, float progressInc)
    {
        setAchievementProgress(id, getAchievementProgress(id) + progressInc);
    }

    void unlockAchievement(string id)
    {
        // Skipped when signed out or already marked locally. The local flag is set only in the
        // success callback, so a failed report leaves the id free to be reported again later.
        if (Social.localUser.authenticated && !isAchievementUnlocked(id))
            Social.ReportProgress(id, 100.0f, (bool success) =>
            {
                if (success)
                {
                    onAchievementUnlocked(id);
                    setAchievementUnlocked(id);
                }
            });
    }

    void reportProgress(Progress progress)
    {
        if (PlayGamesPlatform.Instance != null && PlayGamesPlatform.Instance.IsAuthenticated())
        {
            // An id already unlocked on the platform gets no further increments. The else branch
            // pays the reward once if this device has not marked it yet.
            if (!PlayGamesPlatform.Instance.GetAchievement(progress.id).IsUnlocked)
            {
                PlayGamesPlatform.Instance.IncrementAchievement(progress.id, progress.value, (success) =>
                {
                    // Success alone does not mean unlocked: the local percentage, already raised
                    // by reportProgressAfterRound, must also reach 100. For example, two rounds
                    // adding 60 and 40 percent unlock on the second.
                    if (success && getAchievementProgress(progress.id) >= 100f)
                    {
                        onAchievementUnlocked(progress.id);
                        setAchievementUnlocked(progress.id);
                    }
                });
            }
            else
            {
                if (!isAchievementUnlocked(progress.id))
                {
                    onAchievementUnlocked(progress.id);
                    setAchievementUnlocked(progress.id);
                }
            }
        }
    }

    /// <summary>
    /// Every confirmed unlock adds one platform event step, an analytics entry named by
    /// getAchievementName, and 20 currency units. While the game-over menu is closed, the unlock is
    /// only counted for a later summary pop-up.
    /// </summary>
    void onAchievementUnlocked(string id)
    {
        EventHandler.incrementEvent(EventHandler.EVENT_ACHIEVEMENT_EARNED, 1);
        AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_GPG, "Achievement unlocked", 1, getAchievementName(id));
        Soomla.Store.StoreInventory.GiveItem("hexatized_currency", 20);
        if (!GameOverMenu.Instance.isOpen)
            achievementsUnlocked++;
        else
            showAchievementUnlockedPopUp(true);
    }

    void showAchievementUnlockedPopUp(bool immediate = false)
    {
        PopUp popUp = new PopUp();
        // With 3 counted unlocks the text reads "3 achievements unlocked" and "Reward: 60 coins".
        // With 0 or 1 it reads "Achievement unlocked" and 20 coins, because of Mathf.Max(1, …).
        popUp.description = ((achievementsUnlocked > 1) ? achievementsUnlocked.ToString() + " achievements" : "Achievement") + " unlocked\n<color=#FFBE3C>Reward: " + (20 * Mathf.Max(1, achievementsUnlocked)).ToString() + " coins</color>";
        Button.ButtonClickedEvent onClick = new Button.ButtonClickedEvent();
        onClick.AddListener(() =>
        {
            UIHandler.Instance.openStore();
        });
        popUp.lineCount = 2;
        popUp.addButton("buy items", onClick);

        // Zeroed before showing, so the next pop-up covers only later unlocks.
        achievementsUnlocked = 0;

        if (immediate)
            PopUpHandler.Instance.showPopUp(popUp);
        else
            popUpsOnGameOver.Add(popUp);
    }

    /// <summary>
    /// Order matters: quest rewards are checked, play-time unlocks are sent at once, then queued
    /// ids and increments are reported. The summary pop-up counts only unlocks whose success
    /// callbacks have already run, and it is stored for the game-over menu rather than shown.
    /// </summary>
    public void checkAchievementsCurrentRound(RoundStats round)
    {
        QuestsHandler.Instance.checkForUndeliveredRewards();
        checkUnlockedAchievements();
        foreach (var ach in achToUnlock)
            unlockAchievement(ach);
        foreach (var progress in progressToReport)
            reportProgress(progress);
        if (achievementsUnlocked > 0)
            showAchievementUnlockedPopUp();
        achToUnlock = new List<string>();
        progressToReport = new List<Progress>();
    }

    void checkUnlockedAchievements()
    {
        checkPlayTime();
    }

    /// <summary>
    /// PlayTimeSinceStart is compared in seconds against 1, 2 and 4 hours with a strict
    /// greater-than. For example, 7300 passes 3600 and 7200 but not 14400. Repeated calls stop
    /// reporting once the local unlocked flag is set.
    /// </summary>
    void checkPlayTime()
    {
        float playTime = PlayerPrefs.GetFloat("PlayTimeSinceStart", 0);
        if (playTime > 60 * 60)
            addAchievement(ACH_1_HOUR_NONSTOP, true);
        if (playTime > 2 * 60 * 60)
            addAchievement(ACH_2_HOUR_NONSTOP, true);
        if (playTime > 4 * 60 * 60)
            addAchievement(ACH_4_HOUR_NONSTOP, true);
    }

    //******** public stuff *******//
    public void addAchievement(string id, bool immediate = false)
    {
        if (!immediate)
            achToUnlock.Add(id);
        else
            unlockAchievement(id);
    }

    public void reportProgressAfterRound(string id, int progress)
    {
        if (progress <= 0)
            return;
        Progress p = new Progress();
        p.id = id;
        p.value = progress;
        // The count becomes a percentage of the target: 50 toward ACH_DESTROY_VIOLET_500 adds 50 /
        // 500 × 100 = 10. An id with no target in getProgressMax gets a target of 1, so any
        // positive count adds at least 100.
        incrementAchievementProgress(id, (float)progress / (float)getProgressMax(id) * 100f);
        progressToReport.Add(p);
    }

    /// <summary>
    /// Target counts for incremental achievements; any other id falls through to 1.
    /// </summary>
    public static double getProgressMax(string id)
    {
        if (id == ACH_DESTROY_VIOLET_500 || id == ACH_DESTROY_ORANGE_500 || id == ACH_DESTROY_WHITE_500 || id == ACH_DESTROY_BLUE_500)
            return 500;
        if (id == ACH_DESTROY_VIOLET_5_TSD || id == ACH_DESTROY_ORANGE_5_TSD || id == ACH_DESTROY_WHITE_5_TSD || id == ACH_DESTROY_BLUE_5_TSD)
            return 5 * 1000;
        if (id == ACH_DESTROY_VIOLET_50_TSD || id == ACH_DESTROY_ORANGE_50_TSD || id == ACH_DESTROY_WHITE_50_TSD || id == ACH_DESTROY_BLUE_50_TSD)
            return 50 * 1000;

        switch (id)
        {
            case ACH_DESTROY_TSD:
                return 1000;
            case ACH_DESTROY_10TSD:
                return 10 * 1000;
            case ACH_DESTROY_100TSD:
                return 100 * 1000;
            default:
                return 1;
        }
    }

    public void onGameOverMenuOpened()
    {
        // Counted unlocks are first turned into a pop-up shown immediately, then the deferred
        // pop-ups follow, first in, first out.
        if (achievementsUnlocked > 0)
            showAchievementUnlockedPopUp(true);
        while (popUpsOnGameOver.Count > 0)
        {
            PopUpHandler.Instance.showPopUp(popUpsOnGameOver[0]);
            popUpsOnGameOver.RemoveAt(0);
        }

    }

    /// <summary>
    /// Readable title used only as the analytics label; an unknown id yields a descriptive fallback
    /// string rather than null.
    /// </summary>
    string getAchievementName(string id)
    {
        switch (id)
        {
            case ACH_DESTROY_TSD:
                return "Noob";
            case ACH_DESTROY_10TSD:
                return "Nerd";
            case ACH_DESTROY_100TSD:
                return "Hipster";
            case ACH_DESTROY_ORANGE_500:
                return "Joy (Rank 1)";
            case ACH_DESTROY_ORANGE_5_TSD:
                return "Joy (Rank 2)";
            case ACH_DESTROY_ORANGE_50_TSD:
                return "Joy (Rank 3)";
            case ACH_DESTROY_BLUE_500:
                return "Chill (Rank 1)";
            case ACH_DESTROY_BLUE_5_TSD:
                return "Chill (Rank 2)";
            case ACH_DESTROY_BLUE_50_TSD:
                return "Chill (Rank 3)";
            case ACH_DESTROY_WHITE_500:
                return "Pure (Rank 1)";
            case ACH_DESTROY_WHITE_5_TSD:
                return "Pure (Rank 2)";
            case ACH_DESTROY_WHITE_50_TSD:
                return "Pure (Rank 3)";
            case ACH_DESTROY_VIOLET_500:
                return "Lone (Rank 1)";
            case ACH_DESTROY_VIOLET_5_TSD:
                return "Lone (Rank 2)";
            case ACH_DESTROY_VIOLET_50_TSD:
                return "Lone (Rank 3)";
            case ACH_SCORE_10_TSD:
                return "Captain";
            case ACH_SCORE_100_TSD:
                return "Major";
            case ACH_SCORE_1_MIO:
                return "General";
            case ACH_50TSD_NO_YELLOW_CIRCLE:
                return "Perfection";
            case ACH_5_BLUE:
                return "Chill Master";
            case ACH_5_ORANGE:
                return "Joy Master";
            case ACH_5_VIOLET:
                return "Lone Master";
            case ACH_5_WHITE:
                return "Pure Master";
            case ACH_1_HOUR_NONSTOP:
                return "Boredom";
            case ACH_2_HOUR_NONSTOP:
                return "Addiction";
            case ACH_4_HOUR_NONSTOP:
                return "Get A Life";
            default:
                return "Achievement Title not set for " + id;
        }
    }
}
