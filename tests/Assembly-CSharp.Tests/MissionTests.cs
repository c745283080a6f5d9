/*
 * Runs the Mission scene end to end through its widgets and checks what it shows, where the camera
 * and furniture stand, and the progress the server stores for each mission. Play registers a
 * player, answers the onboarding's name step and loads the chosen mission and activity. SkipAll,
 * FromFirstRewardToEndReview and NextBubble move through exercises and dialogue. Progress(n) is
 * read from server state, so facts wait with Until for a post to land before they compare its
 * checkpoint, wrong and completed fields. CacheAudio writes clips under the file names FileCacher
 * looks up, so a mission can play its voice lines without a download.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;
using Obj = System.Collections.Generic.Dictionary<string, object>;

namespace Tests
{
	// Jobs F1-F26: the Mission scene as the login, the diary or the map start it, run against the seeded missions.
	public class MissionTests : EngineTest
	{
		/// <summary>
		/// Prefix for the onboarding form's widget paths.
		/// </summary>
		const string Form = "Panel/ActionTutorial(Clone)/";

		// A new player who has given their name in the onboarding, then starts a mission (as the diary or the map does).
		static void Play(int mission, int activity)
		{
			RegisterNewPlayer();
			// The name step must be answered before the mission loads; seeing the Sex step
			// confirms the name was accepted.
			Until(() => Shown(Form + "Name"));
			Do("type " + Form + "Name/Input Eva");
			Do("click " + Form + "Accept");
			Until(() => Shown(Form + "Sex"));
			// Mission and activity are set before LoadLevel so that the scene starts with them.
			User.SetMissionID(mission);
			User.SetActivityID(activity);
			Application.LoadLevel("Mission");
			Engine.Step();
		}

		// The player skips every question of the panel (its Skip button), which then reports to the mission.
		static void SkipAll(string panel)
		{
			Until(() => Shown(panel));
			// Allows at most ten skips and stops as soon as the panel hides, so a panel that stays
			// open fails the assert instead of looping forever.
			for (int i = 0; i < 10 && Shown(panel); i++)
				GameObject.Find(panel).SendMessage("SkipQuestion");
			Assert.False(Shown(panel));
		}

		// Mission 1 from its first reward shown: accepts the rewards and skips the exercises up to the end review.
		static void FromFirstRewardToEndReview()
		{
			// Mission 1's order: Roll and Sorting lead to the second reward, then Link leads to
			// the closing bubble.
			Do("click ExerciseReward(Clone)/Accept");
			SkipAll("AnchorRight/ExerciseRoll(Clone)");
			SkipAll("AnchorLeft/ExerciseSorting(Clone)");
			Until(() => Shown("ExerciseReward(Clone)"));
			Do("click ExerciseReward(Clone)/Accept");
			SkipAll("AnchorRight/ExerciseLink(Clone)");
			NextBubble();
			Until(() => Shown("MissionEndReview(Clone)"));
		}

		static string[] Texts(string path)
		{
			// GetComponentsInChildren without its includeInactive flag skips inactive labels and
			// returns the rest in hierarchy order.
			return GameObject.Find(path).GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
		}

		// A one-second clip already in FileCacher's cache for the url, as after an earlier download.
		static void CacheAudio(string url)
		{
			string folder = Path.Combine(Application.persistentDataPath, "Cache", "AUDIO");
			Directory.CreateDirectory(folder);
			// The cache name is the upper-case hex MD5 of the URL's UTF-8 bytes with the dashes
			// removed, followed by _1.wav.
			string hash = System.BitConverter.ToString(MD5.HashData(Encoding.UTF8.GetBytes(url))).Replace("-", "");
			// 16000 samples at 16000 Hz make one second.
			SavWav.Save(Path.Combine(folder, hash + "_1.wav"), new float[16000], 16000);
		}

		static int Int(Obj o, string key) { return System.Convert.ToInt32(o[key]); }

		[Fact]
		public void OnboardingAsksNameSexAndLanguageThenHandsOverToTheTutorial()
		{
			RegisterNewPlayer();
			Until(() => Shown(Form + "Name"));
			Transform form = GameObject.Find("Panel/ActionTutorial(Clone)").transform;
			UISprite bubble = GameObject.FindGameObjectWithTag("permanentbubbles").GetComponent<UISprite>();
			Engine.Run(0.5f);   // the form stands at the bubble's right side: its right edge less 16% of its width
			// Compared to 0 decimals; for example, a bubble 400 wide puts the form 400 * 0.34 =
			// 136 to the right of the bubble's centre.
			Assert.Equal(bubble.transform.position.x + bubble.width * (0.5f - 0.16f), form.position.x, 0);
			Assert.Equal(bubble.transform.position.y, form.position.y, 0);
			Assert.False(Shown("Btn_Exit"));
			Assert.NotNull(GameObject.Find("SceneRoot/Furniture/hostess"));
			Assert.Equal("¡Hola! Soy tu anfitriona. ¿Cómo te llamas?", Label("Panel/MissionSpeechBubble(Clone)/Message"));
			Assert.False(Shown("Panel/MissionSpeechBubble(Clone)/Next"));

			Do("click " + Form + "Accept");
			// Accept with no name typed opens a PopUp with the message.
			Assert.Equal("Debes escribir un nombre valido", Label("PopUp/Message"));
			Do("click PopUp/Yes");
			Do("type " + Form + "Name/Input Eva");
			Do("click " + Form + "Accept");
			Until(() => Shown(Form + "Sex"));
			// The accepted name is stored on the server as the nickname.
			Assert.Equal("Eva", Player()["nickname"]);
			Assert.Equal("Encantada, Eva. ¿Eres chico o chica?", Label("Panel/MissionSpeechBubble(Clone)/Message"));
			// The bubble is updated in place, so only one permanent bubble exists.
			Assert.Single(GameObject.FindGameObjectsWithTag("permanentbubbles"));

			Do("click " + Form + "Sex/Female");
			Do("click " + Form + "Accept");
			Until(() => Shown(Form + "Language"));
			Assert.Equal(1, Int(Player(), "gender"));
			// Choosing Female stores gender 1 and the appearance set 12, 22, 32, 41.
			Assert.Equal(new List<int> { 12, 22, 32, 41 }, User.GetAppareanceSet());

			Do("click " + Form + "Language/Spanish");
			Do("click " + Form + "Accept");
			Until(() => Shown("Panel/SpeechTutorialBubble(Clone)/Button"));
			Assert.Equal("Spanish", Localization.instance.currentLanguage);
			// Choosing the language removes the permanent bubble and starts the tutorial bubble.
			Assert.Empty(GameObject.FindGameObjectsWithTag("permanentbubbles"));
			Assert.Equal("Te enseño la ciudad.", Label("Panel/SpeechTutorialBubble(Clone)/Text"));

			Do("click Panel/SpeechTutorialBubble(Clone)/Button");
			Assert.False(Shown("Panel/SpeechTutorialBubble(Clone)/Button"));
			// The tutorial HUD offers only the map, where just the CoffeeShop button and tag are
			// on and the map cannot be closed.
			Assert.True(Shown("Panel/TutorialHUD/Map"));
			Assert.False(Shown("Panel/TutorialHUD/Diary"));
			Assert.Equal("Este es el mapa de la ciudad", Label("Panel/Pointer/Label"));
			Assert.True(Shown("Panel/Pointer/Bottom"));
			Assert.True(Shown("Map/MapImage/Buttons/CoffeeShop"));
			Assert.False(Shown("Map/MapImage/Buttons/Airport"));
			Assert.True(Shown("Map/MapImage/Tags/MapTagCoffeeShop"));
			Assert.False(Shown("Map/MapImage/Tags/MapTagAirport"));
			Assert.False(Shown("Map/CloseButton"));

			Do("click Map/MapImage/Buttons/CoffeeShop");
			Until(() => Application.loadedLevelName == "House");
			// Choosing the coffee shop loads House with a TutorialManager present.
			Assert.NotNull(Object.FindObjectOfType<TutorialManager>());
		}

		[Fact]
		public void MissionOneRunsItsActionsInOrderPostsProgressAtEachRewardAndEndsInTheHouse()
		{
			Play(1, 101);
			Until(() => Shown("Panel/OpenTitle(Clone)"));
			Assert.Equal("En la cafetería", Label("Panel/OpenTitle(Clone)/Title"));
			Assert.Null(Object.FindObjectOfType<Curtain>());
			// The camera is centred on cell (5, 3) at orthographic size 3.5, and no Curtain
			// remains.
			Assert.Equal(Utils.IsoCellToWorld(new[] { 5, 3 }).x, Camera.main.transform.position.x, 3);
			Assert.Equal(3.5f, Camera.main.orthographicSize, 3);
			Assert.NotNull(GameObject.Find("SceneRoot/Furniture/waiter"));
			Assert.NotNull(GameObject.Find("SceneRoot/Furniture/table"));

			Until(() => Shown("Panel/MissionSpeechBubble(Clone)/Next"));
			Do("wait 0.2");   // it grows in (TweenScale) before it can be clicked
			Assert.Equal("¡Buenos días, Eva! ¿Qué quieres tomar?", Label("Panel/MissionSpeechBubble(Clone)/Message"));
			Do("click Panel/MissionSpeechBubble(Clone)/Next");
			Assert.Contains("¿Qué pide Eva?", Texts("AnchorRight/ExerciseMultiSel(Clone)"));
			// The exercise under AnchorRight sits at local x -512.
			Assert.Equal(new Vector3(-512, 0, 0), GameObject.Find("AnchorRight/ExerciseMultiSel(Clone)").transform.localPosition);
			SkipAll("AnchorRight/ExerciseMultiSel(Clone)");

			Until(() => Shown("ExerciseReward(Clone)"));
			Assert.Equal("50", Label("ExerciseReward(Clone)/Coins"));
			// Progress for mission 1 is posted with checkpoint 50 when the first reward shows; the
			// skipped exercise leaves wrong at 2.
			Until(() => Progress(1) != null && Int(Progress(1), "checkpoint") == 50);
			Assert.Equal(2, Int(Progress(1), "wrong"));
			int coins = Int(Player(), "coins");
			Do("click ExerciseReward(Clone)/Accept");
			// Accepting the reward adds its 50 coins both on the server and in the local wallet.
			Assert.Equal(coins + 50, Int(Player(), "coins"));
			Assert.Equal(coins + 50, User.GetWallet()[0]);

			SkipAll("AnchorRight/ExerciseRoll(Clone)");
			// The exercise under AnchorLeft sits at local x +512.
			Assert.Equal(new Vector3(512, 0, 0), GameObject.Find("AnchorLeft/ExerciseSorting(Clone)").transform.localPosition);
			SkipAll("AnchorLeft/ExerciseSorting(Clone)");
			Until(() => Int(Progress(1), "checkpoint") == 100);
			Do("click ExerciseReward(Clone)/Accept");
			SkipAll("AnchorRight/ExerciseLink(Clone)");

			Until(() => Shown("Panel/MissionSpeechBubble(Clone)/Next"));
			Do("wait 0.2");   // it grows in (TweenScale) before it can be clicked
			Transform briefing = GameObject.Find("Panel/MissionBriefing").transform;
			Assert.Equal(Vector3.one, briefing.localScale);
			Assert.Equal(Vector3.zero, briefing.localPosition);
			Assert.Equal("Aquí tienes tu café. ¡Que aproveche!", Label("Panel/MissionSpeechBubble(Clone)/Message"));
			Do("click Panel/MissionSpeechBubble(Clone)/Next");
			Until(() => Shown("MissionEndReview(Clone)"));
			// The briefing, at its normal place before the end review, is moved down to y -8000
			// once the review opens.
			Assert.Equal(new Vector3(0, -8000, 0), briefing.localPosition);
			Assert.Equal(new[] { "100", "3%", "90%" }, new[] { "Coins", "Medal", "Language" }.Select(l => Label("MissionEndReview(Clone)/" + l)));
			// Experience reaches 200 once the mission is completed.
			Until(() => Int(Player(), "experience") == 200);
			Assert.True((bool)Progress(1)["completed"]);

			Do("click MissionEndReview(Clone)/Accept");
			Until(() => Application.loadedLevelName == "House");
			Assert.Equal(2, User.GetMissionID());
			// The mission id moves to 2, and coins rose by 200: the rewards 50 + 50 plus the
			// review's 100.
			Assert.Equal(coins + 200, Int(Player(), "coins"));
		}

		[Fact]
		public void TheHouseBriefsTheOpenMissionEvenAfterSettingsDeletesThePreferencesPostsItAndStartPlaysTheNextOneShown()
		{
			server.State.List("progress").RemoveAll(p => Int((Obj)p, "user_id") == 3);   // Dani has not played mission 1 yet
			GoHome("dani@example.com", "dani123");
			Do("click Panel/TopRightHUD/Btn_Settings");
			AnswerPopUp("Yes");   // deletes the preferences, the current mission saved at login with them
			// Waits for the Player-tagged object after the reload.
			Until(() => GameObject.FindGameObjectWithTag("Player") != null);
			Do("click Panel/BottomHUD/Btn_Missions");
			Until(() => Shown("MissionBriefing(Clone)"));
			Assert.Equal("En la cafetería", Label("MissionBriefing(Clone)/Name"));
			Do("click MissionBriefing(Clone)/Next");
			NextBubble();
			SkipAll("AnchorRight/ExerciseMultiSel(Clone)");
			Until(() => Shown("ExerciseReward(Clone)"));
			FromFirstRewardToEndReview();
			Until(() => (bool)Progress(1)["completed"]);
			Assert.True(Int(Progress(1), "mission_stars") > 0);
			Assert.Equal(101, Int(Progress(1), "activity_id"));
			// Nothing is posted under mission 0, even though the preferences were cleared.
			Assert.Null(Progress(0));

			Do("click MissionEndReview(Clone)/Accept");
			Until(() => Application.loadedLevelName == "House" && Shown("Panel/BottomHUD/Btn_Missions"));
			Do("click Panel/BottomHUD/Btn_Missions");
			Until(() => Shown("MissionBriefing(Clone)"));
			Assert.Equal("En el aeropuerto", Label("MissionBriefing(Clone)/Name"));
			Do("click MissionBriefing(Clone)/Start");
			Until(() => Shown("SceneRoot/Furniture/agent"));
			Assert.Equal(102, PlayerPrefs.GetInt("LastActivityID", 0));   // the mission's own activity, posted at its end
		}

		// Ana, on mission 2, plays mission 1 again from the legacy diary's briefing.
		[Fact]
		public void ReviewingAnEarlierMissionPostsItsRewardsAndItsEndToThatMission()
		{
			GoHome("ana@example.com", "ana123");
			Do("click Panel/TopRightHUD/Btn_Diary");
			Until(() => Shown("MissionDiary/Panel/Right/Info/Briefing/Start"));
			Do("click MissionDiary/Panel/Right/Info/Briefing/Start");
			NextBubble();
			SkipAll("AnchorRight/ExerciseMultiSel(Clone)");
			// The replay posts under mission 1, while mission 2 keeps its own checkpoint of 50 and
			// wrong count of 1.
			Until(() => Int(Progress(1), "checkpoint") == 50);
			Assert.Equal(2, Int(Progress(1), "wrong"));
			Assert.Equal(1, Int(Progress(2), "wrong"));
			Assert.Equal(50, Int(Progress(2), "checkpoint"));

			FromFirstRewardToEndReview();
			Until(() => Int(Progress(1), "checkpoint") == 100);
			// Finishing the replay leaves mission 2 not completed, with its checkpoint unchanged.
			Assert.False((bool)Progress(2)["completed"]);
			Assert.Equal(50, Int(Progress(2), "checkpoint"));
		}

		[Fact]
		public void MissionTwoResumesAfterItsCheckpointAndPlaysAudioTapWalkPopupAndRemoval()
		{
			// Both clips are cached, so the voice lines play without downloading.
			CacheAudio("http://media.example/audio/bienvenida.wav");
			CacheAudio("http://media.example/audio/pasaporte.wav");
			Play(2, 102);
			Until(() => Shown("SpeechBubbleScroll(Clone)/Message"));
			Assert.Equal("Bienvenida al aeropuerto. ¿Me enseña su pasaporte, por favor?", Label("SpeechBubbleScroll(Clone)/Message"));
			Assert.False(Shown("SpeechBubbleScroll(Clone)/Next"));
			Assert.False(GameObject.Find("SpeechBubbleScroll(Clone)/AudioButton").GetComponent<BoxCollider>().enabled);
			// Next and the audio button stay off while the line is spoken; Next must appear within
			// three seconds.
			Until(() => Shown("SpeechBubbleScroll(Clone)/Next"), 3f);
			Do("click SpeechBubbleScroll(Clone)/Next");

			Until(() => Shown("Panel/Interaction(Clone)"));
			Assert.Equal("permanentbubbles", GameObject.Find("Panel/ListenBubble(Clone)").tag);
			// The listen bubble is permanent, and the first voice channel holds the pasaporte
			// clip.
			Assert.Equal("pasaporte", AudioManager.Instance.AudioSources[AudioManager.AudioChannel.VOICE1].clip.name);
			Do("click Panel/Interaction(Clone)");
			Assert.True(GameObject.Find("Panel/Interaction(Clone)/Correct").GetComponent<UISprite>().enabled);
			// The first tap marks the interaction correct; the second closes it together with the
			// listen bubble.
			Do("click Panel/Interaction(Clone)");
			Assert.False(Shown("Panel/Interaction(Clone)"));
			Assert.False(Shown("Panel/ListenBubble(Clone)"));

			SkipAll("AnchorRight/ExerciseSortingLetters(Clone)");
			Until(() => Progress(2) != null && Int(Progress(2), "checkpoint") == 50);
			Do("click ExerciseReward(Clone)/Accept");
			Assert.True(Shown("AnchorRight/ExerciseMultiSelImage(Clone)"));
			// Leaving mid-mission, after checkpoint 50 was posted, returns to House.
			Do("click Btn_Exit");
			Assert.Equal("House", Application.loadedLevelName);

			Application.LoadLevel("Mission");
			// Reloading resumes at the exercise after the checkpoint, with no opening bubble and
			// no Curtain, and the camera on cell (4, 4).
			Until(() => Shown("AnchorRight/ExerciseMultiSelImage(Clone)"));
			Assert.Null(GameObject.Find("SpeechBubbleScroll(Clone)"));
			Assert.Null(Object.FindObjectOfType<Curtain>());
			Assert.NotNull(GameObject.Find("SceneRoot/Furniture/agent"));
			Assert.Equal(Utils.IsoCellToWorld(new[] { 4, 4 }).x, Camera.main.transform.position.x, 3);
			SkipAll("AnchorRight/ExerciseMultiSelImage(Clone)");
			SkipAll("AnchorLeft/ExerciseSortingWords(Clone)");
			Until(() => Int(Progress(2), "checkpoint") == 100);
			// The resumed run adds to the count, giving 3 wrong in total.
			Assert.Equal(3, Int(Progress(2), "wrong"));
			Do("click ExerciseReward(Clone)/Accept");

			Until(() => Shown("PopUp/Yes"));
			GameObject player = GameObject.Find("SceneRoot/Furniture/player");
			// The player has walked to cell (6, 2) and faces 180 degrees while the agent
			// celebrates.
			Assert.Equal(Utils.IsoCellToWorld(new[] { 6, 2 }), player.transform.position);
			Assert.Equal(180f, player.transform.localRotation.eulerAngles.y, 3);
			Animator agent = GameObject.Find("SceneRoot/Furniture/agent").GetComponentInChildren<Animator>();
			Assert.Equal((int)ExpresionsStatemachine.CELEBRATE, agent.GetInteger("ExpresionOp"));
			Assert.Equal("Embarque", Label("PopUp/Title"));
			Do("click PopUp/Yes");

			Until(() => Shown("MissionEndReview(Clone)"));
			// The agent is removed before the end review.
			Assert.Null(GameObject.Find("SceneRoot/Furniture/agent"));
			Assert.Equal(new[] { "80", "2%", "75%" }, new[] { "Coins", "Medal", "Language" }.Select(l => Label("MissionEndReview(Clone)/" + l)));
			Until(() => (bool)Progress(2)["completed"]);
		}

		[Fact]
		public void PlacesOnTheMapOfferTheFoodShopAMiniGameAndTourismLinks()
		{
			// Place 10007 is played with activity 0.
			Play(10007, 0);
			NextBubble();
			Until(() => Shown("Panel/InteractionGame(Clone)"));
			BoxCollider game = GameObject.Find("Panel/InteractionGame(Clone)").GetComponent<BoxCollider>();

			Do("click Panel/InteractionFoodShop(Clone)");
			Assert.True(Shown("Panel/FoodShopHUD"));
			// While the food shop is open, the game hotspot's collider is off.
			Assert.False(game.enabled);
			Assert.True(Shown("Panel/CoinsCount/Bar/Coins"));
			Do("click FoodShopHUD/FoodShop/Grid/Itemfilete");
			// The filete item costs 80 of the starting 500 coins.
			Assert.Equal(500 - 80, Int(Player(), "coins"));
			Do("click FoodShopHUD/FoodShop/Close");
			Assert.False(Shown("Panel/FoodShopHUD"));
			Assert.True(game.enabled);

			Do("click Panel/InteractionGame(Clone)");
			Do("click Panel/MiniGame_HangMan(Clone)/StartScreen/Play");
			Assert.Contains(Resources.Load<MiniGameHangManWords>("Minigames/Hangman/Food").words,
				w => w.definition == Label("Panel/MiniGame_HangMan(Clone)/GameScreen/Definition"));
			// While hangman is open, the game hotspot's collider is off again.
			Assert.False(game.enabled);

			Do("click Btn_Exit");
			Assert.Equal("House", Application.loadedLevelName);

			// Place 10004 offers the tourism links.
			User.SetMissionID(10004);
			Application.LoadLevel("Mission");
			NextBubble();
			Do("click Panel/InteractionTourism(Clone)");
			Assert.Equal(new[] { "University of Cambridge", "New York City" }, Texts("TourismPanel(Clone)/Window/Table"));
			Do("click TourismPanel(Clone)/Window/Table/TourismPanelEntry(Clone)#2");   // J9
			// Clicking the second entry opens its link, which the engine records in OpenedURLs.
			Assert.Equal(new[] { "http://www1.nyc.gov/" }, Engine.OpenedURLs);
			// While the tourism panel is open its own hotspot's collider is off, and closing the
			// panel turns it back on.
			Assert.False(GameObject.Find("Panel/InteractionTourism(Clone)").GetComponent<BoxCollider>().enabled);
			Do("click TourismPanel(Clone)/Window/Close");
			Assert.False(Shown("TourismPanel(Clone)"));
			Assert.True(GameObject.Find("Panel/InteractionTourism(Clone)").GetComponent<BoxCollider>().enabled);

			foreach (string place in new[] { "Shop", "Supermarket", "Cinema", "Park", "Hospital", "" })   // B5: each place's mission, and Exit to a clear House
			{
				Do("click Btn_Exit");
				Until(() => Shown("Panel/TopRightHUD/Btn_Map"));
				Assert.Null(Object.FindObjectOfType<Curtain>());
				// The empty entry stops the loop once the last Exit has been checked.
				if (place == "") break;
				Do("click Panel/TopRightHUD/Btn_Map");
				Do("click Map/MapImage/Buttons/" + place);
				Until(() => Shown("Panel/MissionSpeechBubble(Clone)/Next"));
				Assert.Null(Object.FindObjectOfType<Curtain>());
			}
		}
	}
}
