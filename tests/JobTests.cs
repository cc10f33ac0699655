/*
 * Plays the game end to end, one scenario per test, each through a fresh Game launch with its own
 * prefs file and seeded random numbers. A test sends text commands (click, wait, key, show, send)
 * and checks the printed screen, PlayerPrefs and StoreInventory balances. Where the screen prints
 * nothing useful, it reads or sets state on the scene's singletons (GameManager, BubblesHandler,
 * ScoreHandler, the menus). Game turns off parallel test runs at assembly level, since each launch
 * redirects the console and the prefs file.
 */
using System.Linq;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>One test a job of the game, played through the scene that the start builds.</summary>
public class JobTests
{
	[Fact]
	public void FirstLaunchSetsTheRulesGivesStarterItemsAndShowsTheMainMenu()
	{
		Game game = new Game();
		// Starter grant of a first launch: 100 coins, 5 joker bursts and 3 bombs, and the rules
		// come as prefs: a blue pop is worth 25 and the more-than-three score is stored as 0,
		// where the -1 default tells a missing key from a stored zero.
		Assert.Equal(100, StoreInventory.GetItemBalance("hexatized_currency"));
		Assert.Equal(5, StoreInventory.GetItemBalance("joker_spawn"));
		Assert.Equal(3, StoreInventory.GetItemBalance("bomb_item"));
		Assert.Equal(25, PlayerPrefs.GetInt("ColorScoreblue"));
		Assert.Equal(0, PlayerPrefs.GetInt("MoreThan3Score", -1));

		string screen = game.Do("wait 1\nshow");
		Assert.Contains("button play", screen);
		Assert.Contains("sound theme", screen);
		// The menu shows five bubble sprites, counted from the show lines that begin with "sprite
		// bubble".
		Assert.Equal(5, screen.Split('\n').Count(l => l.StartsWith("sprite bubble")));

		// Buying the pack raises joker bursts from 5 to 10. The relaunch re-reads the prefs file,
		// so the start count goes to 2, and the balances show that the pack cost 40 coins (100 to
		// 60) and outlived the restart.
		game.Do("click store\nclick items\nclick 5 joker bursts");
		Assert.Equal("10", ItemsHandler.Instance.jokerBurstText.text);
		game.Relaunch();
		Assert.Equal(2, PlayerPrefs.GetInt("StartCounter"));
		Assert.Equal(60, StoreInventory.GetItemBalance("hexatized_currency"));
		Assert.Equal(10, StoreInventory.GetItemBalance("joker_spawn"));
	}

	[Fact]
	public void ARoundTurnsDocksPopsAndScores()
	{
		Game game = new Game(Game.Veteran);
		// A scene with only the two pop clips that the sound handler needs at least.
		AudioHandler.Instance.popSounds.RemoveAt(2);
		game.Do("click play\nwait 1");
		Assert.IsType<MixedMode>(GameManager.Instance.currentMode);
		// Touch is off during the round's opening. Eight seconds later it is on, and at least one
		// bubble has docked, that is, collided and become a child of the cluster.
		Assert.False(BubblesHandler.Instance.touchEnabled);

		game.Do("wait 8");
		BubblesHandler cluster = BubblesHandler.Instance;
		Assert.True(cluster.touchEnabled);
		Assert.Contains(cluster.bubbles, b => b != null && b.hasCollided && b.transform.parent == cluster.transform);
		float angle = cluster.transform.eulerAngles.z;
		// Turn(40) drags in 8 steps of 12.8 pixels (40 / 8 / 50 * 128) upward from y 588.8. The 38
		// to 42 range leaves room for the drag's cubic term, and Repeat keeps the difference
		// positive across 360.
		game.Turn(40);
		Assert.InRange(Mathf.Repeat(cluster.transform.eulerAngles.z - angle, 360), 38, 42);

		// After 30 s the score is positive and the cluster has sped up. The pause screen then
		// prints the score in addTSDSpace's format, and no exception reached the console during
		// the whole launch.
		float speed = cluster.speed;
		game.Do("wait 30");
		Assert.True(ScoreHandler.Instance.getScore() > 0);
		Assert.True(cluster.speed > speed);
		game.Do("click pause\nwait 1");
		Assert.Contains("Score: " + ScoreHandler.Instance.getScore().ToString().addTSDSpace(), game.Do("click resume\nshow"));
		Assert.DoesNotContain("Exception", game.Output);
	}

