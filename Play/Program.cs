using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The start: a console host doing the Unity player's part. It starts the engine, loads the first
// scene ("Login", or the one named on the command line) and reads the player's typed commands:
//   click <path>        a click on the object at <path> (UICamera.Notify(go, "OnClick", null); a uGUI pointer click),
//                       unless its collider is disabled or it is scaled to nothing, as the player could not click it
//   type <path> <text>  types <text> into the UIInput (or uGUI InputField) at <path>, if it has one
//   point <x> <y>       moves the mouse pointer to a screen point
//   point <path>        moves the pointer onto the object at <path> (its screen point through Camera.main)
//   key <name>          presses and releases a key (a KeyCode name; Mouse0 clicks where the pointer is)
//   press <name>        holds a key or mouse button down (Mouse0, Mouse1), release <name> lets it go: press, point, release drag
//   wheel <delta>       turns the mouse wheel for a frame
//   wait <seconds>      lets time pass
//   show                prints the active hierarchy with the texts of labels, uGUI Texts and InputFields,
//                       less what is scaled to nothing (a hidden HUD), as the player could not see it
//   quit
// A path step Name#N is the N-th active child named Name (from 1), e.g. Panel/InteractionGame(Clone)#2; show marks them so.
// The game server stand-in's address comes from GAME_SERVER_URL and LTM_SERVER_URL (read by Server).
public static class Program
{
	/// <summary>
	/// Scenes are hooked before the first load, so the first scene also passes through the hook.
	/// </summary>
	public static int Main(string[] args)
	{
		Scenes.Hook();
		Application.LoadLevel(args.Length > 0 ? args[0] : "Login");
		// The first listing is printed only after the opening requests have settled.
		Settle();
		Console.WriteLine(Show());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string reply = Command(line.Trim());
			if (reply == null)
				break;
			Console.WriteLine(reply);
		}
		return 0;
	}

	const string Usage = "commands: click <path>, type <path> <text>, point <x> <y>, point <path>, key <name>, press <name>, release <name>, wheel <delta>, wait <seconds>, show, quit";

	// Runs one typed command and lets the game answer it; null means quit.
	public static string Command(string line)
	{
		// The text is split into at most three words, so the text for "type" keeps its spaces in
		// words[2].
		string[] words = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return "";
		try
		{
			// rest is everything after the first space, so a click path may hold spaces. With no
			// space, IndexOf gives -1 and rest is the whole line.
			string reply = Run(words, line.Substring(line.IndexOf(' ') + 1).Trim());
			if (reply != "")
				return reply;
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
		{
			return Usage;
		}
		// Only commands that return "" get here. Their reply is the scene once requests have gone
		// quiet.
		Settle();
		return "scene " + Application.loadedLevelName;
	}

	// The command's own reply, or "" when the game answers it.
	static string Run(string[] words, string rest)
	{
		switch (words[0])
		{
			case "quit":
				return null;
			case "show":
				return Show();
			case "wait":
				Engine.Run(Number(words[1]));
				return "scene " + Application.loadedLevelName;
			case "key":
			case "press":
			case "release":
				// Key names are matched without regard to case, so "mouse0" works as well as
				// "Mouse0".
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
				Engine.SetKey(key, words[0] != "release");
				if (words[0] == "key")
				{
					// "key" holds the key for exactly one frame. "press" and "release" leave it to
					// the next command.
					Engine.Step();
					Engine.SetKey(key, false);
				}
				break;
			case "wheel":
				Engine.SetAxis("Mouse ScrollWheel", Number(words[1]));
				break;
			case "point":
				// For "point x y", rest is "x y". Find normally misses it, and the numbers are
				// used.
				GameObject at = Find(rest);
				if (at == null && words.Length < 3)
					return "no object " + rest;
				Vector3 p = at != null ? Camera.main.WorldToScreenPoint(at.transform.position) : new Vector3(Number(words[1]), Number(words[2]), 0f);
				// A point outside the screen is refused, and the pointer stays where it was.
				if (p.x < 0f || p.y < 0f || p.x > Screen.width || p.y > Screen.height)
					return "off screen " + rest;
				Engine.SetMousePosition(p);
				Settle();
				return string.Format(CultureInfo.InvariantCulture, "pointer {0} {1}", p.x, p.y);
			case "click":
			case "type":
				string path = words[0] == "click" ? rest : words[1];
				GameObject go = Find(path);
				if (go == null)
					return "no object " + path;
				string text = words.Length > 2 ? words[2] : "";
				// uGUI controls (the editors) take a pointer click and InputField text, NGUI ones OnClick and UIInput.value
				if (words[0] == "click")
				{
					Collider collider = go.GetComponent<Collider>();
					// && binds before ||, so this refuses a disabled collider, or any object whose
					// world x scale is zero.
					if (collider != null && !collider.enabled || go.transform.lossyScale.x == 0f)
						return "cannot click " + path;
					// Execute is false when no pointer click handler took the event. Only then is
					// the NGUI OnClick sent.
					if (!ExecuteEvents.Execute(go, new PointerEventData(UnityEngine.EventSystems.EventSystem.current), ExecuteEvents.pointerClickHandler))
						UICamera.Notify(go, "OnClick", null);
				}
				else if (go.GetComponent<UIInput>() != null)
					go.GetComponent<UIInput>().value = text;
				else if (go.GetComponent<InputField>() != null)
					go.GetComponent<InputField>().text = text;
				else
					return "cannot type " + path;
				break;
			default:
				return Usage;
		}
		return "";
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// The active object at a path; a step Name#N picks the N-th active child named Name.
	static GameObject Find(string path)
	{
		// Only the last #N step is resolved here. Earlier ones are resolved by the recursive call
		// on the parent path.
		int hash = path.LastIndexOf('#');
		if (hash < 0)
			return GameObject.Find(path);
		// end is the slash after the #N step. The appended "/" makes it the path length when #N is
		// the last step.
		int slash = path.LastIndexOf('/', hash), end = (path + "/").IndexOf('/', hash);
		GameObject parent = slash < 0 ? null : Find(path.Substring(0, slash));
		if (slash >= 0 && parent == null)
			return null;
		string name = path.Substring(slash + 1, hash - slash - 1);
		// N counts from 1. ElementAtOrDefault gives null for 0 or an N past the last match.
		Transform t = Siblings(parent != null ? parent.transform : null, name).ElementAtOrDefault(int.Parse(path.Substring(hash + 1, end - hash - 1)) - 1);
		// What follows the #N step goes through Transform.Find, which does not read #N.
		if (t != null && end < path.Length)
			t = t.Find(path.Substring(end + 1));
		// The target and all its parents must be active.
		return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
	}

	// The active children of a parent (the roots, for none) named name, in their order.
	static Transform[] Siblings(Transform parent, string name)
	{
		// Only children that are active themselves count. This matches Show's numbering, so a
		// listed Name#2 finds that object again.
		return (parent != null ? parent.Cast<Transform>() : UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
			.Where(t => t.name == name && t.gameObject.activeSelf).ToArray();
	}

	// Lets frames pass until no request has been in flight for a second (at most a minute of game time).
	public static void Settle()
	{
		// Any frame with a request in flight resets idle. With a frame time of 0.02 s, that needs
		// 50 quiet frames in a row, or 3000 frames at most.
		float idle = 0f, waited = 0f;
		while (idle < 1f && waited < 60f)
		{
			Engine.RunUntil(() => false, Engine.FrameTime);
			waited += Engine.FrameTime;
			idle = Engine.Busy == 0 ? idle + Engine.FrameTime : 0f;
		}
	}

	// The active hierarchy, one object a line, with the text of its label.
	public static string Show()
	{
		StringBuilder sb = new StringBuilder("scene " + Application.loadedLevelName + "\n");
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (t.parent == null)
				Show(t, "", sb);
		return sb.ToString().TrimEnd();
	}

	static void Show(Transform t, string indent, StringBuilder sb)
	{
		// A zero local x scale hides the whole subtree, the same as an inactive object.
		if (!t.gameObject.activeSelf || t.localScale.x == 0f)
			return;
		UILabel label = t.GetComponent<UILabel>();
		Text uiText = t.GetComponent<Text>();
		InputField field = t.GetComponent<InputField>();
		string text = label != null ? label.text : uiText != null ? uiText.text : field != null ? field.text : null;
		// The first of a name gets no mark and the second gets #2, in line with Find counting from
		// 1.
		int n = Array.IndexOf(Siblings(t.parent, t.name), t);
		sb.Append(indent).Append(t.name).Append(n > 0 ? "#" + (n + 1) : "");
		if (!string.IsNullOrEmpty(text))
			sb.Append(": \"").Append(text).Append('"');
		sb.Append('\n');
		foreach (Transform child in t)
			Show(child, indent + "  ", sb);
	}
}
