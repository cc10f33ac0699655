/*
 * Keeps a static instance for callers and, on first start, stores a random numeric UserID in
 * PlayerPrefs. The logging methods have empty bodies, so every call returns without recording
 * anything.
 */
using UnityEngine;

public class AnalyticsHandler : MonoBehaviour
{
	public static AnalyticsHandler Instance;
	public GoogleAnalyticsV3 ga;
	string transitionID;
	public static string CATEGORY_GAME = "Game",
		CATEGORY_ITEM = "Item",
		CATEGORY_HEX = "Hex",
		CATEGORY_POINTS = "Points",
		CATEGORY_GPG = "GPGS / Game Center",
		CATEGORY_SOCIAL = "Social";

	void Awake ()
	{
		Instance = this;
	}

	void Start ()
	{
		// The literal "null" marks a missing key. The id is Random.value scaled to the long range,
		// stored once and reused on later starts.
		if (PlayerPrefs.GetString ("UserID", "null") == "null")
			PlayerPrefs.SetString ("UserID", ((long)(UnityEngine.Random.value * long.MaxValue)).ToString ());

	}

	public void logScreen (string name)
	{
     
	}

	public void logEvent (string category, string action, long value = 0, string label = "")
	{

	}

	public void logItem (string category, string name, double prize, long quantity, bool inGameCurreny, string transID = "")
	{
    
	}

	public void logTransaction (double revenue, string transID = "", string affiliation = "Store", double tax = 0, double shipping = 0)
	{
       
	}

	public void logSocial (string network, string action, string target)
	{
      
	}

	public void logTiming (string category, long interval, string name, string label = "")
	{
     
	}

	public void dispatch ()
	{
       
	}

	public void stopSession ()
	{
       
	}
}
