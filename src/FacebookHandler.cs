/*
 * Declares the Facebook login, friend-invite and highscore-sharing entry points called by the UI.
 * The method bodies are empty, isLoggendIn always reports false and getInvitableFriends returns
 * null.
 */
using UnityEngine;

public class FacebookHandler : MonoBehaviour
{
	public static FacebookHandler Instance;
	public CanvasGroup uiGroup;
	bool receiveRewardForSharing = false;

	void Awake ()
	{
	}

	private void setInit ()
	{
	}

	public void logIn ()
	{
	}

	private void onHideUnity (bool isGameShown)
	{
	}

	void LoginCallback (FBResult result)
	{
	}

	void onLoggedIn ()
	{
	}

	public void inviteFriends ()
	{
	}

	private string[] getInvitableFriends ()
	{
        // Callers receive null rather than an empty array.
        return null;
	}

	private void getInvitableFriendsCallback (FBResult result)
	{
	}

	private void inviteFriendAction (FBResult result)
	{
	}

	private void inviteFriendsCallback (FBResult result)
	{
	}

	public void shareHighscore (bool receiveReward = false)
	{
	}

	private void shareHighscoreAction (FBResult result )
	{
	}

	private void shareHighscoreCallBack (FBResult result )
	{
	}

	public bool isLoggendIn ()
	{
        return false;
	}
}
