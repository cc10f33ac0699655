using System;
using System.Collections.Generic;
using GooglePlayGames;
using Soomla.Store;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the game's scene as the engine would load it (one object per handler and
/// menu, every serialised field the code reads, blank placeholder art, the prefabs under an
/// inactive holder) and hands it to the engine stand-in, which runs the Awakes and then the frames.
/// </summary>
public static class GameScene
{
	/// <summary>
	/// Radius of every bubble and core collider. Bubble, core and logo sprites are made twice this
	/// size, 0.4 units wide.
	/// </summary>
	public const float BubbleRadius = 0.2f;
	/// <summary>
	/// The cluster's maxRadius. The rim sprites are built 2 × 2.2 = 4.4 units wide to match it.
	/// </summary>
	public const float MaxRadius = 2.2f;

	/// <summary>
	/// Sprite cache keyed by name. Launch clears it, so a relaunch builds fresh sprites.
	/// </summary>
	static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
	/// <summary>
	/// Set by buildTestHarness and switched on by startTestRound, so a build with tests must run
	/// before that call.
	/// </summary>
	static GameObject testHarness;

	/// <summary>A fresh launch: the stand-ins start clean, the prefs come from the file (none: in memory), then the first frame.</summary>
	public static void Launch(string prefsFile, bool withTests = false)
	{
		Engine.Reset();
		SoomlaStore.ResetStandIn();
		PlayGamesPlatform.ResetStandIn();
		sprites.Clear();
		if (prefsFile != null)
			PlayerPrefs.UseFile(prefsFile);
		Engine.LoadScene(() => build(withTests));
		// The first frame runs every Start and is on screen before any input.
		Engine.Frame();
		// startTestRound reads GameManager.Instance, UIHandler.Instance and the testHarness field,
		// so it must follow both LoadScene and the first frame.
		if (withTests)
			startTestRound();
	}

	// ---- building blocks

	static Sprite blank(string name, float size = 1f)
	{
		// A name already in the cache returns the first sprite made for it, whatever size is asked
		// for now, so a name keeps the size it was first made with.
		if (!sprites.TryGetValue(name, out Sprite sprite))
			sprites[name] = sprite = new Sprite(name, size, size);
		return sprite;
	}

	static GameObject world(string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		// With worldPositionStays false, the local position and scale are kept as set, relative to
		// the new parent.
		go.transform.SetParent(parent, false);
		// Passing active false leaves the object inactive, as for the Prefabs holder and the item
		// countdowns.
		go.SetActive(active);
		return go;
	}

