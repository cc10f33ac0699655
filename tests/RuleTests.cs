/*
 * Board-rule tests place bubbles directly and check how the board, score and screen respond, while
 * flow tests drive menus with scripted "click", "wait" and "show" commands and check prefs, store
 * balances, screen text and platform output. Each test builds its own Game, either from
 * Game.Veteran or from pref name/value pairs. Results are read through shared singletons such as
 * BubblesHandler.Instance, ScoreHandler.Instance and GameManager.Instance. Board tests call Quiet
 * before spawning anything.
 */
using System.Linq;
using GooglePlayGames;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on: groups, loose bubbles, jokers, bombs, prices, rounds.</summary>
public class RuleTests
{
	/// <summary>
	/// Counts bubbles resting on the board: null slots in the list are skipped, as are bubbles that
	/// have not collided yet or are already being destroyed.
	/// </summary>
	static int docked() => BubblesHandler.Instance.bubbles.Count(b => b != null && b.hasCollided && !b.inDestruction);

	[Fact]
	public void AGroupOfThreePopsAndABubbleHeldOnlyByItFalls()
	{
		Game game = new Game(Game.Veteran);
		game.Quiet();
		game.Spawn(BubbleColor.violet, 240);
		game.Spawn(BubbleColor.blue, 0);
		game.Spawn(BubbleColor.blue, 60);
		game.Spawn(BubbleColor.white, 0);
		// With only two blues touching, nothing pops: all four stay docked and the score is still
		// zero.
		Assert.Equal(4, docked());
		Assert.Equal(0, ScoreHandler.Instance.getScore());

		game.Spawn(BubbleColor.blue, 120);
		game.Do("wait 1");
		// Three blues at 25 points each, and the white that hung on them at 25.
		Assert.Equal(100, ScoreHandler.Instance.getScore());
		// Once the pops and the fall are done, the violet is the only collided bubble left.
		Assert.Equal(BubbleColor.violet, BubblesHandler.Instance.bubbles.Single(b => b != null && b.hasCollided).color);
	}

	[Fact]
	public void AGroupOfFiveLeavesABombThatExplodes()
	{
		Game game = new Game(Game.Veteran);
		game.Quiet();
		game.Spawn(BubbleColor.violet, 240);
		game.Spawn(BubbleColor.blue, 0);
		game.Spawn(BubbleColor.blue, 0);
		game.Spawn(BubbleColor.blue, 120);
		game.Spawn(BubbleColor.blue, 120);
		game.Spawn(BubbleColor.white, 180);
		game.Spawn(BubbleColor.blue, 60, 4);
		// Five blues at 25 points each make 125, and the bomb is on the board before any wait.
		Assert.Equal(125, ScoreHandler.Instance.getScore());
		Assert.Contains(BubblesHandler.Instance.bubbles, b => b is Bomb && b != null);

		game.Do("wait 4");
		// The bomb scores 100 and takes its neighbours with it, the white among them.
		Assert.DoesNotContain(BubblesHandler.Instance.bubbles, b => b is Bomb && b != null);
		// 125 for the group plus 100 for the bomb gives 225.
		Assert.Equal(225, ScoreHandler.Instance.getScore());
		Assert.Equal(1, docked());
	}

	[Fact]
	public void AJokerTakesTheColourOfTheBiggestNeighbouringGroup()
	{
		Game game = new Game(Game.Veteran);
		game.Quiet();
		game.Spawn(BubbleColor.blue, 0);
		game.Spawn(BubbleColor.blue, 60);
		game.Spawn(BubbleColor.white, 180);
		AbstractBubble joker = game.Spawn(BubbleColor.joker, 120, 5.5f);
		// Once the joker has turned blue, three blues pop for 3 × 25 = 75, and only the white
		// stays docked.
		Assert.Equal(BubbleColor.blue, joker.color);
		Assert.Equal(75, ScoreHandler.Instance.getScore());
		Assert.Equal(1, docked());
	}

	[Fact]
	public void ClearingTheBoardGivesTheBonusAndANewPattern()
	{
		Game game = new Game(Game.Veteran);
		game.Quiet();
		game.Spawn(BubbleColor.orange, 0);
		game.Spawn(BubbleColor.orange, 60);
		game.Spawn(BubbleColor.orange, 120);
		// Three oranges give 75 points, and the 3000 clearing bonus is added at once.
		Assert.Equal(75 + 3000, ScoreHandler.Instance.getScore());
		Assert.Contains("hexatized / <color=#FFBE3C>+ 3000 bonus</color>", game.Screen);
		// After the wait, a new pattern has docked on the board.
		game.Do("wait 10");
		Assert.True(docked() > 0);
	}

