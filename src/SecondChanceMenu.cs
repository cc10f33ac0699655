/*
 * Offers one last chance after a bubble goes out of range. open stores the bubble, sets which
 * buttons work and fills in the high-score text. openRoutine then waits, fades the panel in,
 * counts the score up and runs a countdown that ends in endGame. Instead the player can pay 20
 * units of currency, start a rewarded video or skip, and continueGame clears the outer bubbles and
 * resumes play. close and watchVideo both stop all coroutines, which halts a running countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SecondChanceMenu : MonoBehaviour 
{
	public static SecondChanceMenu Instance;

	public GameObject panel;
	public CanvasGroup canvasGroup;
	public Button purchaseButton;
	public Button videoButton;
	public Button skipButton;
	public Text countDown;
	public Text score;
	public Text highscore;
	public Text description;

	/// <summary>
	/// Kept from open so that endGame can hand it to the current mode as the cause of the game
	/// over.
	/// </summary>
	private AbstractBubble bubbleOutOfRange;
	public bool isOpen = false;

	void Awake () 
	{
		Instance = this;
	}

	void Start () 
	{
		close();
	}

	public void open(AbstractBubble _bubbleOutOfRange)
	{
		if(isOpen)
			return;

		bubbleOutOfRange = _bubbleOutOfRange;

		checkButtonClickable();

		UIHandler.Instance.setVisibleHUD(false);

		score.text = string.Empty;
		// HighScore is stored as a string and parsed as a long. The format fills digits from the
		// right with spaces between groups of three and leaves padding spaces on the left, so
		// 1234567 becomes "1 234 567" after TrimStart. Zero is handled on its own because every #
		// slot would stay empty.
		long highscoreInt = System.Convert.ToInt64(PlayerPrefs.GetString("HighScore", "0"));
		if(ScoreHandler.Instance.getScore() < highscoreInt)
			highscore.text = "最高分  " + (highscoreInt == 0 ? "0" : highscoreInt.ToString("### ### ### ### ### ###").TrimStart());
		else
			highscore.text = "<color=#FFBE3C>最高分!</color>";
		StartCoroutine("openRoutine");
	}

	void checkButtonClickable ()
	{
		purchaseButton.interactable = Soomla.Store.StoreInventory.GetItemBalance("hexatized_currency") >= 20;

		videoButton.interactable = ADHandler.Instance.isV4VCAvailable("YOUR_AD_ZONE_ID");
	}

	IEnumerator openRoutine ()
	{
		// Unscaled time keeps these waits and counters running even when Time.timeScale is zero.
		float startTime = Time.unscaledTime;
		float duration = 0.7f;
		while(Time.unscaledTime - startTime < duration)
		{
			yield return null;
		}

		int frameCount = 10;
		panel.SetActive(true);
		isOpen = true;

		canvasGroup.interactable = false;
		countDown.enabled = false;

		// Ten frames set alpha to 0, 0.1 … 0.9, and then it is snapped to 1.
		for (int i = 0; i < frameCount; i++) 
		{
			canvasGroup.alpha = (float)i / (float)frameCount;
			yield return null;
		}
		canvasGroup.alpha = 1;

		canvasGroup.interactable = true;

		description.text = "继续?";

		duration = 1.4f;
		startTime = Time.unscaledTime;

		int scoreValue = 0;
		long targetScoreValue = ScoreHandler.Instance.getScore();
		while(Time.unscaledTime - startTime < duration)
		{
			scoreValue = (int)Mathf.Lerp(0, targetScoreValue, (Time.unscaledTime - startTime) / duration);
			score.text = StringHelper.addTSDSpace(scoreValue.ToString());
			yield return null;
		}
		score.text = StringHelper.addTSDSpace(targetScoreValue.ToString());

		startTime = Time.unscaledTime;
		duration = 8.99f;
		countDown.enabled = true;
		while(Time.unscaledTime - startTime < duration)
		{
			// Shows the remaining whole seconds plus one: 8.99 left shows 9 and 0.4 left shows 1.
			// After the loop, 0 is shown and endGame runs.
			countDown.text = ((int)(duration - (Time.unscaledTime - startTime)) + 1).ToString();
			yield return null;
		}
		countDown.text = "0";
		endGame();
	}

	public void close (bool immediate = false)
	{
		// Stops openRoutine so the countdown cannot call endGame after the menu has closed.
		StopAllCoroutines();

		if(immediate || !isOpen)
			panel.SetActive(false);
		else
			StartCoroutine("closeRoutine");

		isOpen = false;
	}

	IEnumerator closeRoutine ()
	{
		int frameCount = 10;
		canvasGroup.interactable = false;

		for (int i = 0; i < frameCount; i++) 
		{
			canvasGroup.alpha = 1 - (float)i / (float)frameCount;
			yield return null;
		}
		canvasGroup.alpha = 0;

		panel.SetActive(false);
	}

	public void watchVideo ()
	{
		StopAllCoroutines();

		ADHandler.Instance.PlayV4VCAd("SecondLife", false, false);

		AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_GAME, "Second Life", 0, "Watch Video");
	}

	public void purchase ()
	{
		Soomla.Store.StoreInventory.TakeItem("hexatized_currency", 20);

		continueGame();

		AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_GAME, "Second Life", 0, "Purchase");
	}

	public void continueGame ()
	{
		close(true);

		foreach(AbstractBubble bubble in GameManager.Instance.currentMode.getAllBubbles())
		{
			if(bubble != null && !bubble.inDestruction)
			{
				if(bubble.transform.position.magnitude > BubblesHandler.Instance.maxRadius / 3)
				{
					// Only bubbles farther from the origin than a third of maxRadius are
					// destroyed, without scoring, with a delay of 0.5 plus a distance/8. A bubble
					// at 4 units gets 1.0.
					bubble.StartCoroutine(bubble.startDestruction(0.5f + bubble.transform.position.magnitude/8, true, ScoreHandler.SCORETYPE.SCORELESS));
				}
			}
		}

		UIHandler.Instance.resumeGame();
		UIHandler.Instance.setVisibleHUD(true);

		GameManager.Instance.checkBubbleDistance();
	}

	public void endGame ()
	{
		// Also logged as Skip when the countdown runs out, because openRoutine ends here.
		AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_GAME, "Second Life", 0, "Skip");

		GameManager.Instance.gameOver = true;
		GameManager.Instance.currentMode.bubbleOutOfRange(bubbleOutOfRange);

		close();
	}
}