	[Fact]
	public void FiftyPopsStartTheDoubleScoreModeWithItsBar()
	{
		Game game = new Game(Game.Veteran);
		game.Do("click play\nwait 1");
		ScoreHandler score = ScoreHandler.Instance;
		// 49 same-colour pops leave the special mode off while its bar has already grown; the 50th
		// switches the mode on.
		for (int i = 0; i < 49; i++)
			score.addToScoreSingle(ScoreHandler.SCORETYPE.SAMECOLOR, BubbleColor.blue);
		game.Do("wait 0.5");
		Assert.False(score.isInSpecialMode);
		Assert.True(GameObject.Find("Bar").transform.localScale.x > 0);

		score.addToScoreSingle(ScoreHandler.SCORETYPE.SAMECOLOR, BubbleColor.blue);
		Assert.Contains("double score", game.Do("wait 0.5\nshow"));
		Assert.True(score.isInSpecialMode);
		// Blue pops are worth 25 by the first-launch rule, so doubled they give 50. Within 14.5 s
		// of the 50th pop the mode has ended.
		Assert.Equal(2 * 25, score.getScoreEach(ScoreHandler.SCORETYPE.SAMECOLOR, BubbleColor.blue));
		game.Do("wait 14");
		Assert.False(score.isInSpecialMode);
	}

	[Fact]
	public void InDangerTheRimBlinksTheItemsPulseAndTheItemTutorialShowsOnce()
	{
		Game game = new Game(("didShowBeginnersTut", 1));
		game.Do("click play");
		// Only the beginner tutorial is marked as seen, so the first danger opens the item
		// tutorial, stops time and stores the tutorial as shown.
		Assert.True(game.Until(() => GameManager.Instance.outterCircleAnimator.isInDanger(), 120));
		string screen = game.Screen;
		Assert.Contains("sound danger", screen);
		Assert.Contains("ItemTutorialText", screen);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(1, PlayerPrefs.GetInt("didShowItemTut"));
		float largest = 0;
		// Sixty waits of 0.017 s, about a second with time still stopped: the joker burst button's
		// scale must pass 1.05 at some sample, so its pulse runs while timeScale is 0.
		for (int i = 0; i < 60; i++)
		{
			game.Do("wait 0.017");
			largest = Mathf.Max(largest, ItemsHandler.Instance.jokerBurstTransform.localScale.x);
		}
		Assert.True(largest > 1.05f);

		// Answering the tutorial closes it and sets time back to 1.
		game.Do("click ok\nwait 0.1");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(TutorialHandler.Instance.isOpen);

		// Out of danger and back in within the alarm's 1.5 s fade-out (paused, so nothing docks):
		// the alarm plays on.
		game.Do("click pause");
		OutterCircleAnimator rim = GameManager.Instance.outterCircleAnimator;
		rim.checkBubbleDistance(1f);
		game.Do("wait 0.5");
		rim.checkBubbleDistance(2f);
		Assert.Contains("sound danger", game.Do("wait 2\nshow"));
	}

	[Fact]
	public void OutOfRangeOffersASecondChanceForTwentyCoins()
	{
		Game game = new Game(Game.Veteran);
		// A round whose cluster reached farther before the second chance than where it next docks
		// past 1.7.
		UnityEngine.Random.InitState(15);
		game.Do("click play");
		Assert.True(game.Until(() => SecondChanceMenu.Instance.isOpen));
		string screen = game.Do("wait 3\nshow");
		// Three seconds in, the menu shows its question and a countdown, and the round stands
		// still.
		Assert.Contains("SecondChanceQuestion: 继续?", screen);
		Assert.Contains("Countdown: ", screen);
		Assert.False(GameManager.Instance.gameRunning);

		// Continuing spends 20 of the 100 coins and restarts the round, and no docked bubble is
		// left beyond GameScene.MaxRadius.
		game.Do("click continue for 20 coins\nwait 3");
		Assert.Equal(80, StoreInventory.GetItemBalance("hexatized_currency"));
		Assert.True(GameManager.Instance.gameRunning);
		Assert.False(GameManager.Instance.gameOver);
		Assert.DoesNotContain(BubblesHandler.Instance.bubbles, b => b != null && b.hasCollided && b.transform.position.magnitude > GameScene.MaxRadius);

		// The first bubble to dock past 1.7 again sets off the warning.
		for (int i = 0; i < 3600 && !BubblesHandler.Instance.bubbles.Any(b => b != null && b.hasCollided && !b.inDestruction && b.transform.position.magnitude > 1.7f); i++)
			Engine.Frame();
		Assert.Contains("sound danger", game.Do("wait 0.1\nshow"));
	}