	static GameObject ui(string name, Transform parent, bool active = true)
	{
		// Works like world, except the object is created with a RectTransform so it can sit in the
		// UI and be cast to RectTransform.
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	static SpriteRenderer sprite(string name, Transform parent, Sprite image, float scale = 1f)
	{
		SpriteRenderer renderer = world(name, parent).AddComponent<SpriteRenderer>();
		renderer.sprite = image;
		// Scale is uniform on x and y. A scale of 0, as used for a bubble's destruction sprite,
		// keeps the sprite out of Commands.show.
		renderer.transform.localScale = new Vector3(scale, scale, 1);
		return renderer;
	}

	static Text text(string name, Transform parent, string value = "")
	{
		Text label = ui(name, parent).AddComponent<Text>();
		label.text = value;
		return label;
	}

	/// <summary>What a button's persistent call does: a message to a handler's object.</summary>
	static UnityAction send(string target, string method, object argument = null)
	{
		// The target is looked up by name on each click, not when the button is built. It must
		// name an object present at that moment; if Find returns null, the click throws.
		return () => GameObject.Find(target).SendMessage(method, argument);
	}

	static Button button(string name, Transform parent, string label, UnityAction onClick = null)
	{
		Button b = ui(name, parent).AddComponent<Button>();
		// The label is created first, so it is child 0 of the button; hexPanel and itemPanel rely
		// on this in GetChild(0).
		text(name + " label", b.transform, label);
		if (onClick != null)
			b.onClick.AddListener(onClick);
		return b;
	}

	static Toggle toggle(string name, Transform parent, string label, ToggleGroup group, bool on)
	{
		Toggle t = ui(name, parent).AddComponent<Toggle>();
		text(name + " label", t.transform, label);
		t.group = group;
		// Sets the starting state without firing onValueChanged; the listeners are added only
		// after this.
		t.SetIsOnWithoutNotify(on);
		return t;
	}

	static CircleCollider2D circle(GameObject go, bool trigger)
	{
		// Every circle gets BubbleRadius. Trigger is true for bubbles and false for the cluster
		// core.
		CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
		collider.radius = BubbleRadius;
		collider.isTrigger = trigger;
		return collider;
	}

	// ---- the scene

	static void build(bool withTests)
	{
		// The camera sits back at z −10 from the sprites, which are built at z 0.
		world("Main Camera", null).AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);

		// Everything built under this inactive holder is inactive in the hierarchy: the bubble,
		// block, panel and pop-up button objects handed to the handlers' dummy fields, and the
		// cluster that buildTestHarness instantiates.
		Transform prefabs = world("Prefabs", null, false).transform;
		Transform canvas = ui("Canvas", null).transform;

		// GameManager and MixedMode share one object, and the cluster and block objects from
		// Prefabs are hung on their fields.
		GameObject gameManagerObject = world("GameManager", null);
		GameManager gameManager = gameManagerObject.AddComponent<GameManager>();
		MixedMode mixedMode = gameManagerObject.AddComponent<MixedMode>();
		gameManager.mixedMode = mixedMode;
		BubblesHandler cluster = buildCluster(prefabs);
		gameManager.BubblesHandlerDummy = cluster.gameObject;
		mixedMode.blockDummy = buildBubble<Block>("BlockDummy", prefabs, BubbleColor.block).gameObject;
		mixedMode.colorSwitchingBlockDummy = buildBubble<ColorSwitchingBlock>("ColorSwitchingBlock", prefabs, BubbleColor.block).gameObject;
		mixedMode.destroyableBlockDummy = buildBubble<Block>("DestroyableBlock", prefabs, BubbleColor.block).gameObject;
		// BlockDummy and DestroyableBlock are both plain Block objects. Only this flag sets them
		// apart: BlockDummy is not destroyable, and DestroyableBlock keeps the default.
		mixedMode.blockDummy.GetComponent<Block>().destroyAble = false;

		UIHandler uiHandler = world("UIHandler", null).AddComponent<UIHandler>();
		Shop shop = world("Shop", null).AddComponent<Shop>();
		// The score handler sits on the HUD: hidden and shown again, its text jumps to the real total.
		GameObject inGameUI = uiHandler.inGameUI = ui("InGameUI", canvas);
		uiHandler.HUD = ui("HUD", inGameUI.transform);
		ScoreHandler score = uiHandler.HUD.AddComponent<ScoreHandler>();
		// buildProgressBar makes its object at the scene root, not under the HUD.
		score.destructionCircleProgressBar = buildProgressBar();
		ItemsHandler items = world("ItemsHandler", null).AddComponent<ItemsHandler>();
		AudioHandler audio = world("AudioHandler", null).AddComponent<AudioHandler>();
		PopUpHandler popUps = world("PopUpHandler", null).AddComponent<PopUpHandler>();
		NotificationPopUp toast = world("NotificationPopUp", null).AddComponent<NotificationPopUp>();
		world("NotificationHandler", null).AddComponent<NotificationHandler>();
		world("ADHandler", null).AddComponent<ADHandler>();
		GameObject analytics = world("AnalyticsHandler", null);
		// The analytics component is added to the same object and assigned in one expression; the
		// next line reads it back to set its bundle version.
		analytics.AddComponent<AnalyticsHandler>().ga = analytics.AddComponent<GoogleAnalyticsV3>();
		analytics.GetComponent<GoogleAnalyticsV3>().bundleVersion = "1.0";
		// AchievementHandler is internal to the game's assembly.
		world("AchievementHandler", null).AddComponent(typeof(GameManager).Assembly.GetType("AchievementHandler"));
		world("LeaderBoardHandler", null).AddComponent<LeaderBoardHandler>();
		world("SocialPlatformHandler", null).AddComponent<SocialPlatformHandler>();
		world("FacebookHandler", null).AddComponent<FacebookHandler>();
		world("QuestsHandler", null).AddComponent<QuestsHandler>();
		OptionsMenu options = world("OptionsMenu", null).AddComponent<OptionsMenu>();
		StatisticsMenu stats = world("StatisticsMenu", null).AddComponent<StatisticsMenu>();
		InGameMenu inGameMenu = world("InGameMenu", null).AddComponent<InGameMenu>();
		GameOverMenu gameOver = world("GameOverMenu", null).AddComponent<GameOverMenu>();
		SecondChanceMenu secondChance = world("SecondChanceMenu", null).AddComponent<SecondChanceMenu>();
		TutorialHandler tutorial = world("TutorialHandler", null).AddComponent<TutorialHandler>();
		sprite("SpecialModeAnimator", null, blank("special mode overlay", 2f)).gameObject.AddComponent<SpecialModeAnimator>();
		buildLogo(uiHandler);

		uiHandler.gameOverMenu = gameOver;
		uiHandler.inGameMenu = inGameMenu;

		// Main menu
		uiHandler.mainMenu = ui("MainMenu", canvas);
		// Each main-menu button sends a message by object name: Play goes to GameManager.runGame
		// and the others go to UIHandler.
		button("Play", uiHandler.mainMenu.transform, "play", send("GameManager", "runGame"));
		button("Store", uiHandler.mainMenu.transform, "store", send("UIHandler", "openStore"));
		button("Trophies", uiHandler.mainMenu.transform, "trophies", send("UIHandler", "openPokal"));
		button("Options", uiHandler.mainMenu.transform, "options", send("UIHandler", "openOptions"));
		button("Exit", uiHandler.mainMenu.transform, "exit", send("UIHandler", "quit"));

		// In-game UI: the HUD with the score and the item buttons, the pause button and the in-game menus
		score.scoreText = text("Score", uiHandler.HUD.transform);
		score.addToScoreText = text("AddToScore", uiHandler.HUD.transform);
		score.hexatizedText = text("Hexatized", uiHandler.HUD.transform);
		score.commentsText = text("Comments", uiHandler.HUD.transform);
		buildItemButtons(items, uiHandler.HUD.transform);
		uiHandler.pauseButton = button("Pause", uiHandler.HUD.transform, "pause", send("UIHandler", "openInGameMenu")).gameObject;

		inGameMenu.inGameMenuPanel = ui("InGameMenuPanel", inGameUI.transform);
		// Each in-game panel gets a CanvasGroup. Commands.show multiplies that alpha into every
		// text below it, so a faded panel drops out of the printout.
		inGameMenu.inGameMenuGroup = inGameMenu.inGameMenuPanel.AddComponent<CanvasGroup>();
		button("Resume", inGameMenu.inGameMenuPanel.transform, "resume", send("InGameMenu", "close"));
		button("Restart", inGameMenu.inGameMenuPanel.transform, "restart", send("UIHandler", "restart"));
		button("InGameStore", inGameMenu.inGameMenuPanel.transform, "store", send("UIHandler", "openStore"));
		button("Menu", inGameMenu.inGameMenuPanel.transform, "menu", send("UIHandler", "openMainMenu"));

		gameOver.gameOverMenuPanel = ui("GameOverPanel", inGameUI.transform);
		Transform gameOverPanel = gameOver.gameOverMenuPanel.transform;
		gameOver.gameOverGroup = gameOver.gameOverMenuPanel.AddComponent<CanvasGroup>();
		gameOver.currentScore = text("GameOverScore", gameOverPanel);
		gameOver.highScore = text("GameOverBestScore", gameOverPanel);
		gameOver.newHighScore = text("NewBestScore", gameOverPanel);
		gameOver.shareScoreButton = button("Share", gameOverPanel, "share", send("FacebookHandler", "shareHighscore")).gameObject;
		gameOver.leaderboardButton = button("Leaderboard", gameOverPanel, "leaderboard", send("UIHandler", "openLeaderboard")).transform;
		button("PlayAgain", gameOverPanel, "play again", send("UIHandler", "restart"));
		button("GameOverStore", gameOverPanel, "store", send("UIHandler", "openStore"));
		button("GameOverMenu", gameOverPanel, "menu", send("UIHandler", "openMainMenu"));

		secondChance.panel = ui("SecondChancePanel", inGameUI.transform);
		Transform secondChancePanel = secondChance.panel.transform;
		secondChance.canvasGroup = secondChance.panel.AddComponent<CanvasGroup>();
		secondChance.description = text("SecondChanceQuestion", secondChancePanel);
		secondChance.score = text("SecondChanceScore", secondChancePanel);
		secondChance.highscore = text("SecondChanceBestScore", secondChancePanel);
		secondChance.countDown = text("Countdown", secondChancePanel);
		// The coin amount in this label is text only; what happens on a purchase is decided by
		// SecondChanceMenu.purchase.
		secondChance.purchaseButton = button("ContinueForCoins", secondChancePanel, "continue for 20 coins", send("SecondChanceMenu", "purchase"));
		secondChance.videoButton = button("ContinueWithVideo", secondChancePanel, "watch a video", send("SecondChanceMenu", "watchVideo"));
		secondChance.skipButton = button("Skip", secondChancePanel, "skip", send("SecondChanceMenu", "endGame"));

		tutorial.beginnerTutorialPanel = ui("BeginnerTutorial", inGameUI.transform);
		tutorial.beginnersTutorialLabel = text("TutorialText", tutorial.beginnerTutorialPanel.transform);
		tutorial.itemTutorialPanel = ui("ItemTutorial", inGameUI.transform);
		text("ItemTutorialText", tutorial.itemTutorialPanel.transform, "items");
		button("ItemTutorialOk", tutorial.itemTutorialPanel.transform, "ok", send("TutorialHandler", "onClick"));

		buildStore(uiHandler, shop, canvas, prefabs);

		// Statistics, trophies and options
		uiHandler.stats = ui("Stats", canvas);
		stats.highScore = text("BestScore", uiHandler.stats.transform);
		stats.bubblesPopped = text("BubblesPopped", uiHandler.stats.transform);
		stats.gamesPlayed = text("GamesPlayed", uiHandler.stats.transform);
		stats.timePlayed = text("TimePlayed", uiHandler.stats.transform);
		// Back from statistics returns to the trophies screen, not to the main menu.
		button("StatsBack", uiHandler.stats.transform, "back", send("UIHandler", "openPokal"));

		uiHandler.pokal = ui("Pokal", canvas);
		button("Achievements", uiHandler.pokal.transform, "achievements", send("UIHandler", "openAchievements"));
		button("PokalLeaderboard", uiHandler.pokal.transform, "leaderboard", send("UIHandler", "openLeaderboard"));
		button("Quests", uiHandler.pokal.transform, "quests", send("UIHandler", "openQuests"));
		button("Statistics", uiHandler.pokal.transform, "statistics", send("UIHandler", "openStats"));
		button("PokalBack", uiHandler.pokal.transform, "back", send("UIHandler", "openMainMenu"));

		uiHandler.options = ui("Options", canvas);
		Transform optionsPanel = uiHandler.options.transform;
		// The sound pair's group sits on the options panel itself and the vibration pair's group
		// on a child object, so each pair switches off only its own partner.
		ToggleGroup sound = optionsPanel.gameObject.AddComponent<ToggleGroup>();
		ToggleGroup vibration = ui("Vibration", optionsPanel).AddComponent<ToggleGroup>();
		options.soundOn = toggle("SoundOn", optionsPanel, "sound on", sound, true);
		options.soundOff = toggle("SoundOff", optionsPanel, "sound off", sound, false);
		options.vibrationOn = toggle("VibrationOn", optionsPanel, "vibration on", vibration, true);
		options.vibrationOff = toggle("VibrationOff", optionsPanel, "vibration off", vibration, false);
		// Only the On toggles have listeners, and their new value is the setting. Choosing Off
		// reaches OptionsMenu as false when the group turns On off.
		options.soundOn.onValueChanged.AddListener(on => GameObject.Find("OptionsMenu").SendMessage("onSoundStateChanged", on));
		options.vibrationOn.onValueChanged.AddListener(on => GameObject.Find("OptionsMenu").SendMessage("onVibrationStateChanged", on));
		options.facebook = button("FacebookLogin", optionsPanel, "facebook", send("FacebookHandler", "logIn")).gameObject;
		options.playGames = button("PlayGamesLogin", optionsPanel, "play games", send("SocialPlatformHandler", "login")).gameObject;
		button("Rate", optionsPanel, "rate the game", send("NotificationHandler", "onWantingToRate"));
		button("OptionsBack", optionsPanel, "back", send("UIHandler", "openMainMenu"));

		uiHandler.loadingScreen = ui("LoadingScreen", canvas);
		text("LoadingText", uiHandler.loadingScreen.transform, "loading");
		// Shop and UIHandler share one loading screen object.
		shop.loadingScreen = uiHandler.loadingScreen;
		uiHandler.debugText = text("DebugText", canvas);

		// Pop-ups and the toast
		popUps.panel = ui("PopUpPanel", canvas);
		popUps.canvasGroup = popUps.panel.AddComponent<CanvasGroup>();
		popUps.contentPanel = (RectTransform)ui("PopUpContent", popUps.panel.transform).transform;
		// These offsets make the content box 300 by 120 units, running from (−150, −60) to (150,
		// 60) around its anchors.
		popUps.contentPanel.offsetMin = new Vector2(-150, -60);
		popUps.contentPanel.offsetMax = new Vector2(150, 60);
		popUps.descriptionLabel = text("PopUpText", popUps.contentPanel);
		popUps.buttonPanel = ui("PopUpButtons", popUps.contentPanel);
		// The pop-up button under Prefabs has an empty label and no listener.
		popUps.dummyButton = button("PopUpButton", prefabs, "");
		// The toast's panel field holds the CanvasGroup itself, and the toast text is built on
		// that group's object.
		toast.panel = ui("Toast", canvas).AddComponent<CanvasGroup>();
		toast.text = text("ToastText", toast.panel.transform);

		buildAudio(audio);

		// ArrowDummy is registered with Resources under Prefabs. The Arrow sprite is then added
		// under whatever object Resources.Load returns for that name.
		Resources.Register("ArrowDummy", world("ArrowDummy", prefabs));
		sprite("Arrow", ((GameObject)Resources.Load("ArrowDummy")).transform, blank("arrow"));

		// The harness is built last, once GameManager and MixedMode are wired.
		if (withTests)
			buildTestHarness(gameManager, mixedMode, cluster);
	}

