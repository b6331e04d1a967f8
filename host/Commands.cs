// The typed commands of the start: wait, tap, hold, drag, key, tilt, orient, gui, show, prefs, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Commands
{
	// Runs one command line; false when the program should stop.
	public static bool Run(string line)
	{
		// Blank lines and lines that start with # do nothing and keep the program running.
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return true;
		// The command is the text before the first space, and the trimmed rest is its argument, so
		// "hold Play 1.5" gives cmd "hold" and arg "Play 1.5".
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp);
		string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		switch (cmd)
		{
		case "wait": StandInDriver.Run(Float(arg)); break;
		// A tap is a press held for two frames.
		case "tap": Press(arg, StandInDriver.FrameTime * 2); break;
		case "hold":
			{
				// The seconds are the last word, so the target before them may hold spaces: "hold
				// Tower Red 2" presses "Tower Red" for 2 seconds.
				int at = arg.LastIndexOf(' ');
				if (at < 0 || !float.TryParse(arg.Substring(at + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
				{
					StandInDriver.Print("hold " + arg + ": no seconds given");
					break;
				}
				Press(arg.Substring(0, at), seconds);
				break;
			}
		case "drag": Drag(arg); break;
		case "key":
			StandInDriver.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
			// Two frames pass after the key press so the scene can handle it.
			StandInDriver.Run(StandInDriver.FrameTime * 2);
			break;
		case "tilt":
			{
				float[] v = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Float).ToArray();
				StandInDriver.SetAcceleration(new Vector3(v[0], v[1], v[2]));
				// One step lets the scene read the new acceleration.
				StandInDriver.Step();
				break;
			}
		case "orient":
			StandInDriver.SetDeviceOrientation((DeviceOrientation)Enum.Parse(typeof(DeviceOrientation), arg, true));
			StandInDriver.Step();
			break;
		case "gui":
			// A button is clicked only when its text is among the driver's GuiTexts; otherwise a
			// message is printed and nothing is pressed.
			if (!StandInDriver.GuiTexts.Contains(arg))
			{
				StandInDriver.Print("no button " + arg + " on screen");
				break;
			}
			StandInDriver.ClickGui(arg);
			StandInDriver.Run(StandInDriver.FrameTime * 2);
			break;
		case "show": Show(); break;
		case "prefs": Prefs(); break;
		case "quit": return false;
		default: StandInDriver.Print("unknown command: " + cmd); break;
		}
		// Besides "quit", a quit that the game itself asks for while a command runs also stops the
		// loop.
		return !StandInDriver.QuitRequested;
	}

	private static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	//----------------------------
	// The active object named NAME (or a path a/b/c): one that is on screen when there is, else the last one made.
	public static GameObject Find(string name) { return Find(name, false); }
	private static GameObject Find(string name, bool onScreen)
	{
		GameObject found = null, seen = null;
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>())
		{
			// An object matches by its plain name, by a path ending in "/" plus the name, or by
			// its full path.
			if (go.name != name && !PathOf(go).EndsWith("/" + name) && PathOf(go) != name) continue;
			// Each match overwrites found, and each visible match overwrites seen, so the last
			// match in the enumeration wins; with onScreen true, a name with no visible match
			// gives null.
			found = go;
			Vector2 p = ScreenPoint(go, out bool inFront);
			if (inFront && go.transform.lossyScale != Vector3.zero && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height) seen = go;
		}
		return seen ? seen : onScreen ? null : found;
	}
	private static string PathOf(GameObject go)
	{
		string path = go.name;
		// Each ancestor's name is put in front, so "Label" under "Panel" under "GUI" gives
		// "GUI/Panel/Label".
		for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	// The screen point of an object, through the camera that sees its layer (the one drawn last): its centre, or when
	// that is off screen, the nearest point on screen that still hits its collider.
	public static Vector2 ScreenPoint(GameObject go) { return ScreenPoint(go, out bool inFront); }
	private static Vector2 ScreenPoint(GameObject go, out bool inFront)
	{
		Camera best = null;
		foreach (Camera cam in Camera.allCameras)
			if ((cam.cullingMask & (1 << go.layer)) != 0) best = cam;
		if (best == null) best = Camera.main;
		Vector3 world = go.collider ? go.collider.bounds.center : go.transform.position;
		Vector3 p = best.WorldToScreenPoint(world);
		// A positive z means the point lies in front of the camera.
		inFront = p.z > 0;
		Vector3 q = new Vector3(Mathf.Clamp(p.x, 0, Screen.width), Mathf.Clamp(p.y, 0, Screen.height), 0);
		// The clamped point is used only when a ray through it still hits the collider; otherwise
		// the unclamped point is returned, which may lie off screen.
		if (go.collider && go.collider.Raycast(best.ScreenPointToRay(q), out RaycastHit _, Mathf.Infinity)) p = q;
		return new Vector2(p.x, p.y);
	}

	private static bool Target(string target, out Vector2 point)
	{
		string[] parts = target.Split(' ');
		// Two numbers, read in the invariant culture, are taken as a raw screen point, such as
		// "120 300"; any other text names an object that must be on screen.
		if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
			&& float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
		{
			point = new Vector2(x, y);
			return true;
		}
		GameObject go = Find(target, true);
		point = go ? ScreenPoint(go) : Vector2.zero;
		if (!go) StandInDriver.Print("nothing named " + target + " on screen");
		return go;
	}

	private static void Press(string target, float seconds)
	{
		if (!Target(target, out Vector2 p)) return;
		// The mouse goes down at the point, stays held for the given seconds, then goes up; two
		// more frames let the scene handle the release.
		StandInDriver.SetMouse(p, true);
		StandInDriver.Run(seconds);
		StandInDriver.SetMouse(p, false);
		StandInDriver.Run(StandInDriver.FrameTime * 2);
	}

	private static void Drag(string arg)
	{
		// NAME TARGET: names may hold spaces, so try each split until both ends are found.
		string[] words = arg.Split(' ');
		// Splits are tried with the source growing one word at a time: "Tower Red Place 3" tries
		// "Tower", then "Tower Red", and so on. The first source found on screen is used, and if
		// its target then fails, the drag ends there.
		for (int i = 1; i < words.Length; i++)
		{
			string from = string.Join(" ", words.Take(i)), to = string.Join(" ", words.Skip(i));
			GameObject go = Find(from, true);
			if (!go) continue;
			Vector2 a = ScreenPoint(go);
			if (!Target(to, out Vector2 b)) return;
			StandInDriver.SetMouse(a, true);
			StandInDriver.Run(StandInDriver.FrameTime * 2);
			// After a two-frame press, the pointer moves in eight equal steps of one frame each,
			// so the target is reached at s = 8.
			for (int s = 1; s <= 8; s++)
			{
				StandInDriver.SetMouse(Vector2.Lerp(a, b, s / 8f), true);
				StandInDriver.Step();
			}
			StandInDriver.Run(StandInDriver.FrameTime * 2);
			StandInDriver.SetMouse(b, false);
			StandInDriver.Run(StandInDriver.FrameTime * 2);
			return;
		}
		StandInDriver.Print("nothing on screen to drag in: " + arg);
	}

	//----------------------------
	public static void Show()
	{
		StandInDriver.Print("scene: " + StandInDriver.SceneName + "   screen " + Screen.width + "x" + Screen.height + " " + Screen.orientation);
		foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)).Cast<TextMesh>())
			if (!string.IsNullOrEmpty(t.text) && (!t.renderer || t.renderer.enabled && (!t.renderer.sharedMaterial || t.renderer.sharedMaterial.color.a > 0)) && Drawn(t.gameObject, t.transform.position))
				StandInDriver.Print("  text " + t.name + ": " + t.text.Replace("\n", " / "));
		foreach (GUITexture g in UnityEngine.Object.FindObjectsOfType(typeof(GUITexture)).Cast<GUITexture>())
			if (g.enabled && g.texture) StandInDriver.Print("  image " + g.texture.name + " alpha " + g.color.a.ToString("0.00", CultureInfo.InvariantCulture));
		StarProgress[] stars = UnityEngine.Object.FindObjectsOfType(typeof(StarProgress)).Cast<StarProgress>().ToArray();
		// A star counts as lit when its material's _TintColor equals its _ColorActive exactly.
		if (stars.Length > 0) StandInDriver.Print("  stars lit " + stars.Count(st => st.renderer.sharedMaterial.GetColor("_TintColor") == st._ColorActive) + " of " + stars.Length);
		foreach (string s in StandInDriver.GuiTexts) StandInDriver.Print("  gui: " + s);
		foreach (string s in Scenes.Status()) StandInDriver.Print("  " + s);
	}

	// Drawn at POINT: not scaled away, seen by a camera that draws its layer, inside that camera's view.
	private static bool Drawn(GameObject go, Vector3 point)
	{
		if (go.transform.lossyScale == Vector3.zero) return false;
		foreach (Camera cam in Camera.allCameras)
		{
			Vector3 v = cam.WorldToViewportPoint(point);
			// Any camera that draws the object's layer and holds the point in front of it, inside
			// viewport 0..1 on both axes, is enough.
			if ((cam.cullingMask & (1 << go.layer)) != 0 && v.z > 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1) return true;
		}
		return false;
	}

	public static void Prefs()
	{
		foreach (KeyValuePair<string, object> kv in StandInDriver.Prefs()) StandInDriver.Print("  " + kv.Key + " = " + kv.Value);
	}
}