	[Fact]
	public void ASecondChanceFadingOutTakesNoMorePresses()
	{
		Game game = new Game(Game.Veteran);
		game.Do("click play");
		Assert.True(game.Until(() => SecondChanceMenu.Instance.isOpen));
		// The first skip starts the fade-out, so the second skip and the continue press do
		// nothing: finalize prints once, the round ends and no coins are spent.
		string output = game.Do("wait 1\nclick skip\nclick skip\nclick continue for 20 coins\nwait 4");
		Assert.Single(output.Split('\n'), l => l == "finalize");
		Assert.True(GameManager.Instance.gameOver);
		Assert.Equal(100, StoreInventory.GetItemBalance("hexatized_currency"));
	}

	[Fact]
	public void GameOverShowsTheScoreSavesTheRoundAndPlaysAgain()
	{
		Game game = new Game(Game.Veteran);
		game.Do("click play");
		Assert.True(game.Until(() => SecondChanceMenu.Instance.isOpen));
		// Twelve seconds with the second chance unanswered let it run out. The score read then is
		// shown 3 s later on the game-over screen and marked as a new best; it is saved as a
		// string, with one round counted.
		game.Do("wait 12");
		long score = ScoreHandler.Instance.getScore();
		string screen = game.Do("wait 3\nshow");
		Assert.True(GameOverMenu.Instance.isOpen);
		Assert.Contains("GameOverScore: " + score.ToString().addTSDSpace(), screen);
		Assert.Contains("NewBestScore", screen);
		Assert.Equal(score.ToString(), PlayerPrefs.GetString("HighScore"));
		Assert.Equal(1, PlayerPrefs.GetInt("RoundsPlayed"));

		// Playing again closes the game-over screen and starts a new round at score 0.
		game.Do("click play again\nwait 1");
		Assert.False(GameOverMenu.Instance.isOpen);
		Assert.Equal(0, ScoreHandler.Instance.getScore());
		Assert.True(GameManager.Instance.gameRunning);
	}

	[Fact]
	public void TheBeginnerTutorialTeachesTurningAndPoppingThenARealRoundStarts()
	{
		Game game = new Game();
		// Without didShowBeginnersTut, play starts the tutorial mode, which teaches turning first;
		// a 30-degree turn and 9 seconds lead on to the popping lesson.
		game.Do("click play\nwait 0.5");
		Assert.IsType<TutorialMode>(GameManager.Instance.currentMode);
		Assert.Contains("TutorialText: 滑动以 / 旋转大圆圈", game.Screen);

		game.Turn(30);
		game.Do("wait 9");
		Assert.Contains("TutorialText: 连接三个或者更多气泡 / 以得分", game.Screen);

		// Each bubble comes from the top: turn the outermost bubble of its colour to face it.
		for (int i = 0; i < 20 && PlayerPrefs.GetInt("didShowBeginnersTut") == 0; i++)
		{
			// The flying bubble is the first one not yet docked, and the target is the docked
			// bubble of its colour farthest from the centre. Turning by 90 minus the target's
			// angle, wrapped into -180 to 180, brings it to the top: a target at (1, 0) has angle
			// 0 and gives a turn of 90, and one at (0, -1) gives -180.
			AbstractBubble flying = BubblesHandler.Instance.bubbles.FirstOrDefault(b => b != null && !b.hasCollided);
			AbstractBubble target = BubblesHandler.Instance.bubbles.Where(b => b != null && b.hasCollided && !b.inDestruction && flying != null && b.color == flying.color)
				.OrderByDescending(b => b.transform.position.magnitude).FirstOrDefault();
			if (target != null)
			{
				Vector3 p = target.transform.position;
				game.Turn(Mathf.Repeat(90 - Mathf.Atan2(p.y, p.x) * Mathf.Rad2Deg + 180, 360) - 180);
			}
			// The loop ends once the tutorial is stored as shown, or after 20 bubbles.
			game.Do("wait 4");
		}
		Assert.Contains("TutorialText: 非常棒, 让我们 / 开始游戏!", game.Screen);
		// Six seconds after the closing text, a real round (MixedMode) replaces the tutorial and
		// the tutorial panel is closed.
		game.Do("wait 6");
		Assert.IsType<MixedMode>(GameManager.Instance.currentMode);
		Assert.False(TutorialHandler.Instance.isOpen);
	}