	/// <summary>The turning cluster: its core collider, the rim that blinks in danger, and the bubble prefabs.</summary>
	static BubblesHandler buildCluster(Transform parent)
	{
		GameObject go = world("BubblesHandler", parent);
		// The cluster object uses the Collector layer and a non-trigger collider, while each
		// bubble's collider is a trigger.
		go.layer = LayerMask.NameToLayer("Collector");
		circle(go, false);
		sprite("Core", go.transform, blank("core", 2 * BubbleRadius));
		BubblesHandler cluster = go.AddComponent<BubblesHandler>();
		cluster.maxRadius = MaxRadius;
		// automaticSpawn is off on this object and therefore on the copy that buildTestHarness
		// makes from it.
		cluster.automaticSpawn = false;
		cluster.bubbleDummy = buildBubble<Bubble>("Bubble", parent, BubbleColor.blue).gameObject;
		cluster.jokerDummy = buildBubble<Joker>("Joker", parent, BubbleColor.joker).gameObject;
		cluster.blockDummy = buildBubble<Block>("Block", parent, BubbleColor.block).gameObject;
		cluster.bombDummy = buildBubble<Bomb>("Bomb", parent, BubbleColor.bomb).gameObject;
		// One sprite per colour, indexed by enum value. The array length is (int)BubbleColor.auto,
		// so the loop fills every slot below auto. The names match buildBubble's, so the cache
		// gives both the same Sprite objects.
		cluster.bubbleSprites = new Sprite[(int)BubbleColor.auto];
		for (BubbleColor c = BubbleColor.blue; c < BubbleColor.auto; c++)
			cluster.bubbleSprites[(int)c] = blank("bubble " + c, 2 * BubbleRadius);

		OutterCircleAnimator rim = world("OutterCircle", go.transform).AddComponent<OutterCircleAnimator>();
		rim.outterCircleRenderer = sprite("Rim", rim.transform, blank("rim", 2 * MaxRadius));
		rim.circleBackgroundRenderer = sprite("RimBackground", rim.transform, blank("rim background", 2 * MaxRadius));
		return cluster;
	}

