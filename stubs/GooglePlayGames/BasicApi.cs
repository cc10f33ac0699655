// Stand-in for the Google Play Games plug-in (GooglePlayGames.BasicApi): achievements as the
// platform reports them, the event counter (in memory) and the shared answer enums.
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi
{
	public enum ResponseStatus
	{
		Success,
		NotAuthorized
	}

	public enum DataSource
	{
		ReadCacheOrNetwork
	}

	/// <summary>
	/// A snapshot of one achievement, as GetAchievement answers it.
	/// </summary>
	public class Achievement
	{
		public string Id { get; private set; }
		public int CurrentSteps { get; private set; }
		public bool IsUnlocked { get; private set; }

		internal Achievement(string id, int currentSteps, bool isUnlocked)
		{
			Id = id;
			CurrentSteps = currentSteps;
			IsUnlocked = isUnlocked;
		}
	}

	/// <summary>
	/// Counts events while the player is signed in; signed out, increments are dropped.
	/// </summary>
	public class EventsClient
	{
		readonly PlayGamesPlatform platform;
		readonly Dictionary<string, ulong> counts = new Dictionary<string, ulong>();

		internal EventsClient(PlayGamesPlatform platform)
		{
			this.platform = platform;
		}

		public void IncrementEvent(string eventId, uint stepsToIncrement)
		{
			if (!platform.IsAuthenticated() || eventId == null)
				return;
			ulong current;
			counts.TryGetValue(eventId, out current);
			counts[eventId] = current + stepsToIncrement;
		}

		/// <summary>
		/// Test read-out: the count of this event so far (0 if never incremented).
		/// </summary>
		public ulong GetCountForTest(string eventId)
		{
			ulong current;
			if (eventId == null || !counts.TryGetValue(eventId, out current))
				return 0;
			return current;
		}

		internal void Clear()
		{
			counts.Clear();
		}
	}
}