	[Fact]
	public void ItemsClearTheBoardSpawnJokersAndCoolDown()
	{
		Game game = new Game(Game.Veteran);
		// Clear all, 10 s into a round, uses one bomb of 3 and scores 3000, and 2.5 s later its
		// button shows a countdown of 28.
		game.Do("click play\nwait 10\nclick clear all\nwait 2.5");
		Assert.Equal(2, StoreInventory.GetItemBalance("bomb_item"));
		Assert.Equal(3000, ScoreHandler.Instance.getScore());
		Assert.Contains("ClearAllCountdownText: 28", game.Screen);

		// The joker burst waits until the items group takes input again after the clear. It then
		// uses one of 5 and sends 6 jokers in flight, and once its 10 s countdown ends its button
		// shows the count of 4 again.
		Assert.True(game.Until(() => ItemsHandler.Instance.itemsGroup.interactable));
		game.Do("click joker burst\nwait 0.1");
		Assert.Equal(4, StoreInventory.GetItemBalance("joker_spawn"));
		Assert.Equal(6, BubblesHandler.Instance.bubbles.Count(b => b is Joker && !b.hasCollided));
		Assert.Contains("JokerBurstCountdownText: 10", game.Screen);
		game.Do("wait 10");
		Assert.Contains("button joker burst | 4", game.Screen);
	}

	[Fact]
	public void WithoutItemsThePopUpLeadsToTheStoreWithFreeItems()
	{
		// StartCounter already at 1 makes this launch not a first one, so no starter coins or
		// items come: clear all finds no bombs, and the pop-up points to the store.
		Game game = new Game(("didShowBeginnersTut", 1), ("StartCounter", 1));
		game.Do("click play\nwait 10\nclick clear all\nwait 0.5");
		Assert.Contains("PopUpText: 哎哟，好像你没有金币了, / 去商店买点金币！", game.Screen);

		// The pop-up's button opens the store on its items tab, where the 3 clear items pack is
		// free. Buying it gives 3 bombs and leaves 0 coins, while the joker pack keeps its price
		// of 40.
		string store = game.Do("click 免费金币\nwait 0.5\nshow");
		Assert.Contains("toggle items [on]", store);
		Assert.Contains("button 3 clear items | + 3 物品 | 0 | free", store);
		game.Do("click 3 clear items");
		Assert.Equal(3, StoreInventory.GetItemBalance("bomb_item"));
		Assert.Equal(0, StoreInventory.GetItemBalance("hexatized_currency"));
		Assert.Contains("button 5 joker bursts | + 5 物品 | 0 | 40", game.Screen);
	}

	[Fact]
	public void PauseResumeBackKeyBackgroundRestartAndExit()
	{
		Game game = new Game(Game.Veteran);
		// Pause stops time and opens the in-game menu, and resume sets time back to 1.
		game.Do("click play\nwait 10\nclick pause\nwait 0.5");
		Assert.True(InGameMenu.Instance.isOpen);
		Assert.Equal(0f, Time.timeScale);
		game.Do("click resume\nwait 0.5");
		Assert.Equal(1f, Time.timeScale);

		// The escape key opens the menu, and a second press closes it with the round still
		// running.
		game.Do("key escape\nwait 0.5");
		Assert.True(InGameMenu.Instance.isOpen);
		game.Do("key escape\nwait 0.5");
		Assert.False(InGameMenu.Instance.isOpen);
		Assert.True(GameManager.Instance.gameRunning);

		// A pause and resume of the app itself leaves the in-game menu open.
		game.Do("pause\nresume\nwait 0.5");
		Assert.True(InGameMenu.Instance.isOpen);

		// A restart in danger: the new round starts without the alarm.
		game.Do("click resume");
		Assert.True(game.Until(() => game.Screen.Contains("sound danger")));
		BubblesHandler cluster = BubblesHandler.Instance;
		// Restart destroys the old cluster, which then reads as null; it also closes the menu,
		// sets time to 1 and starts the new round without the danger sound.
		game.Do("click pause\nwait 0.5\nclick restart\nwait 3");
		Assert.True(cluster == null);
		Assert.False(InGameMenu.Instance.isOpen);
		Assert.Equal(1f, Time.timeScale);
		Assert.DoesNotContain("sound danger", game.Screen);

		// Going back to the main menu leaves no cluster and shows the play button.
		game.Do("click pause\nwait 0.5\nclick menu\nwait 0.5");
		Assert.True(BubblesHandler.Instance == null);
		Assert.Contains("button play", game.Screen);
	}

