/*
 * Forwards counts for named platform events to Play Games and does nothing when the platform is
 * missing or the user is not signed in, so callers need no sign-in checks of their own.
 */
using UnityEngine;
using GooglePlayGames;

public static class EventHandler
{
	public const string EVENT_BUBBLE_DESTROYED = "YOUR_EVENT_BUBBLE_DESTROYED_ID";
	public const string EVENT_BLOCK_DESTROYED = "YOUR_EVENT_BLOCK_DESTROYED_ID";
	public const string EVENT_STAGE_CLEARED = "YOUR_EVENT_STAGE_CLEARED_ID";
	public const string EVENT_GAMES_FINISHED = "YOUR_EVENT_GAMES_FINISHED_ID";
	public const string EVENT_ROUND_DURATION = "YOUR_EVENT_ROUND_DURATION_ID";
	public const string EVENT_JOKER_BURST_ITEM = "YOUR_EVENT_JOKER_BURST_ITEM_ID";
	public const string EVENT_CLEAR_ALL_ITEM = "YOUR_EVENT_CLEAR_ALL_ITEM_ID";
	public const string EVENT_ROUND_SCORE = "YOUR_EVENT_ROUND_SCORE_ID";
	public const string EVENT_ACHIEVEMENT_EARNED = "YOUR_EVENT_ACHIEVEMENT_EARNED_ID";
	public const string EVENT_HEX_PURCHASED = "YOUR_EVENT_HEX_PURCHASED_ID";
	public const string EVENT_ITEM_PURCHASED = "YOUR_EVENT_ITEM_PURCHASED_ID";
	public const string EVENT_POINTS_PURCHASED = "YOUR_EVENT_POINTS_PURCHASED_ID";
	public const string EVENT_FRIEND_INVITED = "YOUR_EVENT_FRIEND_INVITED_ID";

	public static void incrementEvent (string id, uint steps)
	{
		// When either check fails, the increment is discarded, not saved for later.
		if (PlayGamesPlatform.Instance != null
			&& PlayGamesPlatform.Instance.IsAuthenticated ())
			PlayGamesPlatform.Instance.Events.IncrementEvent (id, steps);
	}

	public static void incrementEvent (string id, int steps)
	{
		// In an unchecked context a negative count wraps on this cast: -1 becomes 4294967295.
		incrementEvent (id, (uint)steps);
	}
}
