using System;
using System.IO;
using System.Text;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A launch of the game as the start makes it (GameScene, Commands), with its prefs in a file of
/// its own and what it prints collected.
/// </summary>
public sealed class Game
{
	public readonly string PrefsFile = Path.GetTempFileName();
	/// <summary>The screen half a second after the first launch, before the sign-in pop-up is answered.</summary>
	public readonly string Opening;
	readonly StringWriter output = new StringWriter();
	readonly bool withTests;
	Commands commands;

	/// <summary>A returning player: the beginner and item tutorials were shown before.</summary>
	public static readonly (string, int)[] Veteran = { ("didShowBeginnersTut", 1), ("didShowItemTut", 1) };

	public Game(bool withTests = false, params (string key, int value)[] prefs)
	{
		this.withTests = withTests;
		PlayerPrefs.UseFile(PrefsFile);
		foreach (var (key, value) in prefs)
			PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
		Launch();
		// A signed-out player is asked to log in at the first launch, and taps login (refused).
		Opening = Do("wait 0.5\nshow");
		if (PopUpHandler.Instance.isPopUpOpened())
			Do("click login\nwait 0.5");
	}

	public Game(params (string key, int value)[] prefs) : this(false, prefs) { }

	/// <summary>A (new) launch from the prefs file, with fixed random numbers.</summary>
	public void Launch()
	{
		Console.SetOut(output);
		UnityEngine.Random.InitState(7);
		GameScene.Launch(PrefsFile, withTests);
		commands = new Commands(output);
	}

	/// <summary>Ends the app as the start does at the end of its input, and launches it again.</summary>
	public void Relaunch()
	{
		PlayerPrefs.Save();
		Launch();
	}

	/// <summary>Runs the commands, one a line, and answers what was printed meanwhile.</summary>
	public string Do(string script)
	{
		int start = output.GetStringBuilder().Length;
		foreach (string line in script.Split('\n'))
			commands.Run(line);
		return output.GetStringBuilder().ToString(start, output.GetStringBuilder().Length - start);
	}

	public string Screen => Do("show");

	/// <summary>All that was printed since the first launch.</summary>
	public string Output => output.ToString();

	/// <summary>Turns the cluster by dragging up or down on the right half of the screen.</summary>
	public void Turn(float degrees)
	{
		// On the right half a drag up turns anticlockwise, 50 degrees a world unit (plus a small
		// cubic term); a world unit is 128 pixels.
		int steps = (int)Math.Ceiling(Math.Abs(degrees) / 5f);
		float pixels = degrees / steps / 50f * 128f;
		float y = 640f - steps * pixels / 2f;
		var script = new StringBuilder(FormattableString.Invariant($"press 600 {y}\n"));
		for (int i = 1; i <= steps; i++)
			script.Append(FormattableString.Invariant($"move 600 {y + i * pixels}\n"));
		Do(script.Append("release").ToString());
	}

	/// <summary>
	/// A round in which nothing spawns on its own: the mode's routines stopped and the cluster
	/// emptied and still, as the game's own test harness does.
	/// </summary>
	public void Quiet()
	{
		Do("click play\nwait 1");
		GameManager.Instance.currentMode.StopAllCoroutines();
		BubblesHandler.Instance.reset(true);
		BubblesHandler.Instance.automaticSpawn = false;
		BubblesHandler.Instance.randomSpawnAngle = false;
		BubblesHandler.Instance.transform.eulerAngles = Vector3.zero;
	}

	/// <summary>Sends one bubble in from the rim at the angle and runs the seconds it takes to dock.</summary>
	public AbstractBubble Spawn(BubbleColor color, float degrees, float seconds = 5)
	{
		BubblesHandler.Instance.spawnColor = color;
		BubblesHandler.Instance.spawnAngle = degrees * Mathf.Deg2Rad;
		BubblesHandler.Instance.spawn();
		AbstractBubble bubble = BubblesHandler.Instance.bubbles[BubblesHandler.Instance.bubbles.Count - 1];
		Do(FormattableString.Invariant($"wait {seconds}"));
		return bubble;
	}

	/// <summary>Runs the game a second at a time until the condition holds, at most the given seconds.</summary>
	public bool Until(Func<bool> condition, int seconds = 150)
	{
		for (int i = 0; i < seconds && !condition(); i++)
			Do("wait 1");
		return condition();
	}
}