	static T buildBubble<T>(string name, Transform parent, BubbleColor color) where T : AbstractBubble
	{
		GameObject go = world(name, parent);
		circle(go, true);
		T bubble = go.AddComponent<T>();
		bubble.color = color;
		// Block, bomb and joker objects also get the cached sprite for their own colour's name.
		Sprite image = blank("bubble " + color, 2 * BubbleRadius);
		bubble.spriteTransform = sprite("Sprite", go.transform, image).transform;
		bubble.pointsMesh = world("Points", go.transform).AddComponent<TextMesh>();
		bubble.destructionSpriteTransform = sprite("Destruction", go.transform, blank("pop", 2 * BubbleRadius), 0f).transform;
		bubble.flyParticles = world("FlyParticles", go.transform).AddComponent<ParticleSystem>();
		bubble.destructionParticles = world("DestructionParticles", go.transform).AddComponent<ParticleSystem>();
		// Only Bomb objects get the overlay and explosion renderers.
		if (bubble is Bomb bomb)
		{
			bomb.overlayRenderer = sprite("Overlay", go.transform, blank("bomb overlay", 2 * BubbleRadius));
			bomb.explosionRenderer = sprite("Explosion", go.transform, blank("explosion", 2 * BubbleRadius));
		}
		return bubble;
	}

