// Stand-in for the Google Play Games plug-in (GooglePlayGames.BasicApi): achievements as the
// platform reports them, the events service and the shared answer enums.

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
	/// One achievement as GetAchievement answers it; the stand-in platform has none unlocked.
	/// </summary>
	public class Achievement
	{
		public bool IsUnlocked { get; private set; }
	}

	/// <summary>
	/// The events service: the platform keeps the counts, so nothing is kept here; each increment
	/// is logged as the platform would receive it.
	/// </summary>
	public class EventsClient
	{
		public void IncrementEvent(string eventId, uint stepsToIncrement)
		{
			UnityEngine.Debug.Log("Events.IncrementEvent " + eventId + " " + stepsToIncrement);
		}
	}
}
