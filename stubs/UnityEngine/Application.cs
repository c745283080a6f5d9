// Stand-in for UnityEngine.Application. LoadLevel takes effect at the end of the current frame (called between frames: at the
// end of the next Engine.Step), as in Unity 4: every root not kept by DontDestroyOnLoad is destroyed, loadedLevelName is set,
// Engine.SceneLoading lets the host instantiate the scene's root prefabs, then OnLevelWasLoaded(level) goes to every live script.
// persistentDataPath is the folder named by the environment variable UNITY_PERSISTENT_DATA_PATH, else one under local app data.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string s_Pending;

		public static string loadedLevelName { get; private set; } = "";
		public static int loadedLevel { get; private set; }
		public static bool isLoadingLevel { get { return s_Pending != null; } }

		public static string persistentDataPath
		{
			get
			{
				var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "UnityPlayer", "Program");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static void LoadLevel(string name) { s_Pending = name ?? ""; }
		public static void LoadLevel(int index) { LoadLevel(index >= 0 && index < Engine.SceneNames.Count ? Engine.SceneNames[index] : index.ToString()); }

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); Engine.OpenedURLs.Add(url); }

		internal static void RunPendingLoad()
		{
			if (s_Pending == null) return;
			var name = s_Pending;
			Engine.DestroyScene();
			loadedLevelName = name;
			loadedLevel = Math.Max(0, Engine.SceneNames.IndexOf(name));
			s_Pending = null;
			Engine.RaiseSceneLoading(name);
			Engine.Broadcast("OnLevelWasLoaded", loadedLevel);
		}

		internal static void ResetState() { s_Pending = null; loadedLevelName = ""; loadedLevel = 0; Engine.OpenedURLs.Clear(); }
	}

	public static partial class Engine
	{
		internal static void RaiseSceneLoading(string name) { SceneLoading?.Invoke(name); }
		/// <summary>The URLs that Application.OpenURL handed to the browser since the last Reset.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
	}
}