	static ProgressBar buildProgressBar()
	{
		ProgressBar bar = world("ProgressBar", null).AddComponent<ProgressBar>();
		bar.container = world("ProgressBarContainer", bar.transform);
		// The bar and its background are both children of the container object, not of the bar
		// object.
		bar.bar = sprite("Bar", bar.container.transform, blank("progress bar")).transform;
		bar.background = sprite("BarBackground", bar.container.transform, blank("progress bar background")).transform;
		return bar;
	}

	static void buildLogo(UIHandler uiHandler)
	{
		uiHandler.mainMenuLogo = world("MainMenuLogo", null);
		LogoAnimator logo = uiHandler.mainMenuLogo.AddComponent<LogoAnimator>();
		logo.positionVariation = new Vector2(0.05f, 0.05f);
		logo.speed = 0.05f;
		// Five bubbles cycle through colours (BubbleColor)0 to 3 and back to 0. Their y offsets
		// alternate between +0.1 and −0.1, starting at +0.1.
		for (int i = 0; i < 5; i++)
		{
			logo.bubbles.Add(sprite("LogoBubble" + i, logo.transform, blank("bubble " + (BubbleColor)(i % 4), 2 * BubbleRadius)).transform);
			logo.offsetPosition.Add(new Vector2(0, i % 2 == 0 ? 0.1f : -0.1f));
		}
	}

