/*
 * Fills the statistics panel from values saved in PlayerPrefs, each shown with space-separated
 * thousands and as 0 when zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatisticsMenu : MonoBehaviour 
{
	public static StatisticsMenu Instance;

	public Text highScore;
	public Text bubblesPopped;
	public Text gamesPlayed;
	public Text timePlayed;

	void Awake () 
	{
		Instance = this;	
	}

	public void updateTexts ()
	{
		highScore.text = System.Convert.ToInt64(PlayerPrefs.GetString("HighScore", "0")) == 0 ? "0" : System.Convert.ToInt64(PlayerPrefs.GetString("HighScore", "0")).ToString("### ### ### ###").TrimStart();
		bubblesPopped.text = PlayerPrefs.GetInt("BubblePopCount", 0) == 0 ? "0" : PlayerPrefs.GetInt("BubblePopCount", 0).ToString("### ### ### ###").TrimStart();
		gamesPlayed.text = PlayerPrefs.GetInt("RoundsPlayed", 0) == 0 ? "0" : PlayerPrefs.GetInt("RoundsPlayed", 0).ToString("### ### ### ###").TrimStart();
		// PlayTimeTotal is divided by 60 and shown as minutes: 150 gives 2, and values up to 60
		// show 0.
		timePlayed.text = PlayerPrefs.GetFloat("PlayTimeTotal", 0) <= 60 ? "0 分钟" : ((int)PlayerPrefs.GetFloat("PlayTimeTotal", 0) / 60).ToString("### ### ### ###").TrimStart() + " 分钟";
	}
}
