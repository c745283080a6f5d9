// Stand-in for Unity's WWW and WWWForm: http(s) through HttpClient on a background task (the engine's RunUntil lets real
// time pass while it is in flight), file:// and plain paths read from disk. `yield return www` waits until isDone.
// A WWWForm keeps its fields; FB.API, its one user, never sends them here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		readonly string m_Url;
		volatile bool m_Done;
		int m_SentFrame = -1;
		string m_Error;
		byte[] m_Bytes = new byte[0];
		Texture2D m_Texture;
		AudioClip m_Clip;

		public WWW(string url)
		{
			m_Url = url;
			if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
			{
				m_SentFrame = Time.frameCount;
				Engine.BeginWork();
				Task.Run(async () =>
				{
					try
					{
						using (HttpResponseMessage res = await http.GetAsync(url))
						{
							m_Bytes = await res.Content.ReadAsByteArrayAsync();
							if (!res.IsSuccessStatusCode) m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
						}
					}
					catch (Exception e) { m_Error = e.InnerException != null ? e.InnerException.Message : e.Message; }
					finally { m_Done = true; Engine.EndWork(); }
				});
				return;
			}
			try
			{
				string path = url ?? "";
				if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = Uri.UnescapeDataString(path.Substring(7));
				if (Path.DirectorySeparatorChar == '/') path = path.Replace('\\', '/');
				m_Bytes = File.ReadAllBytes(path);
			}
			catch (Exception e) { m_Error = "Couldn't open file " + url + ": " + e.Message; }
			m_Done = true;
		}

		public override bool keepWaiting { get { return !isDone; } }
		// a download is seen at the earliest on the frame after the one that started it
		public bool isDone { get { return m_Done && Time.frameCount > m_SentFrame; } }
		/// <summary>
		/// Only 0 or 1 here; Unity reports partial download progress in between.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone ? m_Bytes : new byte[0]; } }
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null) { m_Texture = new Texture2D(2, 2); LoadImageIntoTexture(m_Texture); }
				return m_Texture;
			}
		}
		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (m_Done && m_Error == null && tex.LoadImage(m_Bytes)) return;
			// A failed load gives a plain white 8x8 texture here, where Unity shows a
			// question-mark image.
			tex.Resize(8, 8); tex.SetPixels(Enumerable.Repeat(Color.white, 64).ToArray()); tex.Apply();
		}
		public AudioClip audioClip { get { return GetAudioClip(true); } }
		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			if (m_Clip == null) m_Clip = AudioClip.FromFile(Path.GetFileNameWithoutExtension(m_Url ?? ""), bytes);
			return m_Clip;
		}
		// releases the downloaded data; a texture or clip already read stays its reader's
		public void Dispose() { m_Bytes = new byte[0]; }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, object>> fields = new List<KeyValuePair<string, object>>();
		readonly List<string[]> files = new List<string[]>();   // fileName, mimeType for each byte[] field

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			fields.Add(new KeyValuePair<string, object>(fieldName, contents ?? new byte[0]));
			files.Add(new[] { fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream" });
		}
	}
}
