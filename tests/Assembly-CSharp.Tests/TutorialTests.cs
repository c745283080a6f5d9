/*
 * Tests drive the engine through login and scripted tutorial data, then check the popups,
 * pointers, loaded scenes and word locks that result, along with what the fake server records.
 * Each test logs a player in and waits with Until for UI objects before clicking through and
 * reading labels. Two tests replace the server's tutorial action list with hand-built actions.
 * These check where a pointer is placed and that actions whose targets are missing are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Obj = System.Collections.Generic.Dictionary<string, object>;

namespace Tests
{
	// Jobs M1-M2: the tutorial runners on the server's tutorial data. The login starts the new one (TutorialManager) for a
	// named player whose tutorial is not finished; the old one (TutorialGuide) runs where its object is when the data comes.
	public class TutorialTests : EngineTest
	{
		const string Popup = "House/Panel/PopUp/";

		/// <summary>
		/// The resume test writes a checkpoint into this record before logging in, and the login
		/// then reads it, so changes made here shape the next login.
		/// </summary>
		Obj Lola() { return Player(4); }
		/// <summary>
		/// Checkpoints are stored as boxed longs (see 9L below), and unboxing one straight to int
		/// would throw, so Convert is used instead.
		/// </summary>
		int Checkpoint() { return System.Convert.ToInt32(Lola()["tutorial_checkpoint"]); }

		[Fact]
		public void LoginRunsTheTutorialSavingCheckpointsAndFinishesItInMissionOne()
		{
			int saves = 0;
			// Counts successful checkpoint saves over the whole run.
			System.Action<string> saved = r => saves++;
			// The handler is removed in the finally block, so a later test can't keep incrementing
			// this captured counter.
			Server.setTutorialCheckpointSuccess += saved;
			try
			{
				LogIn("lola@example.com", "lola123");
				Until(() => Shown(Popup + "Message"));
				Assert.Equal("House", Application.loadedLevelName);
				Assert.Equal("Anfitriona", Label(Popup + "Title"));
				Assert.Equal("¡Bienvenido a tu casa, Lola!", Label(Popup + "Message"));
				Assert.False(Shown(Popup + "sprite_close"));
				Do("click " + Popup + "Yes");
				// Checked with no wait: the Yes click has already stored checkpoint 2 by the time
				// it returns.
				Assert.Equal(2, Checkpoint());

				Assert.Equal("¡Esta es mi casa!", Label("House/Panel/MissionSpeechBubble(Clone)/Message"));
				Do("click House/Panel/MissionSpeechBubble(Clone)/Next");
				Until(() => Shown("TutorialActionBlockInput"));
				Assert.Equal("Estas son tus monedas", Label("House/Panel/CoinsCount/Pointer/Label"));
				// the HUD's other buttons take no click until UnblockInput, which follows the pointed one
				Do("click House/Panel/CoinsCount/Bar/AddNotes");
				Assert.False(Shown("House/Panel/DollarForBills"));
				Do("click House/Panel/CoinsCount/Bar/AddCoins");
				Assert.True(Shown("House/Panel/BillForMoney"));
				Do("click House/Panel/CoinsCount/Bar/AddNotes");
				Assert.True(Shown("House/Panel/DollarForBills"));

				// the word on the bed: a click on it unlocks "cama" and opens the glossary
				Until(() => Shown("House/Panel/WordInWorld(Clone)"));
				Assert.True(Singleton<DictionaryManager>.Instance.GetWord("cama").locked);
				ClickWorld(GameObject.Find("SceneRoot/Furniture/Furniture_Cama_5"));
				Until(() => Shown(Popup + "Message"));
				Assert.False(Singleton<DictionaryManager>.Instance.GetWord("cama").locked);
				Assert.True(Singleton<DictionaryManager>.Instance.GetWord("camarero").locked);
				Assert.Contains("cama", (IEnumerable<object>)((Obj)server.State.Map("words")["4"])["unlocked"]);
				Assert.True(Shown("House/Panel/Dictionary"));
				// This one needs Until because checkpoint 9 is saved some frames after the
				// glossary opens.
				Until(() => Checkpoint() == 9);

				Assert.Equal("Completa misiones para ganar monedas y estrellas.", Label(Popup + "Message"));
				Do("click " + Popup + "Yes");
				Until(() => Shown(Popup + "Title"));
				Assert.Equal("Regalos", Label(Popup + "Title"));
				Do("click " + Popup + "Yes");
				Until(() => Application.loadedLevelName == "Mission");
				// Gives the Mission scene three seconds to settle before checking the finished
				// flag and the -1 checkpoint.
				Engine.Run(3f);

				Assert.Equal(1, User.GetMissionID());
				Assert.True(User.IsTutorialFinished());
				Assert.Equal(-1, Checkpoint());
				Assert.Equal(3, saves);
			}
			finally
			{
				Server.setTutorialCheckpointSuccess -= saved;
			}
		}

		[Fact]
		public void ATutorialResumedAtItsCheckpointReentersTheSceneAndGoesOnFromThere()
		{
			// Stored as a long to match the server's other numeric values.
			Lola()["tutorial_checkpoint"] = 9L;
			LogIn("lola@example.com", "lola123");
			Until(() => Shown(Popup + "Message"));

			Assert.Equal("House", Application.loadedLevelName);
			Assert.Equal("Información", Label(Popup + "Title"));
			Assert.Equal("Completa misiones para ganar monedas y estrellas.", Label(Popup + "Message"));
			Assert.Equal(9, Checkpoint());
		}

		[Fact]
		public void TheOldRunnerPlaysItsListWhereverItsObjectIsWhenTheTutorialDataComes()
		{
			LogIn("ana@example.com", "ana123");
			GameObject guide = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Tutorial/TutorialGuide"));
			guide.name = "TutorialGuide";
			Server.GetTutorialData();
			Until(() => Shown(Popup + "Message"));

			// The guide zooms the main camera to size 3 and centres it on iso cell (4, 4), with x
			// compared to three decimal places.
			Assert.Equal(3f, Camera.main.orthographicSize);
			Assert.Equal(Utils.IsoCellToWorld(new[] { 4, 4 }).x, Camera.main.transform.position.x, 3);
			Assert.Equal("Tutorial", Label(Popup + "Title"));
			Assert.Equal("¡Bienvenido a Language Town!", Label(Popup + "Message"));
			Do("click " + Popup + "Yes");
			Assert.Equal("Tu casa", Label("House/Panel/OpenTitle(Clone)/Title"));

			// The guide object disappears once its list is done, and one more step lets the next
			// level load.
			Until(() => !Shown("TutorialGuide"));
			Engine.Step();
			Assert.Equal("Tutorial", Application.loadedLevelName);
			// Ana's login never starts the new runner, so only the old one ran.
			Assert.Null(Object.FindObjectOfType<TutorialManager>());
		}

		[Fact]
		public void ActionsWhoseObjectOrWordIsMissingGiveUpAndTheTutorialGoesOn()
		{
			// Each action is a numeric type plus a data list. The pointer target, the object named
			// in the type 5 action and the word "unicornio" don't exist, so each of those actions
			// must give up before the closing type 7 message can show.
			server.State.Data["tutorial"] = new Obj { ["actions"] = new List<object> {
				new Obj { ["type"] = 0L, ["data"] = new List<object> { "House" } },
				new Obj { ["type"] = 4L, ["data"] = new List<object> { "Nowhere/Button", "top", "Aquí", 0L, 0L, true } },
				new Obj { ["type"] = 5L, ["data"] = new List<object> { "Nowhere" } },
				new Obj { ["type"] = 10L, ["data"] = new List<object> { "Furniture_Cama_5", "unicornio" } },
				new Obj { ["type"] = 7L, ["data"] = new List<object> { "Fin" } } } };
			LogIn("lola@example.com", "lola123");
			Until(() => Shown("TutorialActionPointer"));
			// Three seconds in, no popup has appeared, so the missing pointer target doesn't fail
			// at once.
			Engine.Run(3f);
			Assert.False(Shown(Popup + "Message"));

			// The longer timeout allows for the wait that each failing action takes before it
			// gives up.
			Until(() => Shown(Popup + "Message"), 10f);
			Assert.Equal("Fin", Label(Popup + "Message"));
			Assert.False(Shown("House/Panel/WordInWorld(Clone)"));
			Assert.False(Shown("Pointer"));
			Assert.Contains(Engine.LogErrors, e => e.Contains("Word unicornio not found"));
		}

		[Fact]
		public void APointerStandsAtItsHudTargetAndGoesOnOnlyAtAClickOnItsWorldTarget()
		{
			server.State.Data["tutorial"] = new Obj { ["actions"] = new List<object> {
				new Obj { ["type"] = 0L, ["data"] = new List<object> { "House" } },
				new Obj { ["type"] = 4L, ["data"] = new List<object> { "Portrait/CharacterGirl(Clone)", "top", "Eres tú", 0L, 0L } },
				new Obj { ["type"] = 7L, ["data"] = new List<object> { "Mira" } },
				new Obj { ["type"] = 4L, ["data"] = new List<object> { "Nevera", "top", "Tu nevera", 0L, 0L, true } },
				new Obj { ["type"] = 7L, ["data"] = new List<object> { "Fin" } } } };
			LogIn("lola@example.com", "lola123");
			Until(() => Shown(Popup + "Message"));
			// the HUD portrait's avatar is on another layer than the pointer: the pointer goes to its point on the Panel
			GameObject avatar = GameObject.Find("House/Panel/TopLeftHUD/Portrait/CharacterGirl(Clone)");
			// The avatar is seen by the main camera: its world point goes to the viewport and back
			// through the UI camera to get the pointer's world point.
			Vector3 at = UICamera.currentCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(avatar.transform.position));
			// Only x and y are compared because the two cameras' depths differ.
			Assert.Equal(new Vector2(at.x, at.y), (Vector2)GameObject.Find("Pointer").transform.position);

			// Adds a furniture tile at runtime, which the test later clicks as the pointer's world
			// target.
			GameObject fridge = SceneManager.Instance.AddTileToLayer("furniture", 2, 0, 0, 3, 3, 0, "Furniture", false);
			Do("click " + Popup + "Yes");
			Until(() => Label("Pointer/Label") == "Tu nevera");
			Do("point House/Panel/TopRightHUD/Btn_Map");   // the HUD's buttons, not the fridge
			// A mouse press over a HUD button must not count as the world click.
			Do("key Mouse0");
			Do("wait 2");
			Assert.False(Shown(Popup + "Message"));
			ClickWorld(fridge);
			Until(() => Shown(Popup + "Message"));
			Assert.Equal("Fin", Label(Popup + "Message"));
		}
	}
}
