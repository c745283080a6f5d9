using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// The game server stand-in, started once on a free loopback port; Server reads its address from the environment.
	public static class TestServer
	{
		/// <summary>
		/// Only one test runs at a time (parallelization is off for the assembly), so this lazy,
		/// once-per-process start needs no lock.
		/// </summary>
		static GameServerHost host;

		public static GameServerHost Host
		{
			get
			{
				if (host == null)
				{
					// the server and the HTTP stand-ins share this process's thread pool with the test: enough threads that none waits for another
					System.Threading.ThreadPool.SetMinThreads(32, 32);
					// Started once and kept for the whole run; each test gets fresh data through
					// Reseed rather than a new server.
					host = GameServerHost.Start();
					// Set after the server is up, because the URLs are only known once it has
					// picked its ports.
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
			// A new folder per test (GUID in "N" form, 32 hex digits with no dashes), so no test
			// sees files saved by another.
			dataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataPath);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
			Engine.Reset();
			server = TestServer.Host;
			// Tests change the server's data in place (ExerciseTests rewrite a mission's
			// questions), so each test starts again from the seeded state.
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
		// The button may be one of the Login panel's editor buttons ("MissionEditor", "SceneEditor").
		protected static void LogIn(string email, string password, string button = "Login")
		{
			Application.LoadLevel("Login");
			Engine.Step();
			Do("type LoginUI/Panel/LoginMenu/LoginPanel/Name " + email);
			Do("type LoginUI/Panel/LoginMenu/LoginPanel/Password " + password);
			Do("click LoginUI/Panel/LoginMenu/LoginPanel/" + button);
		}

		// Logs in and waits for the house map and the player's avatar.
		protected static GameObject GoHome(string email, string password)
		{
			LogIn(email, password);
			// RunUntil returns on timeout without failing, so GoHome returns null if the avatar
			// never appears; the Step after it gives the avatar one more frame.
			Engine.RunUntil(() => GameObject.FindGameObjectWithTag("Player") != null, 30f);
			Engine.Step();
			return GameObject.FindGameObjectWithTag("Player");
		}

		// A new player, registered and logged in by the Register popup, which starts the onboarding (mission -1).
		protected static void RegisterNewPlayer()
		{
			const string Menu = "LoginUI/Panel/LoginMenu/";
			Application.LoadLevel("Login");
			Engine.Step();
			Do("click " + Menu + "LoginPanel/Register");
			// A fresh address every run, so the registration never meets an existing account.
			Do("type " + Menu + "RegisterPanel/Name " + Guid.NewGuid().ToString("N") + "@example.com");
			Do("type " + Menu + "RegisterPanel/Password pw1234");
			Do("type " + Menu + "RegisterPanel/Password2 pw1234");
			Do("click " + Menu + "RegisterPanel/Register");
			Do("click PopUp/Yes");
			Until(() => Application.loadedLevelName == "Mission" && User.GetMissionID() == -1);
		}

		protected static void Until(Func<bool> condition, float seconds = 30f)
		{
			Engine.RunUntil(condition, seconds);
			// The condition is checked again because RunUntil also returns on timeout; only this
			// assert fails the test.
			Assert.True(condition(), "timed out");
		}

		// Found and not scaled to nothing (a hidden HUD).
		protected static bool Shown(string path) { GameObject go = GameObject.Find(path); return go != null && go.transform.lossyScale.x != 0f; }

		protected static string Label(string path)
		{
			return GameObject.Find(path).GetComponent<UILabel>().text;
		}

		protected static string Text(Component parent, string child) { return parent.transform.Find(child).GetComponent<UILabel>().text; }

		// An NGUI click on the object (or its child), then a second of game time.
		protected static void Click(Component c, string child = null)
		{
			UICamera.Notify(child == null ? c.gameObject : c.transform.Find(child).gameObject, "OnClick", null);
			Engine.Run(1f);
		}

		// The player's pointer moved onto a world point (Play's "point <x> <y>").
		protected static void Point(Vector3 world)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			// Invariant formatting keeps the decimal point a '.' whatever the machine's culture;
			// Play answers a move with text starting "pointer".
			Assert.StartsWith("pointer", Do(FormattableString.Invariant($"point {p.x} {p.y}")));
		}

		// A click in the world at the object (the game reads the mouse button and the colliders under it).
		protected static void ClickWorld(GameObject go)
		{
			Point(go.transform.position);
			Do("key Mouse0");
		}

		// The mission's speech bubble Next, pressed once the bubble has grown in (TweenScale) and can be clicked.
		protected static void NextBubble()
		{
			Until(() => Shown("Panel/MissionSpeechBubble(Clone)/Next"));
			Do("wait 0.2");
			Do("click Panel/MissionSpeechBubble(Clone)/Next");
		}

		protected static string PopUpText() { return Utils.popupInstance.GetComponent<PopUp>().messageLabel.text; }

		// A button ("Yes", "No") of the popup on top (the one shown last).
		protected static void AnswerPopUp(string button)
		{
			UICamera.Notify(Utils.popupInstance.transform.Find(button).gameObject, "OnClick", null);
			Do("wait 0.2");
		}

		// A player's profile on the server; without an id, the logged-in player's.
		protected Dictionary<string, object> Player(int id) { return server.State.Player(id); }
		protected Dictionary<string, object> Player() { return Player(User.GetPlayerID()); }

		// The logged-in player's progress in a mission on the server (null before the first).
		protected Dictionary<string, object> Progress(int mission)
		{
			// FirstOrDefault: null when the player has no progress row for that mission yet.
			return server.State.List("progress").Cast<Dictionary<string, object>>().FirstOrDefault(p => Convert.ToInt32(p["user_id"]) == User.GetPlayerID() && Convert.ToInt32(p["mission_id"]) == mission);
		}

		public virtual void Dispose()
		{
			Engine.Reset();
			// A folder that cannot be deleted is left behind rather than failing the test; only
			// IOException is caught.
			try { Directory.Delete(dataPath, true); } catch (IOException) { }
		}
	}
}
