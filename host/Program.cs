/*
 * Drives the game from text. Start reads paired command-line options, sets the resolution,
 * platform and prefs file, then starts one of two screens. Main then passes each input line to
 * Command until input ends or a line reads quit. Command splits a line into a verb and its
 * argument, acts through Player, and writes what it produced to the console, which is nothing for
 * most verbs. Visible is shared by screen and tapon: it lists the game's ui tree and then
 * UISystem.controls, depth first, parents before children.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Priralin;
using UnityEngine;

// Does Unity's part: starts the game and plays it from commands, one a line.
public static class Program
{
	public static void Main(string[] args)
	{
		Start(args);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "quit")
				break;
			Command(line);
		}
	}

	// --start game|UISystemDemo, --prefs FILE, --size WxH, --platform IPhonePlayer|Android
	public static void Start(params string[] args)
	{
		string start = "game";
		string prefs = null;
		int width = 1024, height = 768;
		RuntimePlatform platform = RuntimePlatform.OSXEditor;
		// Options come in name-value pairs. A trailing name without a value is ignored, and an
		// unknown name throws before anything is applied.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			string value = args[i + 1];
			switch (args[i])
			{
				case "--start":
					start = value;
					break;
				case "--prefs":
					prefs = value;
					break;
				case "--size":
					string[] wh = value.Split('x');
					width = int.Parse(wh[0]);
					height = int.Parse(wh[1]);
					break;
				case "--platform":
					// Enum.Parse throws unless the value names a RuntimePlatform member.
					platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), value);
					break;
				default:
					throw new ArgumentException("unknown option " + args[i]);
			}
		}
		// These are applied before Player.Start so the started screen sees them; without --prefs
		// no saved prefs are loaded.
		Screen.SetResolution(width, height, false);
		Application.platform = platform;
		PlayerPrefs.file = prefs;
		if (prefs != null)
			PlayerPrefs.Load();
		if (start == "UISystemDemo")
			Player.Start<UISystemDemo>();
		else if (start == "game")
			Player.Start<game>();
		else
			throw new ArgumentException("unknown --start " + start);
	}

	// runs one command
	public static void Command(string line)
	{
		// Only the verb is split off, so tap 10 20 gives tap and 10 20.
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		string rest = words.Length > 1 ? words[1].Trim() : "";
		string output = "";
		switch (words[0])
		{
			case "wait":
				Player.Wait(Number(rest));
				break;
			case "tap":
				string[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				Tap(Number(xy[0]), Number(xy[1]));
				break;
			case "tapon":
				// Taps the centre of the first visible control with this id whose centre is on
				// screen, or only reports the miss.
				UIControl control = Find(rest);
				if (control == null)
					output = "no visible control " + rest + "\n";
				else
					Tap(control.rect.x + control.rect.width / 2, control.rect.y + control.rect.height / 2);
				break;
			case "tilt":
				Player.Tilt(Number(rest));
				break;
			case "key":
				if (rest != "escape")
					throw new ArgumentException("unknown key " + rest);
				Player.KeyDown(KeyCode.Escape);
				Player.Frame();
				break;
			case "answer":
				EtceteraWrapper.AnswerPrompt(rest);
				break;
			case "screen":
				StringBuilder sb = new StringBuilder();
				// One line per visible control: type, id or -, the rect rounded to pixels, then
				// image, text with newlines escaped, and checked, each only when present.
				foreach (UIControl c in Visible())
				{
					Rect r = c.rect;
					sb.Append(c.GetType().Name).Append(' ').Append(c.id ?? "-").Append(" (")
						.Append(Pixel(r.x)).Append(',').Append(Pixel(r.y)).Append(',')
						.Append(Pixel(r.width)).Append(',').Append(Pixel(r.height)).Append(')');
					string image = c.info.spriteId ?? c.info.customTexture;
					if (image != null)
						sb.Append(" [").Append(image).Append(']');
					string text = c.GetText();
					if (text != null)
						sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
					UIControl_Checkbox box = c as UIControl_Checkbox;
					if (box != null && box.IsChecked())
						sb.Append(" checked");
					sb.Append('\n');
				}
				output = sb.ToString();
				break;
			default:
				output = "unknown command " + words[0] + "\n";
				break;
		}
		Console.Write(output);
	}

	// down one frame, up the next
	static void Tap(float x, float y)
	{
		Player.PointerDown(x, y);
		Player.Frame();
		Player.PointerUp();
		Player.Frame();
	}

	static UIControl Find(string id)
	{
		foreach (UIControl c in Visible())
		{
			Vector2 middle = new Vector2(c.rect.x + c.rect.width / 2, c.rect.y + c.rect.height / 2);
			// A match whose centre is off screen is passed over for later ones.
			if (c.id == id && new Rect(0, 0, Screen.width, Screen.height).Contains(middle))
				return c;
		}
		return null;
	}

	// game.The.ui, then UISystem.controls, each with its visible children
	static List<UIControl> Visible()
	{
		List<UIControl> list = new List<UIControl>();
		// With no game or no ui, only UISystem.controls are listed.
		if (game.The != null && game.The.ui != null)
			AddVisible(game.The.ui, list);
		foreach (UIControl c in UISystem.controls)
			AddVisible(c, list);
		return list;
	}

	static void AddVisible(UIControl c, List<UIControl> list)
	{
		// An invisible control hides its whole subtree.
		if (!c.visible)
			return;
		list.Add(c);
		foreach (UIControl child in c.children)
			AddVisible(child, list);
	}

	static float Number(string s)
	{
		// Invariant culture, so 0.5 parses alike under any machine locale.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static int Pixel(float f)
	{
		// Math.Round rounds halves to even: 2.5 gives 2 and 3.5 gives 4.
		return (int)Math.Round(f);
	}
}