	static void buildItemButtons(ItemsHandler items, Transform hud)
	{
		GameObject panel = ui("Items", hud);
		items.itemsPanel = (RectTransform)panel.transform;
		items.itemsGroup = panel.AddComponent<CanvasGroup>();

		// Each item has the same shape: a holder, a button whose children are the label, a count
		// and a +, and a countdown object built inactive beside the button.
		items.clearAllTransform = (RectTransform)ui("ClearAll", panel.transform).transform;
		items.clearAllButton = button("ClearAllButton", items.clearAllTransform, "clear all", send("ItemsHandler", "clearAllBalls")).gameObject;
		items.clearAllBallsText = text("ClearAllCount", items.clearAllButton.transform);
		items.clearAllBallsPlusText = text("ClearAllPlus", items.clearAllButton.transform, "+");
		items.clearAllCountdown = ui("ClearAllCountdown", items.clearAllTransform, false);
		items.clearAllCountdownText = text("ClearAllCountdownText", items.clearAllCountdown.transform);

		items.jokerBurstTransform = (RectTransform)ui("JokerBurst", panel.transform).transform;
		items.jokerBurstButton = button("JokerBurstButton", items.jokerBurstTransform, "joker burst", send("ItemsHandler", "startJokerBurst")).gameObject;
		items.jokerBurstText = text("JokerBurstCount", items.jokerBurstButton.transform);
		items.jokerBurstPlusText = text("JokerBurstPlus", items.jokerBurstButton.transform, "+");
		items.jokerBurstCountdown = ui("JokerBurstCountdown", items.jokerBurstTransform, false);
		items.jokerBurstCountdownText = text("JokerBurstCountdownText", items.jokerBurstCountdown.transform);
	}