	[Fact]
	public void TheStoreSellsForCoinsSendsPacksToBillingAndAdsToTheAdSdk()
	{
		Game game = new Game();
		// Only the boosts view exists after its tab is chosen. The blue bonus raises blue pops
		// from 25 to 30, the coins stay at 100, and the score handler reads the new value.
		game.Do("click store\nclick boosts");
		Assert.True(GameObject.Find("BoostsView") != null && GameObject.Find("CoinsView") == null);
		game.Do("click Blue bonus");
		Assert.Equal(30, PlayerPrefs.GetInt("ColorScoreblue"));
		Assert.Equal(100, StoreInventory.GetItemBalance("hexatized_currency"));
		Assert.Equal(30, ScoreHandler.Instance.getScoreEach(ScoreHandler.SCORETYPE.SAMECOLOR, BubbleColor.blue));

		// The 3 clear items pack costs 42 coins (100 to 58) and brings bombs from 3 to 6.
		game.Do("click items\nclick 3 clear items");
		Assert.Equal(58, StoreInventory.GetItemBalance("hexatized_currency"));
		Assert.Equal(6, StoreInventory.GetItemBalance("bomb_item"));

		// While Billing answers unpaid, the 1.99 pack adds nothing and no loading text shows. Once
		// it answers paid, the pack adds 80 coins (58 to 138), and the 20 button asks the ad SDK
		// for a video.
		string output = game.Do("click coins\nclick 1.99\nshow");
		Assert.Contains("answered unpaid", output);
		Assert.DoesNotContain("LoadingText", output);
		Assert.Equal(58, StoreInventory.GetItemBalance("hexatized_currency"));
		Billing.AnswersPaid = true;
		game.Do("click 1.99");
		Assert.Equal(138, StoreInventory.GetItemBalance("hexatized_currency"));

		Assert.Contains("post_show_video", game.Do("click 20"));
	}

	[Fact]
	public void TheStatisticsScreenCountsTheRounds()
	{
		Game game = new Game(Game.Veteran);
		// Time in the menu before the round does not count as time played.
		game.Do("wait 99\nclick play");
		Assert.True(game.Until(() => SecondChanceMenu.Instance.isOpen));
		// Skipping the second chance ends the round, and the statistics screen then reads its
		// values from the prefs.
		game.Do("click skip\nwait 3\nclick menu\nclick trophies\nclick statistics");
		string screen = game.Screen;
		Assert.Contains("BestScore: " + PlayerPrefs.GetString("HighScore").addTSDSpace(), screen);
		Assert.Contains("BubblesPopped: " + PlayerPrefs.GetInt("BubblePopCount"), screen);
		Assert.True(PlayerPrefs.GetInt("BubblePopCount") > 0);
		Assert.Contains("GamesPlayed: 1", screen);
		float played = PlayerPrefs.GetFloat("PlayTimeTotal");
		// Play time lies between 30 s and the time since the 99 s menu wait. It shows in whole
		// minutes, 0 up to 60 s, so 150 s would show as 2.
		Assert.InRange(played, 30, Time.time - 99);
		Assert.Contains("TimePlayed: " + (played <= 60 ? 0 : (int)played / 60) + " 分钟", screen);
	}

	[Fact]
	public void SoundAndVibrationSwitchOffAndStaySo()
	{
		Game game = new Game(Game.Veteran);
		// Sound off pauses the audio listener. After a relaunch the toggle still reads on, and the
		// theme plays muted.
		game.Do("click options\nclick sound off\nclick vibration off");
		Assert.True(AudioListener.pause);
		game.Relaunch();
		string screen = game.Do("click options\nshow");
		Assert.Contains("toggle sound off [on]", screen);
		Assert.Contains("sound theme (muted)", screen);

		game.Do("click back\nclick play");
		// A whole round up to the second chance, with vibration off, prints no vibration call.
		Assert.True(game.Until(() => SecondChanceMenu.Instance.isOpen));
		Assert.DoesNotContain("Handheld.Vibrate", game.Output);
	}

