/*
 * Handles Play Games quests: it opens the quest UI, accepts quests, claims completed milestones,
 * grants each milestone's reward items through the Soomla store inventory and announces them in a
 * pop-up. AchievementHandler calls checkForUndeliveredRewards at each round report. That method
 * fetches quests that are completed but unclaimed and claims them, so rewards missed earlier are
 * still paid. Reward data is text made of semicolon-separated "type,amount" entries, parsed by
 * getGifts. When nothing parses, 30 coins are granted instead.
 */
using UnityEngine;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Quests;
using GooglePlayGames;
using System;
using System.Collections.Generic;
using System.Text;

public class QuestsHandler : MonoBehaviour
{
    public enum GiftType{hex, jokerBurst, clearAll};
    public static QuestsHandler Instance;

    void Awake()
    {
        Instance = this;
    }

	public void openQuestsUI()
    {
        // Works only when signed in. Accepting or claiming chosen in the UI is forwarded to
        // AcceptQuest or ClaimMilestone.
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {   
            PlayGamesPlatform.Instance.Quests.ShowAllQuestsUI((result, quest, milestone) => {
                if (result == QuestUiResult.UserRequestsQuestAccepting)
                {
                    AcceptQuest(quest);
                }
                if (result == QuestUiResult.UserRequestsMilestoneClaiming)
                {
                    ClaimMilestone(milestone);
                }
            });
        }
    }

    void AcceptQuest(IQuest toAccept)
    {
        PlayGamesPlatform.Instance.Quests.Accept(toAccept, (status, quest) =>
        {
        });
    }

    void ClaimMilestone(IQuestMilestone toClaim)
    {
        PlayGamesPlatform.Instance.Quests.ClaimMilestone(toClaim, (status, quest, milestone) =>
        {
            if (status == QuestClaimMilestoneStatus.Success)
            {
                // The milestone's reward bytes are read as UTF-8 text, such as
                // "hex,50;jokerburst,2", and are paid only after a successful claim.
                string reward = System.Text.Encoding.UTF8.GetString(milestone.CompletionRewardData, 0, milestone.CompletionRewardData.Length);
                getReward(reward);
            }
        });
    }

    public void loadAllQuests()
    {
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
            return;
        // Each open quest is handed to showQuestPopUp(IQuest), whose body is empty.
        PlayGamesPlatform.Instance.Quests.FetchMatchingState(DataSource.ReadCacheOrNetwork, QuestFetchFlags.Open, (status, quests) => {
            if (status == ResponseStatus.Success) {
                foreach(IQuest quest in quests)
                {
                    showQuestPopUp(quest);
                }
            }
        });
    }

    public void checkForUndeliveredRewards()
    {
        if (PlayGamesPlatform.Instance == null)
            return;
		if (!PlayGamesPlatform.Instance.IsAuthenticated())
            return;
        // CompletedNotClaimed limits the fetch to quests whose milestone is still waiting for a
        // claim.
        PlayGamesPlatform.Instance.Quests.FetchMatchingState(DataSource.ReadCacheOrNetwork, QuestFetchFlags.CompletedNotClaimed, (status, quests) => {
            if (status == ResponseStatus.Success)
            {
                foreach(IQuest quest in quests){
                    ClaimMilestone(quest.Milestone);        
                }
            }
        });
    }

    void getReward(string reward)
    {
        List<Gift> gifts = getGifts(reward);
        // A reward text that yields no gifts still pays 30 coins.
        if(gifts.Count == 0)
            gifts.Add(new Gift(GiftType.hex, 30));
        string rewardText = string.Empty;
        for(int i = 0; i < gifts.Count; i++)
        {
            // A separator goes before each item after the first: ", " for middle items and " and "
            // before the last. For example, three gifts give "50 coins, 2 joker bursts and 1 clear
            // items", and a single gift gets no separator.
            if(i > 0 && i < gifts.Count - 1 && gifts.Count > 1)
                rewardText += ", ";
            else if(i == gifts.Count - 1 && gifts.Count > 1)
                rewardText += " and ";


            switch(gifts[i].type)
            {
                case GiftType.hex:
                    // Each gift type maps to one inventory item id, and the text names the same
                    // amount that is granted.
                    Soomla.Store.StoreInventory.GiveItem("hexatized_currency", gifts[i].amount);
                    rewardText += gifts[i].amount.ToString() + " coins";
                    break;
                case GiftType.jokerBurst:
                    Soomla.Store.StoreInventory.GiveItem("joker_spawn", gifts[i].amount);
                    rewardText += gifts[i].amount.ToString() + " joker bursts";
                    break;
                case GiftType.clearAll:
                    Soomla.Store.StoreInventory.GiveItem("bomb_item", gifts[i].amount);
                    rewardText += gifts[i].amount.ToString() + " clear items";
                    break;
            }
        }
        showQuestCompletePopUp(rewardText);
    }

    void showQuestCompletePopUp(string rewardText)
    {
        PopUp popUp = new PopUp();
        popUp.description = "Quest completed!\n<color=#FFBE3C>Reward: " + rewardText + "</color>";
        UnityEngine.UI.Button.ButtonClickedEvent onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
        onClick.AddListener(() =>
       {
           UIHandler.Instance.openStore();
       });
        popUp.addButton("buy items", onClick);
        popUp.lineCount = 2;
        PopUpHandler.Instance.showPopUp(popUp);
    }

    public void showQuestPopUp(IQuest quest)
    {
    }

    List<Gift> getGifts(string reward)
    {
        // Empty entries from doubled or trailing semicolons are dropped.
        string[] rawGifts = reward.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        List<Gift> gifts = new List<Gift>();
        foreach (string rawGift in rawGifts)
        {
            try
            {
                Gift g = new Gift();
                string[] giftData = rawGift.Split(',');
                // Entries without a comma are skipped, and fields after the second are ignored.
                if(giftData.Length < 2)
                    continue;
                giftData[0] = giftData[0].ToLower();
                // Matching is by lower-cased substring in this order, so any name containing "hex"
                // becomes a coin gift even if it also contains another type name.
                if (giftData[0].Contains("hex"))
                    g.type = GiftType.hex;
                else if (giftData[0].Contains("jokerburst"))
                    g.type = GiftType.jokerBurst;
                else if (giftData[0].Contains("clearall"))
                    g.type = GiftType.clearAll;
                else
                    continue;
                // A non-numeric or out-of-range amount throws; the catch logs it and only that
                // entry is lost. For example, "Hex,50;clearall,x" yields one gift of 50 coins.
                g.amount = Convert.ToInt32(giftData[1]);
                 
                gifts.Add(g);
                
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        return gifts;
    }


    public void showQuestPopUp(string id)
    {

    }

    void acceptGift(string id)
    {
        // Only logs the id; nothing is granted.
        Debug.Log("gift with id: " + id + " accepted");
    }
}

/// <summary>
/// One reward item: what to grant and how many. The parameterless constructor leaves type at hex
/// and amount at 0 until getGifts fills them.
/// </summary>
class Gift
{
	public QuestsHandler.GiftType type;
	public int amount;

	public Gift()
	{
	}

	public Gift(QuestsHandler.GiftType _type, int _amount)
	{
		type = _type;
		amount = _amount;
	}
}
