using System.Collections.Generic;
using UnityEngine;

// The scene table of the host: each scene's root prefabs (paths under src/Assets/Resources).
// No Unity scene file is shipped; Application.LoadLevel asks the host for a scene's roots and
// they are instantiated from here, the same way in Play and in the tests.
public static class Scenes
{
	public static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]>
	{
		{ "Login", new string[] { "Scenes/Login/LoginUI" } },
		{ "House", new string[] { "Scenes/House/House" } },
		{ "Work", new string[] { "Scenes/Work/Work" } },
		{ "MiniGame", new string[] { "Scenes/MiniGame/MiniGame" } },
		{ "MyHomeTest", new string[] { "Scenes/MyHomeTest/MyHomeTest" } },
		{ "Mission", new string[] { "Scenes/Mission/Mission" } },
		{ "MissionDiary", new string[] { "Scenes/MissionDiary/MissionDiary" } },
		{ "MissionEditor", new string[] { "Scenes/MissionEditor/MissionEditor" } },
		{ "SceneEditor", new string[] { "Scenes/SceneEditor/SceneEditor" } },
		{ "MessageBoard", new string[] { "Scenes/MessageBoard/MessageBoard" } },
		{ "MultiplayerHub", new string[] { "Scenes/MultiplayerHub/MultiplayerHub" } },
		{ "SocialActivity", new string[] { "Scenes/SocialActivity/SocialActivity" } },
		{ "PhotonTest", new string[] { "Scenes/PhotonTest/PhotonTest" } },
	};

	static bool hooked;

	// Joins the table to the engine: every LoadLevel instantiates the scene's roots.
	public static void Hook()
	{
		if (hooked)
			return;
		hooked = true;
		Engine.SceneNames.Clear();
		Engine.SceneNames.AddRange(Table.Keys);
		Engine.SceneLoading += Load;
	}

	static void Load(string scene)
	{
		string[] roots;
		if (!Table.TryGetValue(scene, out roots))
		{
			Debug.LogError("Scene '" + scene + "' is not in the host's scene table");
			return;
		}
		foreach (string path in roots)
		{
			GameObject prefab = Resources.Load<GameObject>(path);
			if (prefab == null)
			{
				Debug.LogError("Scene '" + scene + "': no prefab at Resources/" + path);
				continue;
			}
			Object.Instantiate(prefab).name = prefab.name;
		}
	}
}
