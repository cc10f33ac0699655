/*
 * Drives the game's screens. open records the requested panel as lastOpenedPanel, closes every
 * panel and activates the requested one, setting inGame, audio and score state along the way.
 * Update maps the Escape key to the step back that fits the current state. pauseGame and
 * resumeGame stop and restore play through Time.timeScale and GameManager.gameRunning. Other menus
 * reach this class through the static Instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms.GameCenter;

public class UIHandler : MonoBehaviour 
{
	public static UIHandler Instance;

	public GameOverMenu gameOverMenu;
	public InGameMenu inGameMenu;
	public GameObject mainMenu;
	public GameObject inGameUI;
	public GameObject store;
	public GameObject stats;
	public GameObject HUD;
	public GameObject pauseButton;
	public GameObject pokal;
	public GameObject options;
	public GameObject mainMenuLogo;
	public GameObject loadingScreen;
	public Text debugText;

	public bool inGame = false;
	public bool gamePaused = false;
	public bool hudVisible = true;

	/// <summary>
	/// Time scale saved by pauseGame so that resumeGame can restore it instead of forcing 1.
	/// </summary>
	private float oldTimeScale = 1f;

	/// <summary>
	/// Read by the Escape handling outside a game to choose where to go back to.
	/// </summary>
	private UIPanel lastOpenedPanel = UIPanel.NONE;

	public enum UIPanel
	{
		MainMenu,
		InGameUI,
		Store,
		Stats,
		StartModeSelection,
		InGameMenu,
		GameOverScreen,
		Pokal,
		Options,
		NONE
	}

	void Awake ()
	{
		Instance = this;

		Instance.setVisibleLoadingScreen(false);
	}

	void Start () 
	{
		// Opening the main menu at start also resets the score and plays the theme.
		open (UIPanel.MainMenu);
	}

	public void testPopUps ()
	{
		PopUp testPopUp = new PopUp();
		testPopUp.description = "Achievement unlocked\n<color=#FFBE3C>Reward: 20 coins</color>";

		Button.ButtonClickedEvent buttonEvent = new Button.ButtonClickedEvent();
					
		// The first pop-up's button opens the store; the second's OK button has no listener.
		buttonEvent.AddListener(delegate {
			Instance.openStore();
		});

		testPopUp.addButton("buy items", buttonEvent);
		testPopUp.lineCount = 2;

		PopUpHandler.Instance.showPopUp(testPopUp);

		PopUp testPopUp2 = new PopUp();
		testPopUp2.description = "Description 2";
		testPopUp2.addButton("OK", null);
		testPopUp2.lineCount = 1;
		PopUpHandler.Instance.showPopUp(testPopUp2);
	}

	public void setVisibleLoadingScreen (bool visible)
	{
		loadingScreen.SetActive(visible);
	}

	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(PopUpHandler.Instance.isPopUpOpened())
			{
				PopUpHandler.Instance.closeCurrentlyOpenedPopUp();
			}
			else
			{
				if(ADHandler.Instance.isShowingAd)
					return;

				if(inGame)
				{
					// Escape is ignored while the second-chance offer is showing or in tutorial
					// mode.
					if(SecondChanceMenu.Instance.isOpen ||  GameManager.Instance.currentMode.GetType() == typeof(TutorialMode))
						return;

					// Order matters. A finished game without its menu shows the game-over menu
					// first. Otherwise an open tutorial is clicked, an open in-game menu is
					// closed, or an open game-over menu leads to the main menu. If none of these
					// apply, the in-game menu opens.
					if(GameManager.Instance.gameOver && !gameOverMenu.isOpen)
						openGameOverMenu(GameManager.Instance.currentMode.round);
					else if(TutorialHandler.Instance.isOpen)
						TutorialHandler.Instance.onClick();
					else if(inGameMenu.isOpen)
						inGameMenu.close();
					else if(gameOverMenu.isOpen)
						open (UIPanel.MainMenu);
					else
						open (UIPanel.InGameMenu);
				}
				else
				{
					// && binds before ||, so the store returns to the main menu only while no
					// purchase is running, while Pokal and options always do. Stats goes back to
					// Pokal, and the main menu quits.
					if(lastOpenedPanel == UIPanel.Store && !Shop.Instance.isPurchasing() || lastOpenedPanel == UIPanel.Pokal || lastOpenedPanel == UIPanel.Options)
						openMainMenu();
					else if(lastOpenedPanel == UIPanel.Stats)
						open(UIPanel.Pokal);
					else if(lastOpenedPanel == UIPanel.MainMenu)
						Application.Quit();
				}
			}
		}
	}

	public void openGameOverMenu(RoundStats round)
	{
		gameOverMenu.open(round);
	}

	public void openInGameMenu()
	{
		open(UIPanel.InGameMenu);
	}

	public void quit ()
	{
		CcClass.CreateInstance();
		CcClass.mInstance.on_app_exit();
	}

	public void restart ()
	{
		// Reset first so the new game starts at normal speed even if restart was called while
		// paused.
		Time.timeScale = 1;

		if(inGame && BubblesHandler.Instance != null)
		{
			// Logged as a plain restart only after a game over, otherwise as an unfinished one.
			if(GameManager.Instance.gameOver == true)
				AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_GAME, "Restart", 0, string.Empty);
			else
				AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_GAME, "Unfinished Restart", 0, string.Empty);
			gamePaused = false;
		}

		GameManager.Instance.deleteAllGameElements();
		GameManager.Instance.runGame();
	}

	public void openAchievements ()
	{
		if(SocialPlatformHandler.Instance.isLoggedIn())
		{
			Social.ShowAchievementsUI();
			AnalyticsHandler.Instance.logScreen("Achievements");
		}
		else
		{
			SocialPlatformHandler.Instance.showLoginPopUp();
		}
	}

	public void openLeaderboard ()
	{
		if(SocialPlatformHandler.Instance.isLoggedIn())
		{
			Social.ShowLeaderboardUI();
			AnalyticsHandler.Instance.logScreen("Leaderboard");
		}
		else
		{
			SocialPlatformHandler.Instance.showLoginPopUp();
		}
	}

	public void openQuests ()
	{
		if(SocialPlatformHandler.Instance.isLoggedIn())
		{
			QuestsHandler.Instance.openQuestsUI();
		}
		else
		{
			SocialPlatformHandler.Instance.showLoginPopUp();
		}

		// Logged whether or not the quests UI could be shown.
		AnalyticsHandler.Instance.logScreen("Quests");
	}

	public void openStore()
	{
		open(UIPanel.Store);

		Shop.Instance.updateItems();
	}

	public void openStats()
	{
		open(UIPanel.Stats);
	}

	public void openMainMenu()
	{
		open(UIPanel.MainMenu);
	}

	public void openPokal()
	{
		open(UIPanel.Pokal);
	}

	public void openOptions()
	{
		open(UIPanel.Options);
	}

	public void open (UIPanel panel)
	{
		// Recorded first, for Escape navigation. closeAllUIs then hides every panel so only the
		// one chosen below stays visible. StartModeSelection and NONE have no case and only close
		// everything.
		lastOpenedPanel = panel;

		closeAllUIs();
	
		switch (panel)
		{
			case UIPanel.MainMenu:
				// Leaving a game that is still running counts as exiting unfinished and deletes
				// its elements.
				if(inGame && BubblesHandler.Instance != null)
				{
					AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_GAME, "Exit unfinished", 0, string.Empty);
					GameManager.Instance.deleteAllGameElements();
					gamePaused = false;
					inGame = false;
				}

				AudioHandler.Instance.play(AudioHandler.SOUNDTYPE.THEME, BubbleColor.auto);
				inGame = false;
				mainMenu.SetActive(true);
				mainMenuLogo.SetActive(true);
				ScoreHandler.Instance.resetScore();
				break;

			case UIPanel.InGameUI:
				inGame = true;
				inGameUI.SetActive(true);
				ItemsHandler.Instance.updateTexts();
				AudioHandler.Instance.stop(AudioHandler.SOUNDTYPE.THEME);
				pauseButton.SetActive(true);
				break;

			case UIPanel.Store:
				// Opening the store mid-game pauses play and brings back the theme music.
				if(inGame)
				{
					pauseGame();
					AudioHandler.Instance.play(AudioHandler.SOUNDTYPE.THEME, BubbleColor.auto);
				}
				
				store.SetActive(true);
				break;

			case UIPanel.Stats:
				stats.SetActive(true);
				StatisticsMenu.Instance.updateTexts();
				break;
			
			case UIPanel.InGameMenu:
				inGame = true;
				inGameUI.SetActive(true);
				AudioHandler.Instance.stop(AudioHandler.SOUNDTYPE.THEME);
				inGameMenu.open();
				break;

			case UIPanel.GameOverScreen:
				inGame = true;
				inGameUI.SetActive(true);
				gameOverMenu.open();
				break;

			case UIPanel.Pokal:
				pokal.SetActive(true);
				break;

			case UIPanel.Options:
				OptionsMenu.Instance.checkLoggedInStatus();
				options.SetActive(true);
				break;
		}
		
	}
	
	private void closeAllUIs ()
	{
		mainMenu.SetActive(false);
		mainMenuLogo.SetActive(false);
		inGameUI.SetActive(false);
		inGameMenu.close();
		gameOverMenu.close();
		store.SetActive(false);
		stats.SetActive(false);
		pokal.SetActive(false);
		options.SetActive(false);

		NotificationPopUp.Instance.hide();

		Shop.Instance.loadingScreen.SetActive(false);
	}

	public bool isScreenOpened ()
	{
		// resumeGame checks this, so play stays stopped while any of these overlays is showing.
		return inGameMenu.isOpen || gameOverMenu.isOpen || PopUpHandler.Instance.currentlyOpened || store.activeInHierarchy;
	}

	public void pauseGame()
	{
		// Does nothing outside a game or when already paused, so a second call cannot overwrite
		// oldTimeScale with zero.
		if(!gamePaused && inGame)
		{
			AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_GAME, "Paused", 0, string.Empty);

			oldTimeScale = Time.timeScale;		
			gamePaused = true;
			Time.timeScale = 0f;	
			GameManager.Instance.gameRunning = false;
		}	
	}

	public void resumeGame ()
	{
		// Returns early while an overlay counted by isScreenOpened is open, leaving gamePaused
		// set.
		if(isScreenOpened())
			return;

		if(gamePaused)
		{
			AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_GAME, "Resumed", 0, string.Empty);

			Time.timeScale = oldTimeScale;	
			gamePaused = false;
			GameManager.Instance.gameRunning = true;
		}
	}

	public void setVisibleHUD (bool visible)
	{
		HUD.SetActive(visible);
		hudVisible = visible;
	}

	public bool isHUDVisible ()
	{
		// The HUD counts as visible only during a game.
		return inGame && hudVisible;
	}

	void OnApplicationPause (bool isApplicationPaused)
	{
		if(inGame)
		{
			// When the app goes to the background during a running game that is not in tutorial
			// mode, the in-game menu is opened.
			if(isApplicationPaused && !gamePaused && !GameManager.Instance.gameOver && GameManager.Instance.currentMode.GetType() != typeof(TutorialMode))
			{
				openInGameMenu();
			}
		}
	}
}
