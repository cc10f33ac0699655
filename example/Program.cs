using System;
using UnityEngine;

/// <summary>
/// The start: builds the game scene as the engine would load it, then runs frames driven by
/// commands read from standard input, one a line (see README). Arguments: "tests" adds the in-game
/// test harness; "--prefs FILE" names the saved preferences (default prefs.txt in the working
/// folder); "--seed N" fixes the random numbers.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		string prefs = "prefs.txt";
		bool withTests = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "tests")
				withTests = true;
			else if (args[i] == "--prefs" && i + 1 < args.Length)
				prefs = args[++i];
			else if (args[i] == "--seed" && i + 1 < args.Length)
				UnityEngine.Random.InitState(int.Parse(args[++i]));
		}

		GameScene.Launch(prefs, withTests);
		Commands commands = new Commands(Console.Out);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			commands.Run(line);
		PlayerPrefs.Save();
	}
}
