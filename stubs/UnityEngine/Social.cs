// Engine stand-in (UnityEngine): the platform's sign-in service. It is never signed in: a sign-in
// is refused, reports answer false and the platform's screens only log.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		sealed class LocalUser : ILocalUser
		{
			public bool authenticated => false;

			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("Social.localUser.Authenticate: the sign-in refused");
				callback?.Invoke(false);
			}
		}

		public static ILocalUser localUser { get; } = new LocalUser();

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(localUser.authenticated);
		public static void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(localUser.authenticated);
		public static void ShowAchievementsUI() => Debug.Log("Social.ShowAchievementsUI: not signed in");
		public static void ShowLeaderboardUI() => Debug.Log("Social.ShowLeaderboardUI: not signed in");
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// <summary>The iOS platform, imported by the UI handler; nothing of it is used here.</summary>
	public class GameCenterPlatform
	{
	}
}
