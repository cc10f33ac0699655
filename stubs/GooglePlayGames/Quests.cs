// Stand-in for the Google Play Games plug-in (GooglePlayGames.BasicApi.Quests): the quests
// service. There are no quests: signed out every call answers not authorized, signed in fetches
// answer an empty list and the quests screen shows nothing.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Quests
{
	public interface IQuest
	{
		IQuestMilestone Milestone { get; }
	}

	public interface IQuestMilestone
	{
		byte[] CompletionRewardData { get; }
	}

	public enum QuestUiResult
	{
		UserRequestsQuestAccepting,
		UserRequestsMilestoneClaiming,
		UserCanceled,
		NotAuthorized
	}

	public enum QuestAcceptStatus
	{
		Success,
		UnknownQuest,
		NotAuthorized
	}

	public enum QuestClaimMilestoneStatus
	{
		Success,
		UnknownMilestone,
		NotAuthorized
	}

	[Flags]
	public enum QuestFetchFlags
	{
		Open = 1,
		CompletedNotClaimed = 2
	}

	public class QuestsClient
	{
		readonly PlayGamesPlatform platform;

		internal QuestsClient(PlayGamesPlatform platform)
		{
			this.platform = platform;
		}

		/// <summary>
		/// Signed in, logs that there is nothing to show and answers as if the player closed it.
		/// </summary>
		public void ShowAllQuestsUI(Action<QuestUiResult, IQuest, IQuestMilestone> callback)
		{
			QuestUiResult result = QuestUiResult.NotAuthorized;
			if (platform.IsAuthenticated())
			{
				UnityEngine.Debug.Log("PlayGamesPlatform stand-in: no quests to show");
				result = QuestUiResult.UserCanceled;
			}
			if (callback != null)
				callback(result, null, null);
		}

		public void Accept(IQuest quest, Action<QuestAcceptStatus, IQuest> callback)
		{
			// Signed in, no quest given can be one of the platform's, as it has none.
			QuestAcceptStatus status = platform.IsAuthenticated() ? QuestAcceptStatus.UnknownQuest : QuestAcceptStatus.NotAuthorized;
			if (callback != null)
				callback(status, null);
		}

		public void ClaimMilestone(IQuestMilestone milestone, Action<QuestClaimMilestoneStatus, IQuest, IQuestMilestone> callback)
		{
			QuestClaimMilestoneStatus status = platform.IsAuthenticated() ? QuestClaimMilestoneStatus.UnknownMilestone : QuestClaimMilestoneStatus.NotAuthorized;
			if (callback != null)
				callback(status, null, null);
		}

		public void FetchMatchingState(DataSource source, QuestFetchFlags flags, Action<ResponseStatus, List<IQuest>> callback)
		{
			ResponseStatus status = platform.IsAuthenticated() ? ResponseStatus.Success : ResponseStatus.NotAuthorized;
			if (callback != null)
				callback(status, new List<IQuest>());
		}
	}
}
