/*
 * Shows the beginner or item tutorial panel by key and swaps the beginner label's text with a
 * fade. A click closes the open tutorial, and after the item tutorial, which pauses the game when
 * opened, it also resumes play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialHandler : MonoBehaviour 
{
	public static TutorialHandler Instance;

	public GameObject beginnerTutorialPanel;
	public GameObject itemTutorialPanel;

	public Text beginnersTutorialLabel;

	private string currentlyOpenedTutorial = string.Empty;

	public bool isOpen = false;
	public bool interactable = false;

	void Awake () 
	{
		Instance = this;
	}

	void Start () 
	{
		close();
	}	

	public void close ()
	{
		isOpen = false;

		beginnerTutorialPanel.SetActive(false);
		itemTutorialPanel.SetActive(false);
	}

	public void setTutorialText (string text, float fadeOutDuration = 0.3f, float fadeInDuration = 0.2f)
	{
		// A new text cancels any fade still pending, so only the latest text is written.
		StopAllCoroutines();
		StartCoroutine(textFadeRoutine(text, fadeOutDuration, fadeInDuration));
	}

	IEnumerator textFadeRoutine (string text, float fadeOutDuration, float fadeInDuration)
	{
		beginnersTutorialLabel.CrossFadeAlpha (0f, fadeOutDuration, false);

		// WaitForSeconds follows scaled time, so the text swap waits while Time.timeScale is zero.
		yield return new WaitForSeconds(fadeOutDuration);

		beginnersTutorialLabel.text = text;

		beginnersTutorialLabel.CrossFadeAlpha (1f, fadeInDuration, false);
	}

	public void openTutorial (string name)
	{
		// Set for any key, even one that neither case handles.
		isOpen = true;

		switch (name)
		{
			case "didShowBeginnersTut":
				beginnerTutorialPanel.SetActive(true);
				
				currentlyOpenedTutorial = name;
				break;

			case "didShowItemTut":
				UIHandler.Instance.pauseGame();
				itemTutorialPanel.SetActive(true);
				UIHandler.Instance.setVisibleHUD(true);
				UIHandler.Instance.pauseButton.SetActive(false);

				ItemsHandler.Instance.itemsGroup.interactable = true;
				
				currentlyOpenedTutorial = name;
				interactable = true;
				break;
		}
	}

	public void onClick ()
	{
		// Only the item case sets interactable, so clicks do nothing until that tutorial has been
		// opened.
		if(!interactable)
			return;
		
		if(currentlyOpenedTutorial == "didShowBeginnersTut")
		{
			close();
		}
		else
		{
			UIHandler.Instance.pauseButton.SetActive(true);
			close();
			UIHandler.Instance.resumeGame();
			UIHandler.Instance.setVisibleHUD(true);
		}
	}
}
