using UnityEngine;

/// <summary>
/// The last instance to run Awake becomes the shared Instance.
/// </summary>
public class SocialPlatformHandler : MonoBehaviour
{
	public static SocialPlatformHandler Instance;
		
	void Awake(){
		Instance = this;
	}
		
	// Use this for initialization
	void Start ()
	{
		login();
	}
		
	public void login ()
	{
	}
		
	public void showLoginPopUp ()
	{
	}
		
	public bool isLoggedIn ()
	{
		// Reads Unity's Social API state, so it stays false until authentication succeeds.
		return (Social.localUser.authenticated);
	}
		
		
}
