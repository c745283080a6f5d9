using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// The game server stand-in, started once on a free loopback port; Server reads its address from the environment.
	public static class TestServer
	{
		static GameServerHost host;

		public static GameServerHost Host
		{
			get
			{
				if (host == null)
				{
					host = GameServerHost.Start();
					Environment.SetEnvironmentVariable("GAME_SERVER_URL", host.GameUrl);
					Environment.SetEnvironmentVariable("LTM_SERVER_URL", host.LtmUrl);
				}
				return host;
			}
		}
	}

	// Base of every test: a fresh engine, a temporary persistent-data folder and the server stand-in.
	public abstract class EngineTest : IDisposable
	{
		protected readonly string dataPath;

		protected EngineTest()
		{
			dataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataPath);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
			Engine.Reset();
			server = TestServer.Host;
			server.Reseed();
			Scenes.Hook();
		}

		protected readonly GameServerHost server;

		// The player's typed command, as Play reads it.
		protected static string Do(string command)
		{
			return Program.Command(command);
		}

		// Logs in through the Login screen as the player does; the login routes to the player's scene.
		protected static void LogIn(string email, string password)
		{
			Application.LoadLevel("Login");
			Engine.Step();
			Do("type LoginUI/Panel/LoginMenu/LoginPanel/Name " + email);
			Do("type LoginUI/Panel/LoginMenu/LoginPanel/Password " + password);
			Do("click LoginUI/Panel/LoginMenu/LoginPanel/Login");
		}

		protected static string Label(string path)
		{
			return GameObject.Find(path).GetComponent<UILabel>().text;
		}

		public virtual void Dispose()
		{
			Engine.Reset();
			try { Directory.Delete(dataPath, true); } catch (IOException) { }
		}
	}
}