	[Fact]
	public void WithTooFewCoinsThePopUpLeadsToTheCoinPacks()
	{
		// Starts from a single pref pair instead of the Veteran profile.
		Game game = new Game(("StartCounter", 1));
		game.Do("click store\nclick items\nclick 5 joker bursts\nwait 0.5");
		Assert.Contains("PopUpText: 哎呀，好像你 / 不能买这个东西 / 去获取更多的金币.", game.Screen);
		// The failed purchase leaves the joker_spawn balance at zero.
		Assert.Equal(0, StoreInventory.GetItemBalance("joker_spawn"));
		// The pop-up's button opens the store with the coins tab toggled on.
		Assert.Contains("toggle coins [on]", game.Do("click 获取金币\nwait 0.5\nshow"));
	}

	[Fact]
	public void BoostsGetDearerAndStopAtTheirCap()
	{
		Game game = new Game(("StartCounter", 1), ("didGetFreeBoostAmount", 5), ("ColorScoreblue", 45), ("ColorScorewhite", 100));
		string store = game.Do("click store\nclick boosts\nshow");
		// Blue at 45 of 100 still has a next step, priced at 60.
		Assert.Contains("button Blue bonus | + 5 个 | 45 | /100 | 60", store);
		// White already at 100 of 100 shows the maximum label, and its button is disabled.
		Assert.Contains("button White bonus | maximum / boost | 100 | /100 (disabled)", store);
	}

	[Fact]
	public void ARoundCountsOnceAndASecondMissEndsItWithoutAnotherOffer()
	{
		Game game = new Game(Game.Veteran);
		game.Do("click play");
		Assert.True(game.Until(() => SecondChanceMenu.Instance.isOpen));
		// The single continue is used here, so the next miss goes straight to game over.
		game.Do("wait 3\nclick continue for 20 coins");
		Assert.True(game.Until(() => GameManager.Instance.gameOver, 300));
		Assert.False(SecondChanceMenu.Instance.isOpen);

		game.Do("wait 3\nclick play again\nwait 1");
		// Even with a continue inside it, the round raises RoundsPlayed only to 1.
		Assert.Equal(1, PlayerPrefs.GetInt("RoundsPlayed"));
	}

	[Fact]
	public void SignedInToPlayGamesARoundsProgressUnlocksAchievementsForCoins()
	{
		Game game = new Game(Game.Veteran);
		// Signs in before play starts, so the round's progress is reported to the platform.
		PlayGamesPlatform.Instance.SignInForTest();
		game.Do("click play");
		Assert.True(game.Until(() => SecondChanceMenu.Instance.isOpen));
		game.Do("click skip\nwait 3");
		Assert.Contains("achievements unlocked / <color=#FFBE3C>Reward:", game.Screen);
		// The balance must come to at least 100 + 2 × 20 = 140 coins.
		Assert.True(StoreInventory.GetItemBalance("hexatized_currency") >= 100 + 2 * 20);
		// The round's destroyed bubbles are counted once on the platform.
		Assert.Single(game.Output.Split('\n'), l => l.StartsWith("Events.IncrementEvent EVENT_DESTROYED_BUBBLES_ID "));
	}

	[Fact]
	public void Past10000PointsBlocksComeInAndDockAsCollectors()
	{
		Game game = new Game(Game.Veteran);
		game.Do("click play\nwait 10");
		// The CLEAR awards are added straight to the score instead of being earned on the board.
		for (int i = 0; i < 3; i++)
			ScoreHandler.Instance.addToScoreSingle(ScoreHandler.SCORETYPE.CLEAR, BubbleColor.auto);
		MixedMode mode = (MixedMode)GameManager.Instance.currentMode;
		// Waits up to 60 for a block that has stopped positioning and has collided.
		Assert.True(game.Until(() => mode.blocks.Any(b => b != null && !b.isPositioning && b.hasCollided), 60));
		Block block = mode.blocks.First(b => b != null);
		Assert.Equal(LayerMask.NameToLayer("Collector"), block.gameObject.layer);
		// A docked block sits on the Collector layer, and its collider is solid rather than a
		// trigger.
		Assert.False(block.GetComponent<CircleCollider2D>().isTrigger);
		Assert.Contains("sprite bubble block", game.Screen);
	}

	[Fact]
	public void BelowTheBestScoreTheGameOverOffersAFreeBooster()
	{
		Game game = new Game(Game.Veteran);
		// Sets a high score far above this round, so the game-over screen offers the free booster.
		PlayerPrefs.SetString("HighScore", "1000000");
		game.Do("click play");
		Assert.True(game.Until(() => SecondChanceMenu.Instance.isOpen));
		string screen = game.Do("click skip\nwait 4\nshow");
		Assert.Contains("GameOverBestScore: 最高分  1 000 000", screen);
		Assert.Contains("button get free booster", screen);
		// The booster button opens the store with the boosts tab toggled on.
		Assert.Contains("toggle boosts [on]", game.Do("click get free booster\nwait 0.5\nshow"));
	}
}
