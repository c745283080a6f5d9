// Stand-in for UnityEngine.PlayerPrefs: kept in one JSON file (PlayerPrefs.json) under Application.persistentDataPath,
// written on every change, read again at Engine.Reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		sealed class Data
		{
			public Dictionary<string, string> s { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, int> i { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> f { get; set; } = new Dictionary<string, float>();
		}
		static Data s_Data;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Data D { get { if (s_Data == null) Load(); return s_Data; } }

		internal static void Load()
		{
			try { s_Data = File.Exists(FilePath) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath)) : null; }
			catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable " + FilePath + ": " + e.Message); s_Data = null; }
			if (s_Data == null) s_Data = new Data();
		}
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(D)); }

		static void Remove(string key) { D.s.Remove(key); D.i.Remove(key); D.f.Remove(key); }
		public static void SetString(string key, string value) { Remove(key); D.s[key] = value ?? ""; Save(); }
		public static void SetInt(string key, int value) { Remove(key); D.i[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Remove(key); D.f[key] = value; Save(); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return D.s.TryGetValue(key, out var v) ? v : defaultValue; }
		/// <summary>
		/// Unity also has GetInt and GetFloat overloads that take only the key and default to 0.
		/// This stub requires the default value to be passed.
		/// </summary>
		public static int GetInt(string key, int defaultValue) { return D.i.TryGetValue(key, out var v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { return D.f.TryGetValue(key, out var v) ? v : defaultValue; }
		public static bool HasKey(string key) { return D.s.ContainsKey(key) || D.i.ContainsKey(key) || D.f.ContainsKey(key); }
		public static void DeleteKey(string key) { Remove(key); Save(); }
		public static void DeleteAll() { s_Data = new Data(); Save(); }
	}
}
