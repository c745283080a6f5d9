using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Downloads a file once and keeps it under persistentDataPath; later calls (same url and version) read the cached copy.
/// The callback gets the loaded WWW and the cached file's path, or (null, null) when there is nothing to load.
/// </summary>
public class FileCacher : MonoBehaviour
{
	public enum CachingType
	{
		AUDIO
	}

	private static FileCacher instance;

	public static void LoadFromCacheOrDownload(string url, int version, CachingType type, Action<float> onProgress, Action<WWW, string> onLoaded)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("FileCacher");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<FileCacher>();
		}
		instance.StartCoroutine(instance.Load(url, version, type, onProgress, onLoaded));
	}

	private IEnumerator Load(string url, int version, CachingType type, Action<float> onProgress, Action<WWW, string> onLoaded)
	{
		if (string.IsNullOrEmpty(url))
		{
			onLoaded(null, null);
			yield break;
		}

		string folder = Path.Combine(Path.Combine(Application.persistentDataPath, "Cache"), type.ToString());
		string filepath = Path.Combine(folder, CacheName(url) + "_" + version + Path.GetExtension(url.Split('?')[0]));
		bool cached = File.Exists(filepath);

		WWW www = new WWW(cached ? "file://" + filepath : url);
		while (!www.isDone)
		{
			if (onProgress != null)
			{
				onProgress(www.progress);
			}
			yield return null;
		}

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("FileCacher: " + url + " " + www.error);
			onLoaded(null, null);
			yield break;
		}

		if (!cached)
		{
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(filepath, www.bytes);
		}
		onLoaded(www, filepath);
	}

	private static string CacheName(string url)
	{
		byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(url));
		return BitConverter.ToString(hash).Replace("-", string.Empty);
	}
}
