/*
 * Tests the mission diary HUD, the legacy diary scene and the mission briefing from the House, for
 * one player brought home and given half a second in the constructor. Each test drives the UI
 * through Do commands and Click. It then reads labels, shown objects, sprite names, opened URLs,
 * the server's progress and tincan records, and the MissionData cached in PlayerPrefs. D, M and L
 * are the path prefixes of the diary HUD, its open mission page and the legacy diary panel.
 * OpenMission, OpenLegacyDiary and SolveSorting are the shared steps the tests build on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Jobs E1-E15: the mission diary HUD opened from the House HUD, the legacy diary scene and the mission briefing, as Ana.
	public class DiaryTests : EngineTest
	{
		const string D = "Panel/MissionDiary/MissionDiaryHUD/";
		const string M = D + "Mission/";
		const string L = "MissionDiary/Panel/";

		/// <summary>
		/// xUnit makes a new instance for each test, so every test starts from this same sign-in
		/// and half-second wait.
		/// </summary>
		public DiaryTests()
		{
			GoHome("ana@example.com", "ana123");
			Do("wait 0.5");
		}

		static void OpenMission(string card)
		{
			// Opens the diary HUD, then the mission card named by its grid name, such as
			// 000Mission000.
			Do("click Panel/TopRightHUD/Btn_MissionDiary");
			Do("click " + D + "Base/Missions/" + card);
		}

		// The legacy diary scene from the House HUD, at the card of the mission (0 the first).
		static void OpenLegacyDiary(int card)
		{
			Do("click Panel/TopRightHUD/Btn_Diary");
			// Waits up to 30 seconds for the legacy scene's mission list to be shown.
			Engine.RunUntil(() => Shown(L + "Left/Missions"), 30f);
			// Card 0 needs no click: the list opens on its first mission, as the legacy tests read
			// that mission's name without choosing it.
			if (card > 0) Click(GameObject.Find(L + "Left/Missions").transform.GetChild(card));
		}

		// Taps the sentence's words in order, validates and goes on, as the player solves a sorting exercise.
		static void SolveSorting(ExerciseSorting exercise, string sentence)
		{
			Transform pool = exercise.transform.Find("Exercise/WordsPool");
			// The sentence is upper-cased and split on spaces, so "Me pone un café por favor"
			// gives six taps, ME through FAVOR. For each word, only entries with that text and an
			// active Background are candidates. First throws when none is left, which fails the
			// test.
			foreach (string word in sentence.ToUpper().Split(' '))
				Click(pool.GetComponentsInChildren<ExerciseSortingEntry>().First(e => e.Text == word && e.transform.Find("Background").gameObject.activeSelf).transform.Find("Background"));
			// Validate must come before Next for the answer to count.
			Click(exercise.transform.Find("ValidateButton"));
			Click(exercise.transform.Find("NextExButton"));
		}

		[Fact]
		public void TheDiaryShowsLevelStarsMissionCardsAndTheLmsButtons()
		{
			// Before the diary is opened, its button carries the New badge.
			Assert.True(Shown("Panel/TopRightHUD/Btn_MissionDiary/New"));
			Do("click Panel/TopRightHUD/Btn_MissionDiary");

			Assert.Equal("A2", Label(D + "Base/Level"));
			// The three star labels read 0, 0 and 3, joined here as "003".
			Assert.Equal("003", Label(D + "Base/Stars/0") + Label(D + "Base/Stars/1") + Label(D + "Base/Stars/2"));
			Assert.Equal("Mission_Diary_Mission 1", Label(D + "Base/Missions/000Mission000/Title"));
			Assert.Equal("Ana pide un café con leche.", Label(D + "Base/Missions/000Mission000/Subtitle"));
			// The first card has star On2 shown and Off3 shown; after its dictionary star is
			// earned, On3 shows too.
			Assert.True(Shown(D + "Base/Missions/000Mission000/Stars/On2"));
			Assert.True(Shown(D + "Base/Missions/000Mission000/Stars/Off3"));
			Assert.Equal("mission_icon_airport", GameObject.Find(D + "Base/Missions/001Mission001/Icon").GetComponent<UISprite>().spriteName);
			// The card 000Mission002 is locked: lock icon and no stars.
			Assert.Equal("mission_icon_lock", GameObject.Find(D + "Base/Missions/000Mission002/Icon").GetComponent<UISprite>().spriteName);
			Assert.False(Shown(D + "Base/Missions/000Mission002/Stars"));
			Assert.True(Shown(D + "Base/Social/New"));
			Assert.Equal("Mission_Diary_Elearning_Platform_Score 7.5", Label(D + "Base/Elearning/Subtitle"));

			Do("click " + D + "Base/Elearning");
			Do("click " + D + "Base/Voice");
			// Each LMS button opens its URL; both are recorded in click order.
			Assert.Equal(new[] { "http://lms.example/work/7/1", "http://lms.example/voice/7/1" }, Engine.OpenedURLs);

			// A locked card does not open: Base stays shown, and Buy Course opens the course panel
			// instead.
			Do("click " + D + "Base/Missions/000Mission002");
			Assert.True(Shown(D + "Base"));
			Do("click " + D + "Base/BuyCourse");
			Assert.True(Shown("Panel/BuyCoursePanel"));
			Do("click " + D + "Close");
			Assert.False(Shown("Panel/MissionDiary"));
		}

		[Fact]
		public void TheRewardsTabChecksTheRewardsTheStarsPayFor()
		{
			Do("click Panel/TopRightHUD/Btn_MissionDiary");
			Do("click " + D + "Base/Gifts");

			Assert.False(Shown(D + "Base"));
			// The player has 3 stars, so the first reward at 3 stars is checked and the second at
			// 6 is not.
			Assert.Equal("3", Label(D + "Rewards/Stars/2"));
			Assert.Equal("3", Label(D + "Rewards/Reward0/starsNumber"));
			Assert.True(Shown(D + "Rewards/Reward0/check"));
			Assert.Equal("shirt_gamer", GameObject.Find(D + "Rewards/Reward0/rewardSprite").GetComponent<UISprite>().spriteName);
			Assert.Equal("6", Label(D + "Rewards/Reward1/starsNumber"));
			Assert.False(Shown(D + "Rewards/Reward1/check"));

			Do("click " + D + "Rewards/Back");
			Assert.True(Shown(D + "Base"));
		}

		[Fact]
		public void AMissionOpensOnItsMainTabAndSwitchesTabsWhileAnUnplayedOneStaysLocked()
		{
			OpenMission("000Mission000");

			Assert.False(Shown(D + "Base"));
			Assert.Equal("Mission_Diary_Mission 1", Label(M + "Title"));
			// Main, exercises and dictionary stars read 3, 0 and 0.
			Assert.Equal("300", Label(M + "MainStars") + Label(M + "ExercisesStars") + Label(M + "DictionaryStars"));
			Assert.Equal("Pedir un café", Label(M + "Main/Table/Objectives"));
			// A tab button shows its panel, hides Main and marks the button as selected.
			Do("click " + M + "Buttons/Theory");
			Assert.True(Shown(M + "Theory"));
			Assert.False(Shown(M + "Main"));
			Assert.True(Shown(M + "Buttons/TheorySelected"));

			// All goes back to the list; the second mission opens on Main with its exercises tab
			// locked.
			Do("click " + M + "All");
			Do("click " + D + "Base/Missions/001Mission001");
			Assert.Equal("Mission_Diary_Mission 2", Label(M + "Title"));
			Assert.True(Shown(M + "Main"));
			Assert.True(Shown(M + "Buttons/ExercisesLocked"));
			Assert.False(Shown(M + "Buttons/Exercises"));
		}

		[Fact]
		public void PlayStartsTheMissionScene()
		{
			OpenMission("000Mission000");
			Do("click " + M + "Main/Play");

			// Play loads the Mission scene with mission 1 and activity 101 selected.
			Assert.Equal("Mission", Application.loadedLevelName);
			Assert.Equal(1, User.GetMissionID());
			Assert.Equal(101, User.GetActivityID());
		}

		[Fact]
		public void FinishingTheOpenExerciseMarksItDoneAndOpensTheNext()
		{
			OpenMission("000Mission000");
			Do("click " + M + "Buttons/Exercises");
			Transform grid = GameObject.Find(M + "Exercises/Grid").transform;
			// Before playing, 001Exercise001 is completed and 000Exercise003 is locked.
			Assert.True(grid.Find("001Exercise001/Completed").gameObject.activeSelf);
			Assert.True(grid.Find("000Exercise003/Locked").gameObject.activeSelf);

			ExerciseSorting sorting = GameObject.Find(M + "Exercises").GetComponentInChildren<ExerciseSorting>();
			Click(sorting.transform.Find("StartButton"));
			// Solving the sorting exercise records id 9 as done on the server, completes
			// 002Exercise002, unlocks 000Exercise003 and brings up the next exercise, a link.
			SolveSorting(sorting, "Me pone un café por favor");

			Assert.Contains(9L, (List<object>)Progress(1)["done"]);
			Assert.True(grid.Find("002Exercise002/Completed").gameObject.activeSelf);
			Assert.False(grid.Find("000Exercise003/Locked").gameObject.activeSelf);
			Assert.NotNull(GameObject.Find(M + "Exercises").GetComponentInChildren<ExerciseLink>());
			// The exercises star stays 0 after this exercise.
			Assert.Equal(0L, Progress(1)["exercises_stars"]);
		}

		[Fact]
		public void PractisingTheMissionsLastWordEarnsItsDictionaryStar()
		{
			OpenMission("000Mission000");
			Do("click " + M + "Buttons/Dictionary");
			Assert.Equal("Mission_Diary_Dictionary_Of_Mission 1", Label(M + "Dictionary/Subtitle"));
			Assert.False(Shown(M + "Dictionary/Stars/On0"));

			// Practising the first word shows its translation, lights dictionary star On0 and
			// writes 1 both to the label and to the server.
			Do("click " + M + "Dictionary/Words/000Word0000");

			Assert.Equal("sugar", Label(M + "Dictionary/Description"));
			Assert.True(Shown(M + "Dictionary/Stars/On0"));
			Assert.Equal("1", Label(M + "DictionaryStars"));
			Assert.Equal(1L, Progress(1)["dictionary_stars"]);
			Do("click " + M + "All");
			// Back on the list, the card's third star is now lit, where Off3 was shown before.
			Assert.True(Shown(D + "Base/Missions/000Mission000/Stars/On3"));
		}

		[Fact]
		public void TheTheoryTabLaysOutTitleTextAndTableAndReportsTheReading()
		{
			// Counts the tincans already stored, so only those posted by this test are read below.
			int before = server.State.List("tincans").Count;
			OpenMission("000Mission000");
			Do("click " + M + "Buttons/Theory");

			UILabel[] labels = GameObject.Find(M + "Theory/Scroll/Table").GetComponentsInChildren<UILabel>();
			Assert.Equal("Pedir en una cafetería", labels[0].text);
			// The first label is the title at size 80; Skip(2) passes it and the label after it,
			// and the rest must be exactly these six table cells in order.
			Assert.Equal(80, labels[0].fontSize);
			Assert.Equal(new[] { "quiero", "I want", "quieres", "you want", "quiere", "he / she wants" }, labels.Skip(2).Select(l => l.text));
			// Three tables of the theory layout have two columns.
			Assert.Equal(3, GameObject.Find(M + "Theory/Scroll/Table").GetComponentsInChildren<UITable>().Count(t => t.columns == 2));

			Do("click " + M + "Buttons/Main");
			// Each verb id is cut to its last path segment and the three are sorted; opening and
			// leaving Theory must post exactly these three.
			List<string> verbs = server.State.List("tincans").Skip(before).Cast<IDictionary>().Select(t => (string)((IDictionary)t["verb"])["id"]).ToList();
			// attempted and read are posted in the same frame and may arrive in either order
			Assert.Equal(new[] { "attemped", "readtheory", "terminated" }, verbs.Select(v => v.Substring(v.LastIndexOf('/') + 1)).OrderBy(v => v));
		}

		[Fact]
		public void SavingTheReflectionPostsItAndConfirms()
		{
			OpenMission("000Mission000");
			Do("click " + M + "Buttons/Reflection");
			// The reflection field starts with the text already saved on the server.
			Assert.Equal("Aprendí a pedir un café.", Label(M + "Reflection/Input/Label"));

			Do("type " + M + "Reflection/Input Ya sé pedir un café con leche.");
			Assert.Equal("Ya sé pedir un café con leche.", Label(M + "Reflection/Input/Label"));
			Do("click " + M + "Reflection/Save");

			// Save writes the typed text to the server progress and shows a PopUp with the success
			// text.
			Assert.Equal("Ya sé pedir un café con leche.", Progress(1)["reflection"]);
			PopUp popup = Object.FindObjectOfType<PopUp>();
			Assert.NotNull(popup);
			Assert.Contains(popup.GetComponentsInChildren<UILabel>(), l => l.text == "Mission_Diary_Reflection_Success");
		}

		[Fact]
		public void TheVoiceTabOpensTheLmsVoiceActivityOfTheMission()
		{
			OpenMission("000Mission000");
			Do("click " + M + "Buttons/Voice");
			Do("click " + M + "Voice/Open");

			// The voice URL seen in the first test, with the mission id parameter appended.
			Assert.Equal("http://lms.example/voice/7/1&mission_id=1", Engine.OpenedURLs.Last());
		}

		[Fact]
		public void TheLegacyDiaryListsTheMissionsAndCachesThemInPlayerPrefs()
		{
			OpenLegacyDiary(0);
			Do("wait 0.5");

			// Three mission cards, 1/40 in the count and 5 stars. The NGUI colour codes in the
			// exercise count show 2 done of 4, each number in its own colour, and the list is
			// cached under Mission_0.
			Assert.Equal(3, GameObject.Find(L + "Left/Missions").transform.childCount);
			Assert.Equal("1/40", Label(L + "Left/Count"));
			Assert.Equal("5", Label(L + "Left/Stars"));
			Assert.Equal("En la cafetería", Label(L + "Right/Info/Briefing/Name"));
			Assert.Equal("[ffffff]2[-][7f9f8e]/4[-]", Label(L + "Right/Info/Exercises/Count"));
			Assert.True(PlayerPrefs.HasKey("Mission_0"));

			// The second card shows the airport mission with 0 of 3 exercises.
			Click(GameObject.Find(L + "Left/Missions").transform.GetChild(1));
			Assert.Equal("En el aeropuerto", Label(L + "Right/Info/Briefing/Name"));
			Assert.Equal("[ffffff]0[-][7f9f8e]/3[-]", Label(L + "Right/Info/Exercises/Count"));

			Do("click " + L + "Right/Info/Dictionary");
			Assert.True(Shown(L + "Glossary/DictionaryHUD/Mission"));
		}

		[Fact]
		public void TheLegacyExercisesPanelRunsTheOpenExerciseAndKeepsItsProgress()
		{
			OpenLegacyDiary(0);
			Do("click " + L + "Right/Info/Exercises");
			Transform grid = GameObject.Find(L + "Right/Exercises/List/Grid").transform;
			// Four exercises; the fourth has its collider disabled, so it cannot be opened yet.
			Assert.Equal(4, grid.childCount);
			Assert.False(grid.GetChild(3).GetComponent<BoxCollider>().enabled);

			Click(grid.GetChild(2));
			SolveSorting(GameObject.Find(L + "Right/Exercises/Container").GetComponentInChildren<ExerciseSorting>(), "Me pone un café por favor");

			// In these lists 2 marks a done exercise, 1 the one now open and 0 one still locked,
			// as the assertions in the other legacy tests agree: solving card 2 marks it 2 and
			// opens card 3 with 1.
			Assert.Equal(2, PlayerPrefsSerializer.Load<MissionData>("Mission_0").exercisesData[2].status);
			Assert.Equal(1, PlayerPrefsSerializer.Load<MissionData>("Mission_0").exercisesData[3].status);
			Assert.NotNull(GameObject.Find(L + "Right/Exercises/Container").GetComponentInChildren<ExerciseLink>());
		}

		// Mission 1 without exercises; in mission 2 the letters and picture exercises are done, the phrase one open.
		[Fact]
		public void TheLegacyDiaryShowsAMissionWithoutExercisesAndListsPictureAndPhraseExercises()
		{
			((List<object>)server.State.Mission(1)["actions"]).RemoveAll(a => State.ExerciseTypes.Contains(System.Convert.ToInt32(((IDictionary)a)["type"])));
			// Marks ids 7 and 9 as done in the second mission's progress, which the sprites below
			// show as the two off icons.
			server.State.Progress(1, 7, 2, false)["done"] = new List<object> { 7L, 9L };
			OpenLegacyDiary(0);
			Assert.Equal("En la cafetería", Label(L + "Right/Info/Briefing/Name"));
			// With its exercise actions removed, the first mission counts 0 of 0.
			Assert.Equal("[ffffff]0[-][7f9f8e]/0[-]", Label(L + "Right/Info/Exercises/Count"));

			Click(GameObject.Find(L + "Left/Missions").transform.GetChild(1));
			Do("click " + L + "Right/Info/Exercises");
			Transform grid = GameObject.Find(L + "Right/Exercises/List/Grid").transform;
			Assert.Equal(new[] { "hud_exercises_ordena_icon_off", "hud_exercises_select_icon_off", "hud_exercises_ordena_icon_on" },
				grid.Cast<Transform>().Select(e => e.Find("Type").GetComponent<UISprite>().spriteName));
		}

		// Mission 1's first exercise, done, played again from the exercises list (the diary opened anew each time): the next
		// done one stays done, and with one exercise still to do the exercises star is not earned.
		[Fact]
		public void ReplayingADoneLegacyExerciseKeepsTheNextDoneAndTheStarForAllDone()
		{
			// Plays one card of the first mission: card 2 is the sorting exercise, any other the
			// multiple choice answered with "Un café con leche". It then leaves through Back and
			// the briefing's Close, waits for the House and reopens the diary, so each play reads
			// the cache anew.
			System.Action<int> play = card => {
				Do("click " + L + "Right/Info/Exercises");
				Click(GameObject.Find(L + "Right/Exercises/List/Grid").transform.GetChild(card));
				if (card == 2)
					SolveSorting(GameObject.Find(L + "Right/Exercises/Container").GetComponentInChildren<ExerciseSorting>(), "Me pone un café por favor");
				else
				{
					ExerciseMultiSel multi = GameObject.Find(L + "Right/Exercises/Container").GetComponentInChildren<ExerciseMultiSel>();
					Click(multi.transform.Find("Options").Cast<Transform>().First(o => o.gameObject.activeSelf && o.Find("label").GetComponent<UILabel>().text == "Un café con leche"));
					Click(multi.transform.Find("NextExButton"));
				}
				Do("click " + L + "Right/Exercises/Back");
				Do("click " + L + "Right/Info/Briefing/Close");
				Until(() => Application.loadedLevelName == "House" && Shown("Panel/TopRightHUD/Btn_Diary"));
				OpenLegacyDiary(0);
			};
			OpenLegacyDiary(0);
			play(0);
			// Replaying done card 0 leaves the statuses at 2, 2, 1, 0.
			Assert.Equal(new[] { 2, 2, 1, 0 }, PlayerPrefsSerializer.Load<MissionData>("Mission_0").exercisesData.Select(e => e.status));

			play(2);
			play(0);
			MissionData saved = PlayerPrefsSerializer.Load<MissionData>("Mission_0");
			// After card 2 and card 0 again, 2, 2, 2, 1: card 2 is done, card 3 opens, and the
			// already done card 1 stays 2.
			Assert.Equal(new[] { 2, 2, 2, 1 }, saved.exercisesData.Select(e => e.status));
			Assert.Equal(0, saved.starExercises);
		}

		// A new device (no PlayerPrefs cache): Ana's saved reflection and understood theory of mission 1 come from the server as done.
		[Fact]
		public void TheLegacyDiaryShowsTheStoredReflectionAndTheoryAsDoneOnANewDevice()
		{
			OpenLegacyDiary(0);
			// With no PlayerPrefs cache, the counts come from the server: 3 of 3 theory items and
			// 1 of 1 reflection.
			Assert.Equal("[ffffff]3[-][7f9f8e]/3[-]", Label(L + "Right/Info/Theory/Count"));
			Assert.Equal("[ffffff]1[-][7f9f8e]/1[-]", Label(L + "Right/Info/Reflexion/Count"));

			Do("click " + L + "Right/Info/Reflexion");
			// Inside the panel the same progress uses the panel's two colours.
			Assert.Equal("[6b6956]1[-][b4ac6e]/1[-]", Label(L + "Right/Reflexion/Progress"));
			Assert.Equal("Aprendí a pedir un café.", Label(L + "Right/Reflexion/Input/Label"));
			Do("click " + L + "Right/Reflexion/Back");
			Do("click " + L + "Right/Info/Theory");
			Assert.Equal("[6b6956]3[-][b4ac6e]/3[-]", Label(L + "Right/Theory/Progress"));
			Assert.Equal("", Label(L + "Right/Theory/Text"));   // the last item, mission 1's table, has no text for this panel
		}

		[Fact]
		public void TheLegacyReflexionSavesTheAnswerAndItsStarLocally()
		{
			// Card 1 is the second mission; its data is kept under Mission_1.
			OpenLegacyDiary(1);
			Do("click " + L + "Right/Info/Reflexion");
			Assert.Equal("Embarcar en el avión", Label(L + "Right/Reflexion/Description"));
			Assert.Equal("[6b6956]0[-][b4ac6e]/1[-]", Label(L + "Right/Reflexion/Progress"));
			Do("click " + L + "Right/Reflexion/Save");   // nothing typed yet: the reflection stays to do
			Click(GameObject.Find(L + "Left/Missions").transform.GetChild(1));
			// Reopening the mission after the empty save still counts 0 of 1.
			Assert.Equal("[ffffff]0[-][7f9f8e]/1[-]", Label(L + "Right/Info/Reflexion/Count"));
			Do("click " + L + "Right/Info/Reflexion");

			Do("type " + L + "Right/Reflexion/Input Ahora sé embarcar.");
			Do("click " + L + "Right/Reflexion/Save");

			Assert.Equal("[6b6956]1[-][b4ac6e]/1[-]", Label(L + "Right/Reflexion/Progress"));
			MissionData saved = PlayerPrefsSerializer.Load<MissionData>("Mission_1");
			// The typed text is stored as the redaction of the first reflexion entry, and the
			// reflexion star is set to 1.
			Assert.Equal("Ahora sé embarcar.", ((IDictionary)saved.reflexionData[0])["redaction"]);
			Assert.Equal(1, saved.starReflexion);
		}

		[Fact]
		public void TheLegacyTheoryStepsThroughItsItemsToTheStar()
		{
			OpenLegacyDiary(1);
			Do("click " + L + "Right/Info/Theory");
			Assert.Equal("Preguntar por un lugar", Label(L + "Right/Theory/Text"));
			// The second mission has two theory items, none understood yet.
			Assert.Equal("[6b6956]0[-][b4ac6e]/2[-]", Label(L + "Right/Theory/Progress"));

			Do("click " + L + "Right/Theory/Understand");
			Assert.StartsWith("«¿Dónde está", Label(L + "Right/Theory/Text"));
			// A second Understand on the last item keeps its text; the item count reaches 2 of 2.
			Do("click " + L + "Right/Theory/Understand");
			Assert.StartsWith("«¿Dónde está", Label(L + "Right/Theory/Text"));

			// Understanding every item lights the star sprite and saves starTheory as 1.
			Assert.Equal("diary_star_on", GameObject.Find(L + "Right/Theory/Star").GetComponent<UISprite>().spriteName);
			Assert.Equal(1, PlayerPrefsSerializer.Load<MissionData>("Mission_1").starTheory);
			Do("click " + L + "Right/Theory/Back");
			Click(GameObject.Find(L + "Left/Missions").transform.GetChild(1));
			Assert.Equal("[ffffff]2[-][7f9f8e]/2[-]", Label(L + "Right/Info/Theory/Count"));
		}

		[Fact]
		public void TheBriefingShowsTheNextMissionAndStartsItOrCloses()
		{
			Do("click Panel/BottomHUD/Btn_Missions");
			MissionBriefing briefing = Object.FindObjectOfType<MissionBriefing>();
			// The briefing offers the next mission, the airport one; its description keeps the
			// [avatar] placeholder as is.
			Assert.Equal("En el aeropuerto", briefing.missionNameLabel.text);
			Assert.Equal("[avatar] viaja a Londres.", briefing.missionDescriptionTable.GetComponentInChildren<UILabel>().text);

			Click(briefing.transform.Find("Close"));
			// Close removes the briefing; opened again, Next loads the Mission scene within ten
			// seconds.
			Assert.Null(Object.FindObjectOfType<MissionBriefing>());
			Do("click Panel/BottomHUD/Btn_Missions");
			Click(Object.FindObjectOfType<MissionBriefing>().transform.Find("Next"));
			Engine.RunUntil(() => Application.loadedLevelName == "Mission", 10f);
			Assert.Equal("Mission", Application.loadedLevelName);
		}

		[Fact]
		public void ClosingTheLegacyDiarysBriefingGoesBackToTheHouse()
		{
			OpenLegacyDiary(0);
			// Closing the legacy diary's briefing leads back to the House scene within ten
			// seconds.
			Do("click " + L + "Right/Info/Briefing/Close");
			Engine.RunUntil(() => Application.loadedLevelName == "House", 10f);
			Assert.Equal("House", Application.loadedLevelName);
		}
	}
}
