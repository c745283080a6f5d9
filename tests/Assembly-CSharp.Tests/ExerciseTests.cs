using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Jobs G1-G7: each exercise panel placed as its mission action places it (prefab instantiated, Init with the
	// questions built from the mission's action as the server serves it), played through its buttons.
	public class ExerciseTests : EngineTest
	{
		// What a finished panel sends its listener (in a mission: MissionAction.OnFinishExercise).
		class Listener : MonoBehaviour
		{
			/// <summary>
			/// Stays null until a panel reports, which AssertFinished depends on; a test that
			/// places a second panel clears it to null first.
			/// </summary>
			public MissionAction.FinishExerciseResult Result;
			/// <summary>
			/// Nothing in this file calls this private method; it is reached by name as a Unity
			/// message on the GameObject handed to Init.
			/// </summary>
			void OnFinishExercise(MissionAction.FinishExerciseResult result) { Result = result; }
		}

		/// <summary>
		/// xUnit builds a new class instance for each fact, so every test gets its own listener
		/// object.
		/// </summary>
		readonly Listener listener;

		public ExerciseTests()
		{
			GoHome("ana@example.com", "ana123");
			// One second of game time lets the House scene settle before any panel is placed over
			// it.
			Engine.Run(1f);
			listener = new GameObject("Action").AddComponent<Listener>();
		}

		// The questions of a mission's exercise action, as MissionActionExercise* builds them from Server.GetMissionData.
		static List<ExerciseData> Questions(int mission, int type)
		{
			string json = null;
			Action<string> got = r => json = r;
			// The event is static, so the handler is removed after the loop; otherwise a later
			// test's mission request would still write into this closure.
			Server.getMissionSuccess += got;
			// The loop makes at most 20 calls, each waiting up to one second of game time, and
			// stops as soon as the handler has set json.
			for (int i = 0; i < 20 && json == null; i++)     // a guarded call is dropped while the scene's own requests are in flight
			{
				Server.GetMissionData(mission);
				Engine.RunUntil(() => json != null, 1f);
			}
			Server.getMissionSuccess -= got;
			// MiniJSON returns JSON objects as dictionaries and arrays as lists, hence these
			// casts.
			IList actions = (IList)((IDictionary)MiniJSON.Json.Deserialize(json))["actions"];
			// Convert.ToInt32 is needed because MiniJSON gives integers as long. First takes the
			// mission's first action of that type and throws if there is none.
			IDictionary action = actions.Cast<IDictionary>().First(a => Convert.ToInt32(a["type"]) == type);
			// Type 1 (the roll) keeps its words under "rolls" and every other type keeps them
			// under "options". Every question gets status 1, and the image is optional.
			return ((IList)action["data"]).Cast<IDictionary>().Select(q => new ExerciseData {
				type = type, status = 1, title = (string)q["title"], data = (IList)q[type == 1 ? "rolls" : "options"],
				audio = (string)q["audio"], image = q.Contains("image") ? (string)q["image"] : null,
				showinstructions = Convert.ToBoolean(q["showInstructions"]), instructions = (string)q["instructions"] }).ToList();
		}

		// Instantiates the panel's prefab and starts it as the mission action does (not integrated, no icons).
		T Place<T>(string prefab, int mission, int type) where T : MonoBehaviour
		{
			List<ExerciseData> q = Questions(mission, type);
			GameObject panel = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Mission/" + prefab), Vector3.zero, Quaternion.identity);
			T exercise = panel.GetComponent<T>();
			// Init is looked up by name, so one generic helper covers every panel type. The first
			// question's showInstructions decides the instructions, so at least one question must
			// be served. The single Step lets the prefab's own start-up code run.
			exercise.GetType().GetMethod("Init").Invoke(exercise, new object[] { q, listener.gameObject, q[0].showinstructions, false, "", "", "" });
			Engine.Step();
			return exercise;
		}

		// The questions of a mission's exercise action as the server holds them, for a test to change.
		IList ServerQuestions(int mission, int type)
		{
			return (IList)((IList)server.State.Mission(mission)["actions"]).Cast<IDictionary>().First(a => Convert.ToInt32(a["type"]) == type)["data"];
		}

		static Dictionary<string, object> Question(string title, params object[] options)
		{
			// Question(title) with no options yields an empty option list; the too-few-options
			// test uses that case.
			return new Dictionary<string, object> { ["title"] = title, ["options"] = options.ToList(), ["audio"] = "", ["image"] = "", ["showInstructions"] = true, ["instructions"] = "" };
		}

		/// <summary>
		/// A missing child reads as not shown instead of throwing. activeInHierarchy makes a child
		/// under a hidden parent count as hidden.
		/// </summary>
		static bool Shown(Component panel, string child) { Transform t = panel.transform.Find(child); return t != null && t.gameObject.activeInHierarchy; }
		/// <summary>
		/// Enumerating a Transform yields only its direct children in sibling order, so answer
		/// order can be read from the array.
		/// </summary>
		static Transform[] Children(Component panel, string child) { return panel.transform.Find(child).Cast<Transform>().ToArray(); }

		void AssertFinished(Component panel, int correct, int incorrect, bool perfect)
		{
			// Unity's overloaded == makes a destroyed component equal null, so this checks that
			// the panel removed itself when it finished.
			Assert.True(panel == null);
			Assert.NotNull(listener.Result);
			// The three counts are compared as one array so a failure shows all of them at once.
			Assert.Equal(new object[] { correct, incorrect, perfect }, new object[] { listener.Result.correctAnswerCount, listener.Result.incorrectAnswerCount, listener.Result.donePerfectly });
		}

		// The shown option (or tile, letter, answer) under a panel's container whose label reads text.
		static Transform Find(Component panel, string container, string label, string text)
		{
			// Only active slots with an active, enabled label match, so hidden pool slots that
			// still hold old text are skipped. First throws if none reads text.
			return Children(panel, container).First(t => t.gameObject.activeInHierarchy && t.Find(label).gameObject.activeInHierarchy
				&& t.Find(label).GetComponent<UILabel>().enabled && t.Find(label).GetComponent<UILabel>().text == text);
		}

		static string[] Texts(Component panel, string container, string label)
		{
			return Children(panel, container).Where(t => t.Find(label).gameObject.activeInHierarchy && t.Find(label).GetComponent<UILabel>().enabled)
				.Select(t => t.Find(label).GetComponent<UILabel>().text).ToArray();
		}

		// The word a roll shows in its middle row.
		static string Middle(Transform roll)
		{
			// The middle row is the label whose local y is within 1 of zero.
			return roll.GetComponentsInChildren<UILabel>().First(l => Mathf.Abs(l.transform.localPosition.y) < 1f).text;
		}

		static void Turn(Transform roll, string word)
		{
			// Before each press it checks the middle word, so five positions are tried (the start
			// plus four presses). The assert then fails if the word never came up.
			for (int i = 0; i < 4 && Middle(roll) != word; i++)
				Click(roll, "BottomButton");
			Assert.Equal(word, Middle(roll));
		}

		[Fact]
		public void RollShowsItsInstructionsThenChecksTheRollsAndRetriesAMiss()
		{
			ExerciseRoll roll = Place<ExerciseRoll>("ExerciseRoll", 1, 1);
			Assert.Equal("Turn the rolls to build the sentence.", Text(roll, "Description/Description"));
			// The rolls stay hidden until Start is pressed.
			Assert.False(Shown(roll, "ScrollContainer"));

			Click(roll, "StartButton");
			Transform[] rolls = Children(roll, "ScrollContainer");
			Assert.Equal(3, rolls.Length);
			Assert.Equal("Forma la frase", Text(roll, "Title"));
			Turn(rolls[0], "Quieres");
			Turn(rolls[1], "un");
			Turn(rolls[2], "café");
			Click(roll, "ValidateButton");
			Assert.Equal("ExerciseRoll_Title_Fail", Text(roll, "Title"));
			Assert.True(Shown(roll, "TryExButton"));
			// After a first miss only a retry is offered; the picture test shows Skip appearing
			// after the third.
			Assert.False(Shown(roll, "SkipQuestionButton"));

			Click(roll, "TryExButton");
			Turn(rolls[0], "Quiero");
			Click(roll, "ValidateButton");
			Assert.Equal("ExerciseRoll_Title_Ok", Text(roll, "Title"));

			Click(roll, "NextExButton");
			Assert.Equal("Forma otra frase", Text(roll, "Title"));
			rolls = Children(roll, "ScrollContainer");
			Assert.Equal(2, rolls.Length);
			Turn(rolls[0], "Tengo");
			Turn(rolls[1], "hambre");
			Click(roll, "ValidateButton");
			Assert.Equal("ExerciseRoll_Title_Ok", Text(roll, "Title"));
			Click(roll, "NextExButton");
			// Both sentences count as correct, yet the retried miss on the first one keeps the run
			// from being perfect.
			AssertFinished(roll, 2, 0, false);
		}

		// A press as soon as the roll has turned (its tween over) turns it again.
		[Fact]
		public void ARollTurnsAgainOnceItsTurnIsOver()
		{
			ExerciseRoll roll = Place<ExerciseRoll>("ExerciseRoll", 1, 1);
			Click(roll, "StartButton");
			Transform first = Children(roll, "ScrollContainer")[0];
			List<string> seen = new List<string>();
			for (int i = 0; i < 3; i++)
			{
				seen.Add(Middle(first));
				// Notify is used without Click's one-second run, so each press comes 0.3 s after
				// the last. Three distinct middle words show that each of these presses turned the
				// roll.
				UICamera.Notify(first.Find("BottomButton").gameObject, "OnClick", null);
				Engine.Run(0.3f);
			}
			Assert.Equal(3, seen.Distinct().Count());
		}

		[Fact]
		public void AnExerciseWhoseQuestionHasNoWordsFinishesWhenStarted()
		{
			((IDictionary)ServerQuestions(1, 1)[0])["rolls"] = new List<object>();
			((IDictionary)ServerQuestions(1, 10)[0])["options"] = new List<object>();
			ExerciseRoll roll = Place<ExerciseRoll>("ExerciseRoll", 1, 1);
			Click(roll, "StartButton");
			AssertFinished(roll, 0, 0, true);

			// Cleared so that the next assert sees the sorting panel's report, not the roll's.
			listener.Result = null;
			ExerciseSorting sorting = Place<ExerciseSorting>("ExerciseSorting", 1, 10);
			Click(sorting, "StartButton");
			AssertFinished(sorting, 0, 0, true);
		}

		[Fact]
		public void AQuestionWithTooFewOptionsIsPassedOverForTheNext()
		{
			// A one-option question goes in front of the picture questions and an option-less one
			// in front of the multiple choice. Both are passed over, and the counts stay 1, 0,
			// perfect, as if the inserted question did not exist.
			ServerQuestions(2, 21).Insert(0, Question("¿Cuál es la maleta?", "maleta"));
			ServerQuestions(1, 6).Insert(0, Question("¿Qué pide Dani?"));
			ExerciseMultiSelImage image = Place<ExerciseMultiSelImage>("ExerciseMultiSelImage", 2, 21);
			Click(image, "StartButton");
			Assert.Equal("¿Cuál es el pasaporte?", Text(image, "Title"));
			// Only the first three option buttons are taken because the fourth stays hidden in
			// this exercise.
			Click(Children(image, "Options").Take(3).First(o => o.Find("Image").GetComponent<UI2DSprite>().sprite2D.name == "pasaporte"));
			Assert.Equal("ExerciseRoll_Title_Ok", Text(image, "Title"));
			Click(image, "NextExButton");
			AssertFinished(image, 1, 0, true);

			ExerciseMultiSel multi = Place<ExerciseMultiSel>("ExerciseMultiSel", 1, 6);
			Click(multi, "StartButton");
			Assert.Equal("¿Qué pide Ana?", Text(multi, "Title"));
			Assert.Equal(4, Texts(multi, "Options", "label").Length);
		}

		[Fact]
		public void MultipleChoiceShowsTheTheoryThenAsksWithThePlayersNameAndAsksTrueOrFalse()
		{
			ExerciseMultiSel ex = Place<ExerciseMultiSel>("ExerciseMultiSel", 1, 6);
			Assert.Equal("Choose the right answer.", Text(ex, "Description/Description"));
			Click(ex, "Description/TheoryButton");
			Assert.True(Shown(ex, "Theory"));
			Assert.False(Shown(ex, "Description"));
			Click(ex, "SeeExerciseButton");
			Assert.True(Shown(ex, "Description"));
			Assert.False(Shown(ex, "Options"));

			Click(ex, "StartButton");
			Assert.Equal("¿Qué pide Ana?", Text(ex, "Title"));
			// The labels are sorted, so the check does not depend on the order in which the panel
			// lays out the options.
			Assert.Equal(new[] { "Agua", "Un café con leche", "Un té", "Un zumo de naranja" }, Texts(ex, "Options", "label").OrderBy(t => t));
			Click(Find(ex, "Options", "label", "Un té"));
			Assert.Equal("ExerciseRoll_Title_Fail", Text(ex, "Title"));
			Click(ex, "TryExButton");
			Click(Find(ex, "Options", "label", "Un café con leche"));
			Assert.Equal("ExerciseRoll_Title_Ok", Text(ex, "Title"));

			Click(ex, "NextExButton");
			Assert.Equal("El camarero trabaja en la cafetería.", Text(ex, "Title"));
			Assert.Equal(new[] { "Verdadero", "Falso" }, Texts(ex, "Options", "label"));
			// The true/false question answers through its own button rather than a labelled
			// option.
			Click(ex, "Options/optionTrueButton");
			Assert.Equal("ExerciseRoll_Title_Ok", Text(ex, "Title"));
			Click(ex, "NextExButton");
			AssertFinished(ex, 2, 0, false);
		}

		[Fact]
		public void PictureChoiceShowsThePicturesAndOffersSkipOnlyAfterTheThirdMiss()
		{
			ExerciseMultiSelImage ex = Place<ExerciseMultiSelImage>("ExerciseMultiSelImage", 2, 21);
			Click(ex, "StartButton");
			Assert.Equal("¿Cuál es el pasaporte?", Text(ex, "Title"));
			Assert.False(Shown(ex, "Options/option4Button"));
			Transform[] options = Children(ex, "Options").Take(3).ToArray();
			Assert.Equal(new[] { "billete", "maleta", "pasaporte" }, options.Select(o => o.Find("Image").GetComponent<UI2DSprite>().sprite2D.name).OrderBy(n => n));
			Transform wrong = options.First(o => o.Find("Image").GetComponent<UI2DSprite>().sprite2D.name == "maleta");

			for (int miss = 1; miss <= 3; miss++)
			{
				Assert.False(Shown(ex, "SkipQuestionButton"));
				// From the second miss on, the question must be reopened with TryEx before the
				// wrong picture can be clicked again.
				if (miss > 1)
					Click(ex, "TryExButton");
				Click(wrong);
				Assert.Equal("ExerciseRoll_Title_Fail", Text(ex, "Title"));
			}
			Assert.True(Shown(ex, "SkipQuestionButton"));
			Click(ex, "SkipQuestionButton");
			// Skipping counts the question as incorrect: 0 correct, 1 incorrect.
			AssertFinished(ex, 0, 1, false);
		}

		/// <summary>
		/// A tile is pressed through its Background child, not through its label.
		/// </summary>
		static void Tap(Component ex, string pool, string word) { Click(Find(ex, pool, "Label", word), "Background"); }

		[Fact]
		public void SentenceSortingTakesTheTappedWordsInOrderAndGivesBackATappedAnswer()
		{
			ExerciseSorting ex = Place<ExerciseSorting>("ExerciseSorting", 1, 10);
			Click(ex, "StartButton");
			// Seven tiles for a six-word answer; TÉ is the one left over.
			Assert.Equal(new[] { "CAFÉ", "FAVOR", "ME", "PONE", "POR", "TÉ", "UN" }, Texts(ex, "Exercise/WordsPool", "Label").OrderBy(w => w));
			foreach (string w in new[] { "ME", "PONE", "TÉ" })
				Tap(ex, "Exercise/WordsPool", w);
			Assert.DoesNotContain("TÉ", Texts(ex, "Exercise/WordsPool", "Label"));
			// Tapping a tile in the answer pool sends it back to the word pool.
			Tap(ex, "Exercise/AnswerPool", "TÉ");
			Assert.Contains("TÉ", Texts(ex, "Exercise/WordsPool", "Label"));
			foreach (string w in new[] { "UN", "CAFÉ", "POR", "FAVOR" })
				Tap(ex, "Exercise/WordsPool", w);
			Assert.Equal(new[] { "ME", "PONE", "UN", "CAFÉ", "POR", "FAVOR" }, Texts(ex, "Exercise/AnswerPool", "Label"));

			Click(ex, "ValidateButton");
			Assert.Equal("ExerciseRoll_Title_Ok", Text(ex, "Title"));
			Click(ex, "NextExButton");
			AssertFinished(ex, 1, 0, true);
		}

		[Fact]
		public void PhraseSortingChecksTheOrderOfThePhrases()
		{
			ExerciseSortingWords ex = Place<ExerciseSortingWords>("ExerciseSortingWords", 2, 22);
			Click(ex, "StartButton");
			Assert.Equal("Ana, ordena la pregunta", Text(ex, "Title"));
			Transform tile = Find(ex, "Exercise/WordsPool", "Label", "de embarque?");   // each tile fits its phrase
			// Each tile's background is sized to its phrase plus 40, so two phrases of different
			// lengths give different widths.
			Assert.Equal(tile.Find("Label").GetComponent<UILabel>().width + 40, tile.Find("Background").GetComponent<UISprite>().width);
			Assert.NotEqual(tile.Find("Background").GetComponent<UISprite>().width, Find(ex, "Exercise/WordsPool", "Label", "la puerta").Find("Background").GetComponent<UISprite>().width);
			foreach (string w in new[] { "la puerta", "¿Dónde está", "de embarque?" })
				Tap(ex, "Exercise/WordsPool", w);
			Click(ex, "ValidateButton");
			Assert.Equal("ExerciseRoll_Title_Fail", Text(ex, "Title"));

			Click(ex, "TryExButton");
			Assert.Equal("Ana, ordena la pregunta", Text(ex, "Title"));
			// A retry empties the answer pool, so every phrase is tapped again from the start.
			Assert.Empty(Children(ex, "Exercise/AnswerPool"));
			foreach (string w in new[] { "¿Dónde está", "la puerta", "de embarque?" })
				Tap(ex, "Exercise/WordsPool", w);
			Click(ex, "ValidateButton");
			Assert.Equal("ExerciseRoll_Title_Ok", Text(ex, "Title"));
			Click(ex, "NextExButton");
			AssertFinished(ex, 1, 0, false);
		}

		[Fact]
		public void LetterSortingSpellsTheWordAndPlaysItsAudio()
		{
			ExerciseSortingLetters ex = Place<ExerciseSortingLetters>("ExerciseSortingLetters", 2, 12);
			// Placing the panel alone starts the word's audio on the VOICE1 channel.
			// playAudioButton then puts a new clip object there, which NotSame checks.
			AudioSource voice = AudioManager.Instance.AudioSources[AudioManager.AudioChannel.VOICE1];
			Engine.RunUntil(() => voice.clip != null, 10f);
			AudioClip first = voice.clip;
			Assert.Equal("maleta", first.name);
			Click(ex, "playAudioButton");
			Engine.RunUntil(() => voice.clip != first, 10f);
			Assert.NotSame(first, voice.clip);

			Click(ex, "StartButton");
			// The letters of MALETA, sorted here because the panel shuffles them; the doubled A is
			// why Find takes any matching button.
			Assert.Equal(new[] { "A", "A", "E", "L", "M", "T" }, Texts(ex, "Exercise/Buttons", "label").OrderBy(l => l));
			foreach (char c in "MALETA")
				Click(Find(ex, "Exercise/Buttons", "label", c.ToString()));
			// Each letter button is used up when pressed, so none is shown once the word is
			// spelled.
			Assert.Empty(Texts(ex, "Exercise/Buttons", "label"));
			Assert.Equal("MALETA", string.Concat(Texts(ex, "Exercise/AnswerPool", "label")));
			Click(ex, "ValidateButton");
			Assert.Equal("ExerciseRoll_Title_Ok", Text(ex, "Title"));
			Click(ex, "NextExButton");
			AssertFinished(ex, 1, 0, true);
		}

		[Fact]
		public void LinkThePairsWaitsForEverySlotThenChecksThePairs()
		{
			ExerciseLink ex = Place<ExerciseLink>("ExerciseLink", 1, 15);
			Click(ex, "StartButton");
			Assert.Equal(new[] { "café", "leche", "agua", "azúcar" }, Children(ex, "Exercise/Questions").Select(q => Text(q, "Text")));
			// Only entries with a SolutionParent are the draggable answers, which separates them
			// from the question labels.
			Func<string, ExerciseLinkEntry> answer = w => ex.GetComponentsInChildren<ExerciseLinkEntry>().First(e => e.text.text == w && e.SolutionParent != null);
			Click(answer("milk"));
			Click(answer("coffee"));
			Click(ex, "ValidateButton");
			// With two of the four slots filled, Validate leaves the title alone; the pairs are
			// only checked once every slot holds an entry.
			Assert.Equal("Une las palabras", Text(ex, "Title"));
			Click(answer("water"));
			Click(answer("sugar"));
			Click(ex, "ValidateButton");
			// Milk, coffee, water, sugar against café, leche, agua, azúcar gets the first two
			// pairs wrong.
			Assert.Equal("ExerciseRoll_Title_Fail", Text(ex, "Title"));

			Click(ex, "TryExButton");
			foreach (string w in new[] { "milk", "coffee" })
				Click(answer(w));
			// These clicks move entries in and out of the slots; the sequence ends with coffee,
			// milk, water, sugar in slot order, which the next assert confirms.
			Click(answer("milk"));
			foreach (string w in new[] { "milk", "water", "sugar" })
				Click(answer(w));
			Assert.Equal(new[] { "coffee", "milk", "water", "sugar" }, Children(ex, "Exercise/Solutions").Select(s => s.GetComponentInChildren<ExerciseLinkEntry>().text.text));
			Click(ex, "ValidateButton");
			Assert.Equal("ExerciseRoll_Title_Ok", Text(ex, "Title"));
			Click(ex, "NextExButton");
			AssertFinished(ex, 1, 0, false);
		}
	}
}
