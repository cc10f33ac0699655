// Stand-in for the Google Play Games plug-in (GooglePlayGames): the sign-in service. It is signed
// out unless a test signs it in; signed in, increments succeed, no achievement is unlocked yet and
// there are no quests.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Quests;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

		bool signedIn;

		PlayGamesPlatform()
		{
			Events = new EventsClient();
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
		/// Signed out: null. Signed in: the achievement, not unlocked.
		/// </summary>
		public Achievement GetAchievement(string achievementId)
		{
			return signedIn ? new Achievement() : null;
		}

		/// <summary>
		/// Signed in the increment succeeds; signed out it fails.
		/// </summary>
		public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
		{
			if (callback != null)
				callback(signedIn);
		}

		/// <summary>
		/// Test switch: signs the player in.
		/// </summary>
		public void SignInForTest()
		{
			signedIn = true;
		}

		/// <summary>
		/// For the host, when a fresh launch is simulated: signs out.
		/// </summary>
		public static void ResetStandIn()
		{
			instance.signedIn = false;
		}
	}
}
