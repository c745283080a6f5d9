// Stand-in for UnityHTTP (HTTP.Request): sends the request for real with HttpClient, off the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace HTTP
{
	public class Request
	{
		static readonly HttpClient client = new HttpClient();

		public string method, uri;
		public byte[] bytes;
		public Response response;
		volatile bool done;
		int sentFrame;
		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

		// as in Unity, a response is seen at the earliest on the frame after the one that sent the request
		public bool isDone { get { return done && UnityEngine.Time.frameCount > sentFrame; } }

		public Request(string method, string uri, byte[] bytes) { this.method = method; this.uri = uri; this.bytes = bytes; }

		public void AddHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

		// The host's RunUntil keeps waiting (real time) while a request is in flight.
		public void Send()
		{
			sentFrame = UnityEngine.Time.frameCount;
			UnityEngine.Engine.BeginWork();
			Task.Run(async () => {
				try {
					var msg = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), uri);
					if (bytes != null) msg.Content = new ByteArrayContent(bytes);
					foreach (var h in headers)
						if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
							msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					using (var res = await client.SendAsync(msg))
						response = new Response { status = (int)res.StatusCode, bytes = await res.Content.ReadAsByteArrayAsync() };
				} catch (Exception) {
					// connection failure: done, with no response
				} finally {
					done = true;
					UnityEngine.Engine.EndWork();
				}
			});
		}
	}

	public class Response
	{
		public int status;
		public byte[] bytes = new byte[0];
		public string Text { get { return Encoding.UTF8.GetString(bytes); } }
	}
}