	[Fact]
	public void TheTrophyScreenAsksForSignInWhenSignedOut()
	{
		// Every third app start, the first included, asks a signed-out player to log in.
		Game game = new Game();
		Assert.Contains("PopUpText: Log in", game.Opening);
		Assert.Contains("button login", game.Opening);
		// The second start does not ask for a sign-in. Each trophy screen then asks; the login tap
		// reaches Social.localUser, whose refusal is logged, and closes the pop-up. No Social.Show
		// call is made, and the player stays signed out.
		game.Relaunch();
		Assert.DoesNotContain("PopUpText", game.Do("wait 0.5\nshow"));

		game.Do("click trophies");
		foreach (string screen in new[] { "achievements", "leaderboard", "quests" })
		{
			Assert.Contains("button login", game.Do("click " + screen + "\nwait 0.5\nshow"));
			Assert.Contains("the sign-in refused", game.Do("click login\nwait 1"));
			Assert.False(PopUpHandler.Instance.isPopUpOpened());
		}
		Assert.DoesNotContain("Social.Show", game.Output);
		Assert.Contains("button achievements", game.Screen);
		Assert.False(Social.localUser.authenticated);
	}

	[Fact]
	public void PopUpsQueueOneAfterAnotherAndToastsFade()
	{
		Game game = new Game();
		// The testPopUps message shows one pop-up and leaves one waiting in popUpQ. The first
		// one's button opens the store, and the queued pop-up then shows over it.
		game.Do("send UIHandler testPopUps\nwait 0.5");
		Assert.Contains("PopUpText: Achievement unlocked", game.Screen);
		Assert.Single(PopUpHandler.Instance.popUpQ);

		game.Do("click buy items\nwait 0.5");
		Assert.Contains("PopUpText: Description 2", game.Screen);
		Assert.True(UIHandler.Instance.store.activeSelf);
		game.Do("click OK\nwait 0.5");
		Assert.False(PopUpHandler.Instance.isPopUpOpened());

		// A purchase shows a toast, which is gone 2.5 s later.
		game.Do("click items\nclick 5 joker bursts\nwait 0.5");
		Assert.Contains("ToastText: 购买成功", game.Screen);
		game.Do("wait 2");
		Assert.DoesNotContain("ToastText", game.Screen);
	}

	[Fact]
	public void RatingPaysFiftyCoinsOnceAndExitQuitsThroughTheChannelSdk()
	{
		Game game = new Game();
		// Rating pays 50 coins the first time only: after two ratings the balance is 150, from the
		// starter 100.
		game.Do("click options\nclick rate the game\nwait 0.5");
		Assert.Contains("Thank you for rating!", game.Screen);
		game.Do("click OK\nwait 0.5\nclick rate the game\nwait 0.5\nclick OK\nwait 0.5");
		Assert.Equal(150, StoreInventory.GetItemBalance("hexatized_currency"));

		// Exit, from the main menu, asks the engine to quit.
		game.Do("click back\nclick exit");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void TheTestHarnessRunsItsThreeTestsAndLogsTheResults()
	{
		// With withTests set, the launch also starts the game's own test harness.
		Game game = new Game(true);
		// The harness plays a round: a new player's first danger opens the item tutorial, which
		// pauses play, the tests included, until it is answered.
		Assert.True(game.Until(() => TutorialHandler.Instance.isOpen, 45));
		Assert.Equal(0f, Time.timeScale);
		game.Do("click ok\nwait 45");
		// One result line, OK or "Failed: ", is printed for each of the three harness tests, and
		// at the end every remaining bubble has docked.
		Assert.Equal(3, game.Output.Split('\n').Count(l => l == "OK" || l.StartsWith("Failed: ")));
		Assert.DoesNotContain("Exception", game.Output);
		Assert.DoesNotContain("Error", game.Output);
		Assert.All(BubblesHandler.Instance.bubbles.Where(b => b != null), b => Assert.True(b.hasCollided));
	}
}