	static void buildStore(UIHandler uiHandler, Shop shop, Transform canvas, Transform prefabs)
	{
		uiHandler.store = ui("Store", canvas);
		Transform store = uiHandler.store.transform;
		shop.currentBalance = text("Balance", store);
		ToggleGroup tabs = store.gameObject.AddComponent<ToggleGroup>();
		shop.hexToggle = toggle("CoinsTab", store, "coins", tabs, true);
		shop.pointsToggle = toggle("BoostsTab", store, "boosts", tabs, false);
		shop.itemsToggle = toggle("ItemsTab", store, "items", tabs, false);
		// The listeners ignore the new value, so any change to a tab, on or off, sends that tab's
		// name to Shop.onTabChanged; a single switch of tabs can therefore send two names.
		shop.hexToggle.onValueChanged.AddListener(on => GameObject.Find("Shop").SendMessage("onTabChanged", "Hex"));
		shop.pointsToggle.onValueChanged.AddListener(on => GameObject.Find("Shop").SendMessage("onTabChanged", "Points"));
		shop.itemsToggle.onValueChanged.AddListener(on => GameObject.Find("Shop").SendMessage("onTabChanged", "Items"));
		// Only the coins view starts active, matching the coins tab that starts on.
		shop.hexContentPanel = content("Coins", store, true);
		shop.pointsContentPanel = content("Boosts", store, false);
		shop.itemsContentPanel = content("StoreItems", store, false);
		button("StoreBack", store, "back", send("Shop", "close"));

		shop.dummyIAPHex = hexPanel("CoinPackPanel", prefabs);
		shop.dummyFreeHex = hexPanel("FreeCoinsPanel", prefabs);
		shop.dummyIAPItem = itemPanel("ItemPanel", prefabs);
		shop.dummyIAPPoints = itemPanel("BoostPanel", prefabs);

		// packs, coins and packSprites line up by index: pack 0 is 80 coins and pack 4 is 10000.
		// The named sprite fields below use the same indexes.
		string[] packs = { HexatizedStoreAssets.HUND_HEX_PACK_PRODUCT_ID, HexatizedStoreAssets.SIX_HUND_HEX_PACK_PRODUCT_ID,
			HexatizedStoreAssets.TSD_FOUR_HUND_HEX_PACK_PRODUCT_ID, HexatizedStoreAssets.THREE_TSD_HEX_PACK_PRODUCT_ID,
			HexatizedStoreAssets.TEN_TSD_HEX_PACK_PRODUCT_ID };
		int[] coins = { 80, 600, 1400, 3000, 10000 };
		Sprite[] packSprites = new Sprite[5];
		for (int i = 0; i < packs.Length; i++)
		{
			packSprites[i] = blank("coins " + coins[i]);
			IAPItem pack = new IAPItem { type = IAPItem.IAPItemType.Hex, amount = coins[i], icon = packSprites[i], isPurchasedWithRealMoney = true };
			pack.setID(packs[i]);
			shop.iAPItems.Add(pack);
		}
		shop.hundredHexSprite = packSprites[0];
		shop.sixHundredHexSprite = packSprites[1];
		shop.thousandHexSprite = packSprites[2];
		shop.threeThousandHexSprite = packSprites[3];
		shop.tenThousandHexSprite = packSprites[4];
		shop.freeHexSprite = blank("free coins");
		shop.hexCoinButtonSprite = blank("coin button");
		shop.popularButtonSprite = blank("popular button");
		shop.hotDealButtonSprite = blank("hot deal button");
		shop.rateButtonSprite = blank("rate button");
		shop.facebookButtonSprite = blank("facebook button");
		shop.videoButtonSprite = blank("video button");
		shop.itemButtonSprite = blank("item button");

		// Items at the catalogue's unit prices: a joker burst 8 coins, a clear item 14.
		shop.iAPItems.Add(new IAPItem { type = IAPItem.IAPItemType.Item, itemType = IAPItem.ItemType.JokerBurst, amount = 5, prize = 40,
			description = "5 joker bursts", icon = blank("joker burst") });
		shop.iAPItems.Add(new IAPItem { type = IAPItem.IAPItemType.Item, itemType = IAPItem.ItemType.ClearAll, amount = 3, prize = 42,
			description = "3 clear items", icon = blank("clear all") });

		// Score boosts. ClearBase is left out: its stored value (3000) is above the cap of 100 that
		// validateCurrentCount would clamp it to.
		foreach (IAPItem.PointsType points in Enum.GetValues(typeof(IAPItem.PointsType)))
			if (points != IAPItem.PointsType.ClearBase)
				shop.iAPItems.Add(new IAPItem { type = IAPItem.IAPItemType.Points, pointsType = points,
					amount = points == IAPItem.PointsType.ClearAdditionStep ? 250 : 5,
					description = points + " bonus", icon = blank("boost " + points) });
	}

	static Transform content(string name, Transform store, bool active)
	{
		// Each store tab is a view holding a ScrollRect. The inner content object inside it is
		// what the shop's content fields receive.
		GameObject view = ui(name + "View", store, active);
		view.AddComponent<ScrollRect>();
		return ui(name, view.transform).transform;
	}

