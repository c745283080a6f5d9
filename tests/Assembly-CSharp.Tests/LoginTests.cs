/*
 * Drives the Login scene through text commands and direct engine calls, then checks the labels,
 * the loaded level, the User data and the records the server keeps. xUnit builds a new instance
 * for each fact, so the constructor loads Login afresh every time. Widget paths are built by
 * joining Menu with a panel and widget name. The upload fact resets the engine, writes its
 * recordings to disk and only then loads Login again, because the uploads it checks happen when
 * the scene starts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Jobs A1-A8: the Login screen as Play starts it, against the game server stand-in.
	public class LoginTests : EngineTest
	{
		/// <summary>
		/// Prefix for every login-menu widget path; paths are joined by plain concatenation, so the
		/// trailing slash is required.
		/// </summary>
		const string Menu = "LoginUI/Panel/LoginMenu/";

		public LoginTests()
		{
			Application.LoadLevel("Login");
			// One Step after the load lets the scene start before any fact looks for its objects.
			Engine.Step();
		}

		[Fact]
		public void StartShowsTheLoginScreenWithItsLabelsAndTheS3Manager()
		{
			Assert.Equal("Login", Application.loadedLevelName);
			Assert.Equal("Login_Name", Label(Menu + "LoginPanel/Name"));
			// Transform.Find from the LoginUI root also reaches inactive children, unlike
			// GameObject.Find, so the register panel's label can be read before that panel is
			// opened.
			Assert.Equal("Register_Password_Repeat", GameObject.Find("LoginUI").transform.Find("Panel/LoginMenu/RegisterPanel/Password2").GetComponent<UILabel>().text);
			Assert.NotNull(Object.FindObjectOfType<AmazonS3Manager>());
			// Login is a button, so typing into it is refused, and Do reports the refusal as a
			// "cannot type" string instead of throwing.
			Assert.Equal("cannot type " + Menu + "LoginPanel/Login", Do("type " + Menu + "LoginPanel/Login ana"));
		}

		[Fact]
		public void LoginRoutesTheFinishedPlayerToTheHouseAndTheNewOneToMissionMinusOne()
		{
			LogIn("ana@example.com", "ana123");

			Assert.Equal("House", Application.loadedLevelName);
			// Slot 0 of the wallet holds the coins.
			Assert.Equal(2500, User.GetWallet()[0]);
			Assert.Equal("Ana", User.GetPlayerName());

			// A second login in the same fact checks the other route, a new player going to
			// Mission with mission id -1.
			LogIn("ben@example.com", "ben123");

			Assert.Equal("Mission", Application.loadedLevelName);
			Assert.Equal(-1, User.GetMissionID());
		}

		[Fact]
		public void LoginAlertsOnAnEmptyFieldAndOnAWrongPassword()
		{
			// With both fields empty the name alert is the one shown.
			LogIn("", "");
			Assert.Equal("Login_Alert_Name_Empty", Label(Menu + "AlertPanel/Label"));

			Do("type " + Menu + "LoginPanel/Name ana@example.com");
			// Typing into a field removes the alert, and GameObject.Find returns null for it.
			Assert.Null(GameObject.Find(Menu + "AlertPanel"));
			Do("click " + Menu + "LoginPanel/Login");
			Assert.Equal("Login_Alert_Password_Empty", Label(Menu + "AlertPanel/Label"));

			LogIn("ana@example.com", "wrong");
			// A wrong password leaves the player on the Login level.
			Assert.Equal("Login", Application.loadedLevelName);
			Assert.Equal("Login_Alert_Incorrect_Login", Label(Menu + "AlertPanel/Label"));
		}

		[Fact]
		public void RegisterChecksThePasswordsThenItsPopupLogsTheNewPlayerIn()
		{
			Do("click " + Menu + "LoginPanel/Register");
			Do("type " + Menu + "RegisterPanel/Name carla@example.com");
			Do("type " + Menu + "RegisterPanel/Password carla&1");
			Do("type " + Menu + "RegisterPanel/Password2 carla&2");
			Do("click " + Menu + "RegisterPanel/Register");
			Assert.Equal("Register_Alert_Password_Do_Not_Match", Label(Menu + "AlertPanel/Label"));

			// the password, symbols and all, goes in the request's body, not its address
			Do("type " + Menu + "RegisterPanel/Password2 carla&1");
			Do("click " + Menu + "RegisterPanel/Register");
			Assert.Contains(server.State.List("accounts").Cast<Dictionary<string, object>>(), a => (string)a["email"] == "carla@example.com" && (string)a["passwd"] == "carla&1");

			// After a successful registration a PopUp appears; its Yes button is clicked by
			// sending OnClick straight through UICamera.
			PopUp popup = Object.FindObjectOfType<PopUp>();
			Assert.NotNull(popup);
			UICamera.Notify(popup.transform.Find("Yes").gameObject, "OnClick", null);
			// The engine runs for up to 30 seconds until the Mission scene has loaded.
			Engine.RunUntil(() => Application.loadedLevelName == "Mission", 30f);

			Assert.Equal("Mission", Application.loadedLevelName);
			Assert.Equal(-1, User.GetMissionID());
		}

		[Fact]
		public void RecoverChecksTheFieldThenReportsTheMailSent()
		{
			Do("type " + Menu + "LoginPanel/Name nadie@example.com");
			Do("click " + Menu + "LoginPanel/Recover");
			// Recover carries the name already typed over into the recover panel's Email field.
			Assert.Equal("nadie@example.com", Label(Menu + "RecoverPanel/Email"));
			// Nothing follows the space after the path, so the field is set to an empty value.
			Do("type " + Menu + "RecoverPanel/Email ");
			Do("click " + Menu + "RecoverPanel/Recover");
			Assert.Equal("Login_Alert_Name_Or_Email_Empty", Label(Menu + "AlertPanel/Label"));
			Do("type " + Menu + "RecoverPanel/Email nadie@example.com");
			Do("click " + Menu + "RecoverPanel/Recover");
			// This first address gets the recover error; the next one is accepted.
			Assert.Equal("Login_Alert_Recover_Error", Label(Menu + "AlertPanel/Label"));

			Do("type " + Menu + "RecoverPanel/Email dani@example.com");
			Do("click " + Menu + "RecoverPanel/Recover");

			Assert.Equal("Login_Message_Recover_Success", Label(Menu + "MessagePanel/Label"));
			// On success the login panel is shown again, and the server holds a reset entry for
			// the address.
			Assert.NotNull(GameObject.Find(Menu + "LoginPanel"));
			Assert.Contains(server.State.List("password_resets").Cast<Dictionary<string, object>>(), r => (string)r["email"] == "dani@example.com");
		}

		[Fact]
		public void AfterLoginTheGlossaryAnswersByLetterMissionCategoryAndWord()
		{
			LogIn("ana@example.com", "ana123");
			DictionaryManager glossary = Singleton<DictionaryManager>.Instance;

			Assert.Contains(glossary.GetDictionaryByAlphabet("c"), w => w.word == "café");
			// Every word returned for mission 2 must list mission 2 in its own missionList.
			Assert.All(glossary.GetDictionaryByMission(2), w => Assert.Contains(2, w.missionList));
			Assert.NotEmpty(glossary.GetDictionaryByCategory("comida"));
			Assert.Equal("coffee", glossary.GetWord("café").description);
		}

		[Fact]
		public void AfterLoginTheActivityCatalogueHoldsMissionsAndTheCurrentSocialActivity()
		{
			LogIn("ana@example.com", "ana123");
			ActivityManager activities = Singleton<ActivityManager>.Instance;

			Assert.True(activities.ActivityMissionList.Count > 1);
			Assert.True(activities.GetMissionByMissionId(1).completed);
			Assert.False(activities.GetMissionByMissionId(2).completed);
			Assert.True(activities.HasPendingSocialActivities);
			Assert.Equal(201, activities.GetFirstSocial(true).activityId);
			// Activity 202 is not found as a social activity, so GetSocial returns null.
			Assert.Null(activities.GetSocial(202));
		}

		[Fact]
		public void ServerTurnsAnErrorBodyIntoTheFailureEventsText()
		{
			int status = 0;
			string text = null;
			// The handler records the status and the body; text starts as null so that RunUntil
			// can wait for the callback.
			System.Action<int, string> failed = (s, t) => { status = s; text = t; };
			Server.LTMUserLoginFailed += failed;
			try
			{
				Server.LTMUserLogin("ana@example.com", "wrong");
				Engine.RunUntil(() => text != null, 30f);
			}
			finally
			{
				// Unsubscribing in finally stops the static event from keeping this fact's handler
				// into later tests, even when the wait throws.
				Server.LTMUserLoginFailed -= failed;
			}

			Assert.Equal(401, status);
			// The body reaches the handler unchanged, trailing newline included.
			Assert.Equal("Wrong password\n", text);
		}

		[Fact]
		public void StartUploadsEachRecordingWithItsParamsAndRemovesOneWithout()
		{
			// Reset comes first, then the files, then a fresh load: the recordings must already
			// exist when Login starts.
			Engine.Reset();
			string dir = Path.Combine(Application.persistentDataPath, "practicedAudios");
			Directory.CreateDirectory(dir);
			foreach (int group in new[] { 5, 6 }) {
				SavWav.Save(Path.Combine(dir, "201_" + group + "_1_100.wav"), new float[8], 16000);
				// Each recording is a wav plus a txt with the same base name holding its JSON
				// params, with activity 201 and the group in both.
				File.WriteAllText(Path.Combine(dir, "201_" + group + "_1_100.txt"), "{\"activity_id\":201,\"group_id\":" + group + ",\"audio_length\":3}");
			}
			// A wav with no txt beside it, which the game removes without uploading.
			SavWav.Save(Path.Combine(dir, "orphan.wav"), new float[8], 16000);
			// Entries already on the server are counted so that only this fact's uploads are
			// compared.
			int reported = server.State.List("voice_audios").Count;

			Application.LoadLevel("Login");
			Engine.Step();
			// Waits until both new entries have been recorded, that is, a count above reported +
			// 1.
			Engine.RunUntil(() => server.State.List("voice_audios").Count > reported + 1, 30f);
			Do("wait 0.5");   // the server's answers reach the game, which then removes each recording

			Assert.False(File.Exists(Path.Combine(dir, "orphan.wav")));
			Assert.Empty(Directory.GetFiles(dir, "201_*"));
			Assert.Equal(2, Directory.GetFiles(Path.Combine(Application.persistentDataPath, "S3", "practiced-audios"), "201_*.wav").Length);
			List<Dictionary<string, object>> audios = server.State.List("voice_audios").Skip(reported).Cast<Dictionary<string, object>>().ToList();
			// JSON numbers come back boxed as long, hence 5L and 6L.
			Assert.Equal(new object[] { 5L, 6L }, audios.Select(a => a["group_id"]).OrderBy(g => g));
			Assert.All(audios, a => Assert.Equal(201L, a["activity_id"]));
			// The stored audio_url is the bucket address followed by the recording's own file
			// name.
			Assert.Equal("https://s3.amazonaws.com/practiced-audios/201_5_1_100.wav", audios.Single(a => (long)a["group_id"] == 5)["audio_url"]);
		}
	}
}
