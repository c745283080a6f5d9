// Stand-in for the game server and the LTM server: the command line start (loopback only).
using System;

public static class GameServerProgram
{
	public static int Main(string[] args)
	{
		string url = Environment.GetEnvironmentVariable("ASPNETCORE_URLS");
		int i = Array.IndexOf(args, "--urls");
		if (i >= 0 && i + 1 < args.Length) url = args[i + 1];
		if (string.IsNullOrEmpty(url)) url = "http://127.0.0.1:5080";
		url = url.Split(';')[0];
		GameServerHost host;
		try { host = GameServerHost.Start(url); }
		catch (ArgumentException e) { Console.Error.WriteLine(e.Message); return 1; }
		Console.WriteLine("Game server stand-in: GAME_SERVER_URL=" + host.GameUrl + " LTM_SERVER_URL=" + host.LtmUrl);
		host.WaitForShutdown();
		return 0;
	}
}
