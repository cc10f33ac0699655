/*
 * Handles platform login through Unity's Social API: Start authenticates, showLoginPopUp offers a
 * button that retries login, and isLoggedIn reads the local user's state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialPlatformHandler : MonoBehaviour
{
	public static SocialPlatformHandler Instance;
		
	void Awake(){
		// The static Instance points to whichever object ran Awake last.
		Instance = this;
	}
		
	// Use this for initialization
	void Start ()
	{
		login();
	}
		
	public void login ()
	{
		Social.localUser.Authenticate((bool success) => {
			Debug.Log("Login " + (success ? "succeeded" : "failed"));
		});
	}
		
	public void showLoginPopUp ()
	{
		PopUp popUp = new PopUp();
		popUp.description = "Log in to unlock achievements,\nclimb the leaderboard and play quests!";

		popUp.lineCount = 2;

		Button.ButtonClickedEvent onClick = new Button.ButtonClickedEvent();
		onClick.AddListener(() =>
		{
			login();
		});

		popUp.addButton("login", onClick);

		PopUpHandler.Instance.showPopUp(popUp);
	}
		
	public bool isLoggedIn ()
	{
		return (Social.localUser.authenticated);
	}
		
		
}
