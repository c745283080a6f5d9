using System;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The start: a console host doing the Unity player's part. It starts the engine, loads the first
// scene ("Login", or the one named on the command line) and reads the player's typed commands:
//   click <path>        a click on the object at <path> (UICamera.Notify(go, "OnClick", null); a uGUI pointer click)
//   type <path> <text>  types <text> into the UIInput (or uGUI InputField) at <path>
//   key <name>          presses and releases a key (a KeyCode name)
//   wait <seconds>      lets time pass
//   show                prints the active hierarchy with the labels' texts
//   quit
// The game server stand-in's address comes from GAME_SERVER_URL and LTM_SERVER_URL (read by Server).
public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Hook();
		Application.LoadLevel(args.Length > 0 ? args[0] : "Login");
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

	// Runs one typed command and lets the game answer it; null means quit.
	public static string Command(string line)
	{
		string[] words = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return "";
		switch (words[0])
		{
			case "quit":
				return null;
			case "show":
				return Show();
			case "wait":
				Engine.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
				return "scene " + Application.loadedLevelName;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
				Engine.SetKey(key, true);
				Engine.Step();
				Engine.SetKey(key, false);
				break;
			case "click":
			case "type":
				string path = words[0] == "click" ? line.Substring(line.IndexOf(' ') + 1).Trim() : words[1];
				GameObject go = GameObject.Find(path);
				if (go == null)
					return "no object " + path;
				string text = words.Length > 2 ? words[2] : "";
				// uGUI controls (the editors) take a pointer click and InputField text, NGUI ones OnClick and UIInput.value
				if (words[0] == "click")
				{
					if (!ExecuteEvents.Execute(go, new PointerEventData(UnityEngine.EventSystems.EventSystem.current), ExecuteEvents.pointerClickHandler))
					{
						// NGUI's raycast finds only enabled colliders: a button whose collider is off takes no click
						Collider collider = go.GetComponent<Collider>();
						if (collider != null && !collider.enabled)
							return "no click on " + path;
						UICamera.Notify(go, "OnClick", null);
					}
				}
				else if (go.GetComponent<UIInput>() != null)
					go.GetComponent<UIInput>().value = text;
				else
					go.GetComponent<InputField>().text = text;
				break;
			default:
				return "commands: click <path>, type <path> <text>, key <name>, wait <seconds>, show, quit";
		}
		Settle();
		return "scene " + Application.loadedLevelName;
	}

	// Lets frames pass until no request has been in flight for a second (at most a minute of game time).
	public static void Settle()
	{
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
		if (!t.gameObject.activeSelf)
			return;
		UILabel label = t.GetComponent<UILabel>();
		sb.Append(indent).Append(t.name);
		if (label != null && !string.IsNullOrEmpty(label.text))
			sb.Append(": \"").Append(label.text).Append('"');
		sb.Append('\n');
		foreach (Transform child in t)
			Show(child, indent + "  ", sb);
	}
}
