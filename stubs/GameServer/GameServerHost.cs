// Stand-in for the game server and the LTM server: one ASP.NET Core app on a loopback address serves both
// (game routes at the root, LTM routes under ltm/api/v1/), answering every route that the game's code reaches through Server.cs.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Obj = System.Collections.Generic.Dictionary<string, object>;
using Arr = System.Collections.Generic.List<object>;

public sealed class GameServerHost : IDisposable
{
	public const string LtmPrefix = "ltm/api/v1/";

	WebApplication app;
	public State State { get; private set; }
	public string BaseUrl { get; private set; }
	public string GameUrl { get { return BaseUrl; } }
	public string LtmUrl { get { return BaseUrl + LtmPrefix; } }

	// Starts on the given loopback URL (port 0 = a free port), state seeded from seed.json beside this assembly.
	public static GameServerHost Start(string url = "http://127.0.0.1:0")
	{
		var uri = new Uri(url);
		if (!uri.IsLoopback) throw new ArgumentException("The game server stand-in binds loopback addresses only, not " + url);
		IPAddress ip = uri.HostNameType == UriHostNameType.IPv6 ? IPAddress.IPv6Loopback : IPAddress.Loopback;

		var builder = WebApplication.CreateSlimBuilder();
		builder.Logging.ClearProviders();
		builder.WebHost.ConfigureKestrel(k => k.Listen(ip, uri.Port));
		var host = new GameServerHost();
		host.Reseed();
		host.app = builder.Build();
		GameRoutes.Map(host);
		LtmRoutes.Map(host);
		host.app.MapFallback(c => Answer(c, 404, Errors("No such route: " + c.Request.Method + " " + c.Request.Path)));
		host.app.Start();
		string address = host.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
		host.BaseUrl = address.TrimEnd('/') + "/";
		return host;
	}

	// Starts over from seed.json (tests: each begins with the seeded state).
	public void Reseed()
	{
		State = new State(Path.Combine(Path.GetDirectoryName(typeof(GameServerHost).Assembly.Location), "seed.json"));
	}

	public void WaitForShutdown() { app.WaitForShutdown(); }

	public void Stop()
	{
		if (app == null) return;
		app.StopAsync().GetAwaiter().GetResult();
		app.DisposeAsync().AsTask().GetAwaiter().GetResult();
		app = null;
	}

	public void Dispose() { Stop(); }

	static Obj Errors(string message) { return new Obj { ["errors"] = new Arr { message } }; }

	static Task Answer(HttpContext c, int status, object body)
	{
		c.Response.StatusCode = status;
		if (body is byte[] file) { c.Response.ContentType = "audio/wav"; return c.Response.Body.WriteAsync(file, 0, file.Length); }
		c.Response.ContentType = "application/json";
		// the media host named in the data (http://media.example/...) is served here too, under media/
		return c.Response.WriteAsync(J.Write(body).Replace("http://media.example/", "http://" + c.Request.Host + "/media/"));
	}

	// One route: the handler runs under the state's lock; an ApiError becomes its status with {"errors":[message]}.
	internal void On(string verb, string pattern, Func<Req, object> handler, bool ltm = false)
	{
		app.MapMethods((ltm ? LtmPrefix : "") + pattern, new[] { verb }, async c => {
			string body = await new StreamReader(c.Request.Body).ReadToEndAsync();
			int status = 200;
			object result;
			lock (State) {
				try { result = handler(new Req(c, body, State)); }
				catch (ApiError e) { status = e.Status; result = Errors(e.Message); }
				catch (Exception e) when (e is InvalidCastException || e is NullReferenceException || e is FormatException) { status = 400; result = Errors("Bad request: " + e.Message); }
			}
			await Answer(c, status, result ?? new Obj());
		});
	}
}

// What a handler sees of a request: query, route values, JSON body, and the caller checked against its access token.
public sealed class Req
{
	public readonly HttpContext Http;
	public readonly State S;
	public readonly Obj Body;

	public Req(HttpContext http, string body, State state)
	{
		Http = http;
		S = state;
		if (string.IsNullOrWhiteSpace(body)) Body = new Obj();
		else {
			try { Body = J.Parse(body) as Obj; } catch (Exception) { }
			if (Body == null) throw new ApiError(400, "The body must be a JSON object");
		}
	}

	public string Q(string key) { return Http.Request.Query[key].ToString(); }
	public int QInt(string key) { return J.Int(Q(key), key); }
	public string Route(string key) { return J.S(Http.Request.RouteValues[key]); }
	public int Id(string key = "id") { return J.Int(Route(key), key); }
	public object B(string key) { object v; if (!Body.TryGetValue(key, out v)) throw new ApiError(400, "Missing " + key); return v; }
	public int BInt(string key) { return J.Int(B(key), key); }

	// The game server's player: the bearer token given at login (Caller: 0 without one).
	public int Caller()
	{
		string auth = Http.Request.Headers.Authorization.ToString();
		int id;
		return auth.StartsWith("Bearer ") && S.GameTokens.TryGetValue(auth.Substring(7).Trim(), out id) ? id : 0;
	}

	public int Player()
	{
		int id = Caller();
		if (id == 0) throw new ApiError(401, "Invalid or missing access token");
		return id;
	}

	public int Self(int id)
	{
		if (Player() != id) throw new ApiError(403, "This is not your account");
		return id;
	}

	// The LTM server's user: the access_token query given at LTM login.
	public int LtmUser()
	{
		int id;
		if (!S.LtmTokens.TryGetValue(Q("access_token"), out id)) throw new ApiError(401, "Invalid or missing access_token");
		return id;
	}

	public int LtmSelf(int id)
	{
		if (LtmUser() != id) throw new ApiError(403, "This is not your account");
		return id;
	}
}
