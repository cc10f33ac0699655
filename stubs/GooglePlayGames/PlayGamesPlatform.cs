// Stand-in for the Google Play Games plug-in (GooglePlayGames): the sign-in service. It is signed
// out unless a test signs it in; signed in, it keeps achievement steps and event counts in memory
// and has no quests.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Quests;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

		readonly Dictionary<string, int> achievementSteps = new Dictionary<string, int>();
		readonly HashSet<string> unlockedAchievements = new HashSet<string>();
		bool signedIn;

		PlayGamesPlatform()
		{
			Events = new EventsClient(this);
			Quests = new QuestsClient(this);
		}

		/// <summary>
		/// The one platform; never null.
		/// </summary>
		public static PlayGamesPlatform Instance
		{
			get { return instance; }
		}

		public EventsClient Events { get; private set; }

		public QuestsClient Quests { get; private set; }

		public bool IsAuthenticated()
		{
			return signedIn;
		}

		/// <summary>
		/// Signed out: null. Signed in: the achievement's steps so far, unlocked only if a test
		/// marked it so.
		/// </summary>
		public Achievement GetAchievement(string achievementId)
		{
			if (!signedIn || achievementId == null)
				return null;
			int steps;
			achievementSteps.TryGetValue(achievementId, out steps);
			return new Achievement(achievementId, steps, unlockedAchievements.Contains(achievementId));
		}

		/// <summary>
		/// Signed in: adds steps (not negative) and answers true. Signed out: answers false.
		/// </summary>
		public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
		{
			bool success = signedIn && achievementId != null && steps >= 0;
			if (success)
			{
				int current;
				achievementSteps.TryGetValue(achievementId, out current);
				achievementSteps[achievementId] = (int)Math.Min((long)current + steps, int.MaxValue);
			}
			if (callback != null)
				callback(success);
		}

		/// <summary>
		/// Test switch: signs the player in.
		/// </summary>
		public void SignInForTest()
		{
			signedIn = true;
		}

		/// <summary>
		/// Test switch: the platform reports this achievement as unlocked from now on.
		/// </summary>
		public void MarkAchievementUnlockedForTest(string achievementId)
		{
			unlockedAchievements.Add(achievementId);
		}

		/// <summary>
		/// For the host, when a fresh launch is simulated: signs out and forgets achievement steps,
		/// unlocks and event counts.
		/// </summary>
		public static void ResetStandIn()
		{
			instance.signedIn = false;
			instance.achievementSteps.Clear();
			instance.unlockedAchievements.Clear();
			instance.Events.Clear();
		}
	}
}
