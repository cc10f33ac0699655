/*
 * Turns text commands into simulated input and inspection of the running scene. Run splits each
 * line into words and dispatches on the first one. Pointer commands update the remembered mouse
 * state, hand it to Input and advance one frame. click finds a control by its name or label and
 * fires its click handler directly. show prints a text picture of what can be seen. The helpers
 * texts, visible and alpha decide which labels belong to a control and which of them count as
 * visible.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>The input commands of the start: the device, the app's state and a look at the screen.</summary>
public class Commands
{
	readonly TextWriter output;
	/// <summary>
	/// Stays true from a press until a release, so a later move still reports the button as down
	/// and works as a drag.
	/// </summary>
	bool mouseHeld;
	/// <summary>
	/// Last pointer position. release reuses it, so the button comes up where the pointer last was.
	/// </summary>
	Vector3 mouse;

	public Commands(TextWriter output)
	{
		this.output = output;
	}

	public void Run(string line)
	{
		// Empty entries are dropped, so runs of spaces count as one separator. Words beyond the
		// ones a command reads are ignored, and a missing word makes the indexing throw.
		string[] words = line.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
		// Blank lines, and lines whose first word starts with #, are skipped without any output.
		if (words.Length == 0 || words[0].StartsWith("#"))
			return;
		switch (words[0])
		{
			case "wait":
				Engine.RunSeconds(number(words[1]));
				break;
			case "press":
			case "move":
				mouse = new Vector3(number(words[1]), number(words[2]), 0);
				// press sets the held flag and move leaves it as it was: press 10 20 followed by
				// move 30 40 sends held at (30, 40).
				mouseHeld |= words[0] == "press";
				Input.SetMouse(mouseHeld, mouse);
				Engine.Frame();
				break;
			case "release":
				mouseHeld = false;
				Input.SetMouse(false, mouse);
				Engine.Frame();
				break;
			case "key":
				// The key pressed is always Escape; any words after key are not read.
				Input.PressKey(KeyCode.Escape);
				Engine.Frame();
				break;
			case "pause":
			case "resume":
				Engine.ApplicationPause(words[0] == "pause");
				break;
			case "send":
				// Every word after the method name is joined back with single spaces into one
				// string argument; with no such words the message gets null.
				GameObject target = GameObject.Find(words[1]);
				if (target == null)
					output.WriteLine("no object " + words[1]);
				else
					target.SendMessage(words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
				break;
			case "click":
				click(string.Join(" ", words.Skip(1)));
				break;
			case "show":
				show();
				break;
			default:
				output.WriteLine("unknown command: " + line);
				break;
		}
	}

	/// <summary>
	/// Parses with the invariant culture, so a decimal point works whatever the machine's locale;
	/// text that is not a number throws.
	/// </summary>
	static float number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

	static bool named(Component control, string name)
	{
		// A control matches on its own object name, or on the exact text of any active descendant
		// Text found through texts.
		return control.gameObject.name == name || texts(control.transform).Any(t => t.text == name);
	}

	void click(string name)
	{
		// Takes the first enabled Selectable that matches; when several match, the one picked
		// follows FindObjectsOfType's order.
		Selectable control = Object.FindObjectsOfType<Selectable>().FirstOrDefault(s => s.enabled && named(s, name));
		if (control == null)
		{
			output.WriteLine("nothing to click named " + name);
			return;
		}
		// A non-interactable control only gets a warning line; the click event is still sent to
		// it.
		if (!control.IsInteractable())
			output.WriteLine(name + " is not interactable");
		// The click handler is invoked on the control directly, with no pointer position or
		// raycast, and one frame then runs so its effects show.
		ExecuteEvents.Execute(control.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		Engine.Frame();
	}

	/// <summary>
	/// True when any ancestor has a Selectable. show leaves such texts out of its plain list
	/// because they already appear in that control's label.
	/// </summary>
	static bool insideControl(Transform t) => t.parent != null && (t.parent.GetComponent<Selectable>() != null || insideControl(t.parent));

	static IEnumerable<Text> texts(Transform t)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			// An inactive child is skipped together with its whole subtree, because the recursion
			// below is never reached for it.
			if (!child.gameObject.activeSelf)
				continue;
			if (child.GetComponent<Text>() != null)
				yield return child.GetComponent<Text>();
			foreach (Text text in texts(child))
				yield return text;
		}
	}

	/// <summary>
	/// A text counts as visible when it is enabled, not empty, and its colour alpha times the
	/// combined alpha reaches 0.05. For example, a colour alpha of 0.5 under a CanvasGroup of 0.08
	/// gives 0.04, so that text is hidden.
	/// </summary>
	static bool visible(Text text) => text.enabled && text.text.Length > 0 && text.color.a * alpha(text) >= 0.05f;

	static float alpha(Component c)
	{
		// Starts from the CanvasRenderer alpha, or 1 without one, then multiplies in every
		// CanvasGroup alpha from the component up to the root.
		float a = c.GetComponent<CanvasRenderer>()?.GetAlpha() ?? 1f;
		for (Transform t = c.transform; t != null; t = t.parent)
			a *= t.GetComponent<CanvasGroup>()?.alpha ?? 1f;
		return a;
	}

	/// <summary>Prints the screen as text: what is visible of the UI, the sprites and the looping sounds.</summary>
	void show()
	{
		output.WriteLine(string.Format(CultureInfo.InvariantCulture, "--- screen at {0:F2} s", Time.unscaledTime));
		foreach (Text text in Object.FindObjectsOfType<Text>())
			if (visible(text) && !insideControl(text.transform))
				output.WriteLine(text.gameObject.name + ": " + text.text.Replace("\n", " / "));
		foreach (Selectable control in Object.FindObjectsOfType<Selectable>())
		{
			// A control's label joins its visible descendant texts with |, and line breaks become
			// / so each entry stays on one output line.
			string label = string.Join(" | ", texts(control.transform).Where(visible).Select(t => t.text.Replace("\n", " / ")));
			// Toggles are always listed with their state; other controls appear only when they
			// have a visible label.
			if (control is Toggle toggle)
				output.WriteLine("toggle " + label + (toggle.isOn ? " [on]" : " [off]"));
			else if (label.Length > 0)
				output.WriteLine("button " + label + (control.IsInteractable() ? "" : " (disabled)"));
		}
		// Sprites whose x scale is exactly zero are left out, such as the destruction sprites
		// GameScene builds at scale 0.
		foreach (SpriteRenderer sprite in Object.FindObjectsOfType<SpriteRenderer>())
			if (sprite.enabled && sprite.sprite != null && sprite.color.a > 0.05f && sprite.transform.lossyScale.x != 0f)
				output.WriteLine(string.Format(CultureInfo.InvariantCulture, "sprite {0} at {1} {2}",
					sprite.sprite.name, (Vector2)sprite.transform.position, colour(sprite.color)));
		// Only clips that are playing and looping are listed; (muted) marks AudioListener.pause.
		foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>())
			if (source.isPlaying && source.loop && source.clip != null)
				output.WriteLine("sound " + source.clip.name + (AudioListener.pause ? " (muted)" : ""));
	}

	static string colour(Color c)
	{
		// Clamps to 0..1 before scaling. 0.5 gives 127.5, which Math.Round takes to the even 128,
		// hex 80; a value of 1.2 clamps to 1 and prints FF.
		int byteOf(float f) => (int)System.Math.Round(Mathf.Clamp01(f) * 255);
		return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", byteOf(c.r), byteOf(c.g), byteOf(c.b), byteOf(c.a));
	}
}
