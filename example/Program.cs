/*
 * Plays the game without a device by reading one text command per line from standard input. Main
 * calls Launch once to reset the host, register assets and scenes and bring the main scene to its
 * Start screen. It then passes each line to Run, which parses it, dispatches it through Do to Host
 * calls and prints any non-empty result or error. The held list is shared by Click, Release and
 * untouch: a pointer-down handler pressed by one click stays in it until a second click or an
 * untouch lets it go.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the game from typed commands, one a line, doing what the device and the player would.
/// </summary>
public static class Program
{
	/// <summary>
	/// Length of one simulated frame at 30 frames a second, used by wait, key and the launch loop.
	/// </summary>
	const float frame = 1f / 30f;
	const string usage = "commands: wait S, click NAME|PATH, key KEY, steer V, touch X Y [FINGER], untouch [FINGER], hit A B, screen W H, pause, resume, show, quit";

	/// <summary>
	/// Handlers sent OnPointerDown and not yet OnPointerUp; Launch clears it so a relaunch starts
	/// with none held.
	/// </summary>
	static readonly List<MonoBehaviour> held = new List<MonoBehaviour>();

	public static int Main()
	{
		Launch();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Run(line);
			// Run has already called Host.Quit for this line, since Do lowercases the command, so
			// "QUIT" also ends the loop.
			if (line.Trim().Split(' ')[0].Equals("quit", StringComparison.OrdinalIgnoreCase))
			{
				return 0;
			}
		}
		return 0;
	}

	/// <summary>Registers the assets and scenes, shows the splash, ends it as its animation does and
	/// runs until the main scene shows its Start screen.</summary>
	public static void Launch()
	{
		held.Clear();
		Host.Reset();
		// Assets go before Scenes because the scene builders wire the Assets statics that Register
		// fills.
		Assets.Register();
		Scenes.Register();
		Host.LoadScene(0);
		Host.Step(0.5f);
		GameObject splash = GameObject.Find("Splash");
		if (splash)
		{
			// Sent directly as the splash animation would; without a splash the loop below still
			// waits for the main scene.
			splash.SendMessage("LoadNextScene");
		}
		// Gives up after 300 frames, that is 10 simulated seconds, without reporting it.
		for (int i = 0; i < 300 && !MainSceneUp(); ++i)
		{
			Host.Frame(frame);
		}
		// The Start screen fades in.
		Host.Step(0.3f);
	}

	static bool MainSceneUp()
	{
		return SceneManager.GetActiveScene().buildIndex == 1 && HUDManager.instance
			&& HUDManager.instance.GetCurrentScreen() == HUDManager.Screen.Start;
	}

	/// <summary>Carries out one command; returns what it printed.</summary>
	public static string Run(string line)
	{
		// A null separator splits on any whitespace; an empty line, or one whose first word starts
		// with "#", prints nothing.
		string[] a = (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		string output;
		try
		{
			output = a.Length == 0 || a[0].StartsWith("#") ? "" : Do(a[0].ToLowerInvariant(), a.Skip(1).ToArray());
		}
		catch (Exception e)
		{
			// Any exception becomes a printed error, so one bad command never ends the loop; a[0]
			// exists here because an empty line never reaches Do.
			output = "error: " + a[0] + " failed: " + e.Message;
		}
		if (output.Length > 0)
		{
			Console.WriteLine(output);
		}
		return output;
	}

	static string Do(string command, string[] args)
	{
		float x, y;
		switch (command)
		{
			case "wait":
				// bad is set only when the count is wrong; otherwise the number failed, e.g. "wait
				// -1" gives "bad number of seconds: -1".
				if (!Args(args, 1, out string bad) || !Number(args[0], out x) || x < 0f)
					return bad ?? "bad number of seconds: " + args[0];
				Host.Step(x, frame);
				return "";
			case "click":
				return args.Length == 1 ? Click(args[0]) : "usage: click NAME|PATH";
			case "key":
				// TryParse also accepts digits such as "9999", so IsDefined rejects values with no
				// KeyCode name.
				if (args.Length != 1 || !Enum.TryParse(args[0], true, out KeyCode key) || !Enum.IsDefined(typeof(KeyCode), key))
					return "unknown key: " + string.Join(" ", args) + " (a KeyCode name, e.g. Escape)";
				Host.PressKey(key);
				Host.Frame(frame);
				return "";
			case "steer":
				if (!Args(args, 1, out bad) || !Number(args[0], out x))
					return bad ?? "bad steering value: " + args[0];
				// Out-of-range input is clamped, e.g. "steer 3" sets 1.
				Host.SetAxis("Horizontal", Mathf.Clamp(x, -1f, 1f));
				return "";
			case "touch":
				if (args.Length < 2 || args.Length > 3)
					return "usage: touch X Y [FINGER]";
				if (!Number(args[0], out x) || !Number(args[1], out y) || !Finger(args, 2, out int finger))
					return "bad touch position or finger: " + string.Join(" ", args);
				Host.Touch(x, y, finger);
				return "";
			case "untouch":
				if (args.Length > 1 || !Finger(args, 0, out finger))
					return "usage: untouch [FINGER]";
				// Without a finger every touch is lifted (-1); either way all held handlers are
				// released.
				Host.Untouch(args.Length == 0 ? -1 : finger);
				foreach (MonoBehaviour b in held.ToArray())
					Release(b);
				return "";
			case "hit":
				if (!Args(args, 2, out bad))
					return bad;
				GameObject ga = GameObject.Find(args[0]), gb = GameObject.Find(args[1]);
				// GameObject.Find only sees active objects, hence the wording.
				if (!ga || !gb)
					return "object not found (or not active): " + (ga ? args[1] : args[0]);
				if (!ga.GetComponentInChildren<Collider>() || !gb.GetComponentInChildren<Collider>())
					return "no collider on " + (ga.GetComponentInChildren<Collider>() ? args[1] : args[0]);
				Host.Contact(ga, gb);
				return "";
			case "screen":
				if (!Args(args, 2, out bad) || !int.TryParse(args[0], out int w) || !int.TryParse(args[1], out int h) || w <= 0 || h <= 0)
					return bad ?? "bad screen size: " + string.Join(" ", args);
				Host.SetScreen(w, h);
				return "";
			case "pause":
			case "resume":
				Host.Pause(command == "pause");
				return "";
			case "show":
				return Show();
			case "quit":
				Host.Quit();
				return "";
			default:
				return "unknown command: " + command + " (" + usage + ")";
		}
	}

	static bool Args(string[] args, int count, out string error)
	{
		error = args.Length == count ? null : "expected " + count + " argument" + (count > 1 ? "s" : "") + " (" + usage + ")";
		return error == null;
	}

	/// <summary>The optional finger number at args[index]; finger 0 when it is not given.</summary>
	static bool Finger(string[] args, int index, out int finger)
	{
		finger = 0;
		// NumberStyles.None rejects signs, so negative fingers fail; "touch 10 20" leaves finger 0
		// and returns true.
		return args.Length <= index || int.TryParse(args[index], NumberStyles.None, CultureInfo.InvariantCulture, out finger);
	}

	static bool Number(string s, out float value)
	{
		// Invariant culture keeps "0.5" a decimal in any locale.
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && !float.IsNaN(value) && !float.IsInfinity(value);
	}

	/// <summary>The root objects of the loaded scenes that are active.</summary>
	static IEnumerable<Transform> Roots()
	{
		// FindObjectsOfType returns only active objects, so inactive roots and their trees are
		// never searched.
		return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	/// <summary>A button by its object name or by its path (the end of the path is enough); among
	/// several, the active and interactable one. A hold button (slow/fast in photo mode) is pressed
	/// by one click and let go by the next or by untouch.</summary>
	static string Click(string target)
	{
		// Comparing with a leading "/" makes "Panel/Play" match ".../Panel/Play" but not
		// ".../Panel/Replay".
		Func<Transform, bool> match = t => t.name == target || ("/" + PathOf(t)).EndsWith("/" + target.Trim('/'));
		List<Transform> found = Roots().SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Where(match).ToList();
		List<Button> buttons = found.Select(t => t.GetComponent<Button>()).Where(b => b).ToList();
		// Falling back to inactive or non-interactable buttons lets the checks below report why
		// the click failed.
		Button button = buttons.FirstOrDefault(b => b.isActiveAndEnabled && b.IsInteractable())
			?? buttons.FirstOrDefault(b => b.isActiveAndEnabled) ?? buttons.FirstOrDefault();
		if (button == null)
		{
			// With no Button, the first active pointer-down handler on a match is treated as a
			// hold button.
			MonoBehaviour hold = found.Select(t => t.GetComponents<MonoBehaviour>().FirstOrDefault(c => c is IPointerDownHandler)).FirstOrDefault(c => c && c.isActiveAndEnabled);
			if (hold != null)
			{
				if (held.Contains(hold))
				{
					Release(hold);
					return "released " + target;
				}
				((IPointerDownHandler)hold).OnPointerDown(new PointerEventData(EventSystem.current));
				held.Add(hold);
				return "holding " + target + " (click again or untouch to let go)";
			}
			return found.Count > 0 ? target + " is not a button" : "no button named " + target;
		}
		if (!button.isActiveAndEnabled)
			return "button " + target + " is not active (" + PathOf(button.transform) + ")";
		if (!button.IsInteractable())
			return "button " + target + " is not interactable";
		button.OnPointerClick(new PointerEventData(EventSystem.current));
		return "clicked " + PathOf(button.transform);
	}

	static void Release(MonoBehaviour hold)
	{
		held.Remove(hold);
		// A destroyed handler fails Unity's null check and is only dropped from the list.
		if (hold && hold is IPointerUpHandler up)
			up.OnPointerUp(new PointerEventData(EventSystem.current));
	}

	/// <summary>The current screen and every visible label, name: text.</summary>
	static string Show()
	{
		StringBuilder sb = new StringBuilder();
		int scene = SceneManager.GetActiveScene().buildIndex;
		sb.Append(HUDManager.instance ? "screen: " + HUDManager.instance.GetCurrentScreen() : "scene: " + (scene == 2 ? "vehicle shop" : scene.ToString()));
		foreach (Text t in Roots().SelectMany(r => r.GetComponentsInChildren<Text>()))
		{
			if (t.isActiveAndEnabled && t.text.Length > 0)
				sb.Append('\n').Append(t.name == "Text" ? t.transform.parent.name + "/Text" : t.name).Append(": ").Append(t.text);
		}
		return sb.ToString();
	}
}