	static GameObject hexPanel(string name, Transform prefabs)
	{
		GameObject go = ui(name, prefabs);
		IAPHexPanel panel = go.AddComponent<IAPHexPanel>();
		panel.backgroundImage = go.AddComponent<Image>();
		// The buy button is built with a null label. Its label Text is child 0, and it is taken
		// and renamed here as the coins label.
		panel.buyButton = button("Buy", go.transform, null);
		panel.addValueLabel = panel.buyButton.transform.GetChild(0).GetComponent<Text>();
		panel.addValueLabel.name = "Coins";
		panel.priceLabel = text("Price", panel.buyButton.transform);
		panel.icon = ui("Icon", panel.buyButton.transform).AddComponent<Image>();
		panel.buyButtonImage = ui("ButtonImage", panel.buyButton.transform).AddComponent<Image>();
		return go;
	}

	static GameObject itemPanel(string name, Transform prefabs)
	{
		GameObject go = ui(name, prefabs);
		IAPItemPanel panel = go.AddComponent<IAPItemPanel>();
		// As in hexPanel, the buy button's child 0 label is reused, this time as the description
		// label.
		panel.buyButton = button("Buy", go.transform, null);
		panel.descriptionLabel = panel.buyButton.transform.GetChild(0).GetComponent<Text>();
		panel.descriptionLabel.name = "Description";
		panel.addValueLabel = text("Amount", panel.buyButton.transform);
		panel.currentCountLabel = text("Count", panel.buyButton.transform);
		panel.maxCountLabel = text("MaxCount", panel.buyButton.transform);
		panel.priceLabel = text("Price", panel.buyButton.transform);
		panel.freeLabel = text("Free", panel.buyButton.transform, "free");
		panel.icon = ui("Icon", panel.buyButton.transform).AddComponent<Image>();
		panel.hexCoinImage = ui("CoinIcon", panel.buyButton.transform).AddComponent<Image>();
		panel.buyButtonImage = ui("ButtonImage", panel.buyButton.transform).AddComponent<Image>();
		return go;
	}

	static void buildAudio(AudioHandler audio)
	{
		for (int i = 1; i <= 3; i++)
			audio.popSounds.Add(new AudioClip("pop " + i));
		audio.connectSounds.Add(new AudioClip("connect"));
		audio.spawnSounds.Add(new AudioClip("spawn"));
		audio.theme = new AudioClip("theme");
		audio.clearSound = new AudioClip("clear");
		audio.dangerSound = new AudioClip("danger");
		audio.bombSound = new AudioClip("bomb");
		audio.hexCoin = new AudioClip("coin");
		audio.specialmode = new AudioClip("special mode");
	}

	/// <summary>The in-game test harness: a live cluster and the mixed mode as the current mode.</summary>
	static void buildTestHarness(GameManager gameManager, MixedMode mixedMode, BubblesHandler prefab)
	{
		// The live cluster is a copy of the cluster under Prefabs. It is made at the root, so it
		// is active in the hierarchy while the original is not.
		BubblesHandler live = UnityEngine.Object.Instantiate(prefab);
		gameManager.currentMode = mixedMode;
		// The rim animator is taken from the live copy, not from the object under Prefabs.
		gameManager.outterCircleAnimator = live.GetComponentInChildren<OutterCircleAnimator>();
		// Switched on once a round is in play (startTestRound).
		testHarness = world("TestHandler", null, false);
		List<AbstractTest> tests = new List<AbstractTest> { testHarness.AddComponent<Test1>(), testHarness.AddComponent<Test2>(), testHarness.AddComponent<Test3>() };
		testHarness.AddComponent<TestHandler>().tests = tests;
	}

	/// <summary>
	/// After the menu's start, the harness scene gets a round in play as GameManager.runGame leaves
	/// it: the mode's round, the difficulty limits' start values and the in-game UI with the HUD.
	/// The mode's spawning routines are not started; the tests spawn their own bubbles.
	/// </summary>
	static void startTestRound()
	{
		// A fresh RoundStats is created and initialised first. Each difficulty value then starts
		// at its base: the spawn delay at spawnDelayMin, the speed at speedMax and the joker
		// chance at jokerPossibilityMin.
		GameManager gameManager = GameManager.Instance;
		gameManager.currentMode.round = new RoundStats();
		gameManager.currentMode.round.init();
		gameManager.currentSpawnDelayMin = gameManager.spawnDelayMin;
		gameManager.currentSpeedMax = gameManager.speedMax;
		gameManager.currentJokerPossibilityMin = gameManager.jokerPossibilityMin;
		UIHandler.Instance.open(UIHandler.UIPanel.InGameUI);
		UIHandler.Instance.setVisibleHUD(true);
		testHarness.SetActive(true);
	}
}
