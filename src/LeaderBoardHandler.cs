/*
 * Submits a score to the single leaderboard id when signed in; the result callback is empty, so a
 * failed submission is not retried.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class LeaderBoardHandler : MonoBehaviour
{
	public static LeaderBoardHandler Instance;

	void Awake ()
	{
		Instance = this;
	}

	public void reportScore (long score)
	{
		if (Social.localUser.authenticated)
			Social.ReportScore (score, AchievementHandler.LEADERBOARD, (bool success) => {
			});
    }
}
