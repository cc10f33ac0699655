// Engine stand-in (UnityEngine): the clock, the input device, the application, resources, logging
// and the saved preferences. The start sets the input and names the preferences file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		static double timeValue, unscaledTimeValue;
		static float scale = 1f;

		public static float time => (float)timeValue;
		public static float deltaTime { get; private set; }
		public static float unscaledTime => (float)unscaledTimeValue;
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get => scale;
			set => scale = Math.Max(0f, value);
		}

		internal static void advance()
		{
			frameCount++;
			unscaledDeltaTime = Engine.FrameTime;
			unscaledTimeValue += Engine.FrameTime;
			deltaTime = Engine.FrameTime * scale;
			timeValue += deltaTime;
		}

		internal static void reset()
		{
			timeValue = unscaledTimeValue = 0;
			deltaTime = unscaledDeltaTime = 0f;
			frameCount = 0;
			scale = 1f;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public struct Touch
	{
		public Vector2 position;
	}

	/// <summary>The device: the start presses, moves and releases the mouse and presses keys.</summary>
	public static class Input
	{
		static bool mouseHeld;
		static Vector3 mouse;
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		public static Vector3 mousePosition => mouse;
		public static int touchCount => 0;

		/// <summary>
		/// Any button other than 0 always reads as released here, while Unity also reports the
		/// right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");

		/// <summary>Mouse button 0 held or not, at a screen pixel (origin bottom left).</summary>
		public static void SetMouse(bool held, Vector3 screenPosition)
		{
			mouseHeld = held;
			mouse = screenPosition;
		}

		/// <summary>GetKeyDown sees the key during the next frame only.</summary>
		public static void PressKey(KeyCode key) => pressed.Add(key);

		internal static void beginFrame()
		{
			down = pressed;
			pressed = new HashSet<KeyCode>();
		}

		internal static void endFrame() => down.Clear();

		internal static void reset()
		{
			mouseHeld = false;
			mouse = Vector3.zero;
			pressed.Clear();
			down.Clear();
		}
	}

	public enum RuntimePlatform
	{
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// These are fixed values: the host always reports itself as a non-mobile Linux player,
		/// whatever machine runs it, while Unity reports the platform it is actually running on.
		/// </summary>
		public static bool isMobilePlatform => false;
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

		/// <summary>
		/// Nothing here closes the application; it logs and sets Engine.QuitRequested, while
		/// Unity's Quit shuts the player down.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.QuitRequested = true;
		}

		/// <summary>
		/// OpenURL and Vibrate below only write a log line, so no browser opens and nothing
		/// vibrates.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
	}

	public static class Handheld
	{
		public static void Vibrate() => Debug.Log("Handheld.Vibrate");
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path) => assets.TryGetValue(path, out Object asset) ? asset : null;

		/// <summary>The host's part: the assets the build ships under Resources/.</summary>
		public static void Register(string path, Object asset) => assets[path] = asset;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
	}

	/// <summary>Kept in memory; loaded from and saved to the file that the start names.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => values[key] = value;
		public static void SetFloat(string key, float value) => values[key] = value;
		public static void SetString(string key, string value) => values[key] = value;
		public static void DeleteAll() => values.Clear();

		internal static void reset()
		{
			values.Clear();
			file = null;
		}

		/// <summary>Names the prefs file and loads what a previous launch saved there.</summary>
		public static void UseFile(string path)
		{
			file = path;
			values.Clear();
			if (!File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string value = Uri.UnescapeDataString(parts[2]);
				values[Uri.UnescapeDataString(parts[1])] = parts[0] == "i" ? int.Parse(value, CultureInfo.InvariantCulture)
					: parts[0] == "f" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
			}
		}

		public static void Save()
		{
			// Until UseFile names a file, Save writes nothing and the values live only in memory,
			// while Unity always writes them to its own store.
			if (file == null)
				return;
			var lines = new List<string>();
			foreach (var pair in values)
			{
				string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				lines.Add(type + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(value));
			}
			File.WriteAllLines(file, lines);
		}
	}
}
