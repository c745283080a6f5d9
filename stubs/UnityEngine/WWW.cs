// Stand-in for Unity's WWW and WWWForm: http(s) through HttpClient on a background task (the engine's RunUntil lets real
// time pass while it is in flight), file:// and plain paths read from disk. `yield return www` waits until isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		readonly string m_Url;
		volatile bool m_Done;
		string m_Error;
		byte[] m_Bytes = new byte[0];
		Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		Texture2D m_Texture;
		AudioClip m_Clip;

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
			{
				var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (var h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
				if (req.Content != null && req.Content.Headers.ContentType == null) req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				Engine.BeginWork();
				Task.Run(async () =>
				{
					try
					{
						using (HttpResponseMessage res = await http.SendAsync(req))
						{
							m_Bytes = await res.Content.ReadAsByteArrayAsync();
							var hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
							hs["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
							foreach (var h in res.Headers.Concat(res.Content.Headers)) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
							m_Headers = hs;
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

		public override bool keepWaiting { get { return !m_Done; } }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : 0f; } }
		public float uploadProgress { get { return m_Done ? 1f : 0f; } }
		public string url { get { return m_Url; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(); } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null) { m_Texture = new Texture2D(2, 2); LoadImageIntoTexture(m_Texture); }
				return m_Texture;
			}
		}
		public Texture2D textureNonReadable { get { return texture; } }
		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (m_Done && m_Error == null && tex.LoadImage(m_Bytes)) return;
			tex.Resize(8, 8); tex.SetPixels(Enumerable.Repeat(Color.white, 64).ToArray()); tex.Apply();
		}
		public AudioClip audioClip { get { return GetAudioClip(true); } }
		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			if (m_Clip == null) m_Clip = AudioClip.FromFile(Path.GetFileNameWithoutExtension(m_Url ?? ""), bytes);
			return m_Clip;
		}
		public void Dispose() { }

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			var sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if (c == ' ') sb.Append('+');
				else if (char.IsAsciiLetterOrDigit(c) || "-_.*".IndexOf(c) >= 0) sb.Append(c);
				else sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
		public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' ')); }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, object>> fields = new List<KeyValuePair<string, object>>();
		readonly List<string[]> files = new List<string[]>();   // fileName, mimeType for each byte[] field
		readonly string boundary = "----UnityWWWForm" + Guid.NewGuid().ToString("N").Substring(0, 16);

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, object>(fieldName, value ?? "")); files.Add(null); }
		public void AddField(string fieldName, string value, Encoding e) { AddField(fieldName, value); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			fields.Add(new KeyValuePair<string, object>(fieldName, contents ?? new byte[0]));
			files.Add(new[] { fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream" });
		}
		bool Multipart { get { return files.Any(f => f != null); } }
		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", Multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" } }; }
		}
		public byte[] data
		{
			get
			{
				if (!Multipart) return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL((string)f.Value))));
				var ms = new MemoryStream();
				Action<string> w = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
				for (int i = 0; i < fields.Count; i++)
				{
					w("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fields[i].Key + "\"");
					if (files[i] != null) { w("; filename=\"" + files[i][0] + "\"\r\nContent-Type: " + files[i][1] + "\r\n\r\n"); byte[] b = (byte[])fields[i].Value; ms.Write(b, 0, b.Length); }
					else w("\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + fields[i].Value);
					w("\r\n");
				}
				w("--" + boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}
}
