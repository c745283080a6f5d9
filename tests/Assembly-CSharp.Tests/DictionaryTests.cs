/*
 * Drives the dictionary HUD through engine commands and checks what it shows and what the fake
 * server records. Each test starts logged in at home, opens the HUD with Open, then clicks paths
 * built on the Hud prefix and reads labels and word selectors. Words reads the listed words from a
 * grid, and Practiced reads the server's practiced list. The glossary test opens the same HUD
 * under Panel/Glossary instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Jobs D1-D6: the dictionary HUD opened by HUDManager.ShowDictionary after Ana's login, and the glossary (E16) over it.
	public class DictionaryTests : EngineTest
	{
		/// <summary>
		/// Every path is built by appending to this prefix, so the trailing slash is needed.
		/// </summary>
		const string Hud = "Panel/Dictionary/DictionaryHUD/";

		/// <summary>
		/// xUnit makes a new instance for each Fact, so this login and half-second wait run before
		/// every test.
		/// </summary>
		public DictionaryTests()
		{
			GoHome("ana@example.com", "ana123");
			Do("wait 0.5");
		}

		static void Open()
		{
			HUDManager.Instance.ShowDictionary();
			// The short wait gives the HUD time to build its grids before a test looks them up.
			Do("wait 0.1");
		}

		static List<string> Words(string grid)
		{
			// Selectors whose Word is null are skipped, so empty slots don't count, and the words
			// come back in child order.
			return GameObject.Find(grid).GetComponentsInChildren<DictionaryHUDWordSelector>().Where(w => w.Word != null).Select(w => w.Word.word).ToList();
		}

		List<object> Practiced()
		{
			// Returns the live list under key "1" of the server's words map, so a later call sees
			// words added by clicks in between.
			return (List<object>)((Dictionary<string, object>)server.State.Map("words")["1"])["practiced"];
		}

		[Fact]
		public void TheDictionaryOpensOnTheAlphabetSwitchesTabsAndCloses()
		{
			Open();

			Assert.True(Shown(Hud + "Alphabet"));
			// Slots with an empty Letter are left out of the count.
			Assert.Equal(26, GameObject.Find(Hud + "Alphabet/Letters").GetComponentsInChildren<DictionaryHUDLetterSelector>().Count(l => l.Letter != ""));
			Assert.Equal(new[] { "avión", "azafata", "azúcar" }, Words(Hud + "Alphabet/Words"));

			Do("click " + Hud + "Tabs/Category");
			Assert.True(Shown(Hud + "Category/Categories"));
			Assert.False(Shown(Hud + "Alphabet"));

			Do("click " + Hud + "Tabs/Mission");
			Assert.True(Shown(Hud + "Mission"));
			Do("click " + Hud + "Tabs/Alphabet");
			Assert.True(Shown(Hud + "Alphabet"));
			Assert.False(Shown(Hud + "Mission"));
			// The Mission tab button stays visible after its panel is hidden.
			Assert.True(Shown(Hud + "Tabs/Mission"));

			Do("click " + Hud + "Close");
			Assert.False(Shown("Panel/Dictionary"));
			Assert.True(Shown("Panel"));
		}

		[Fact]
		public void ALetterListsItsWordsAndAWordShowsItsMeaningOrTheFindHint()
		{
			Open();

			Do("click " + Hud + "Alphabet/Letters/002LetterC");
			Assert.Equal(new[] { "café", "cama", "camarero" }, Words(Hud + "Alphabet/Words"));
			Do("click " + Hud + "Alphabet/Words/000Word0000");
			Assert.Equal("café", Label(Hud + "Alphabet/Word"));
			Assert.Equal("coffee", Label(Hud + "Alphabet/Description"));

			Do("click " + Hud + "Alphabet/Letters/001LetterB");
			// Choosing another letter clears the selected word's label.
			Assert.Equal("", Label(Hud + "Alphabet/Word"));
			Do("click " + Hud + "Alphabet/Words/000Word0000");
			Assert.Equal("billete", Label(Hud + "Alphabet/Word"));
			// When no meaning is shown, the description holds this key and the word's FindIcon is
			// shown.
			Assert.Equal("Mission_Diary_Find_Word", Label(Hud + "Alphabet/Description"));
			Assert.True(Shown(Hud + "Alphabet/Words/000Word0000/FindIcon"));
		}

		[Fact]
		public void ACategoryListsItsWordsAndBackReturnsToTheCategories()
		{
			Open();
			Do("click " + Hud + "Tabs/Category");

			Do("click " + Hud + "Category/Categories/Grid/001Category0001");
			Assert.Equal("Dictionary_Category_Name: comida", Label(Hud + "Category/Words/Name"));
			Assert.Equal(new[] { "azúcar", "café", "leche" }, Words(Hud + "Category/Words/Words"));
			Assert.False(Shown(Hud + "Category/Categories"));

			Do("click " + Hud + "Category/Words/Back");
			Assert.True(Shown(Hud + "Category/Categories"));
			Assert.False(Shown(Hud + "Category/Words"));
		}

		[Fact]
		public void AMissionListsItsWords()
		{
			Open();
			Do("click " + Hud + "Tabs/Mission");

			Assert.Equal(new[] { "1", "2" }, GameObject.Find(Hud + "Mission/Letters").GetComponentsInChildren<DictionaryHUDLetterSelector>().Select(l => l.Letter).Where(l => l != "").ToArray());
			Do("click " + Hud + "Mission/Letters/001Letter2");
			Assert.Equal(new[] { "avión", "azafata", "billete", "maleta", "pasaporte" }, Words(Hud + "Mission/Words"));
		}

		[Fact]
		public void PractisingTheLastWordOfAMissionEarnsItsDictionaryStar()
		{
			Open();
			// Progress values are compared as long, so the literal needs the L suffix.
			Assert.Equal(0L, Progress(1)["dictionary_stars"]);

			Do("click " + Hud + "Alphabet/Words/002Word0002");

			Assert.Equal("azúcar", Label(Hud + "Alphabet/Word"));
			Assert.True(Shown(Hud + "Alphabet/Words/002Word0002/PracticedIcon"));
			Assert.Contains("azúcar", Practiced());
			// In this test, practising azúcar moves mission 1's dictionary_stars from 0 to 1.
			Assert.Equal(1L, Progress(1)["dictionary_stars"]);
		}

		[Fact]
		public void PractisingAWordOfAnUnfinishedMissionPostsNoStar()
		{
			Open();
			Do("click " + Hud + "Alphabet/Letters/012LetterM");
			Do("click " + Hud + "Alphabet/Words/000Word0000");

			Assert.Equal("maleta", Label(Hud + "Alphabet/Word"));
			Assert.Contains("maleta", Practiced());
			// Mission 2's star stays at 0 even though maleta is now practised.
			Assert.Equal(0L, Progress(2)["dictionary_stars"]);

			Do("click " + Hud + "Alphabet/Words/000Word0000");
			// A second click on the same word does not add it to the practiced list again.
			Assert.Equal(1, Practiced().Count(w => (string)w == "maleta"));
		}

		[Fact]
		public void ListeningPlaysTheWordsAudioAndGreysTheButtonMeanwhile()
		{
			Open();
			Do("click " + Hud + "Alphabet/Letters/002LetterC");
			Do("click " + Hud + "Alphabet/Words/000Word0000");

			GameObject listen = GameObject.Find(Hud + "Alphabet/Listen");
			AudioSource voice = AudioManager.Instance.AudioSources[AudioManager.AudioChannel.VOICE1];
			UICamera.Notify(listen, "OnClick", null);
			// The clip may take a while to load, so this runs frames until one is set, for up to
			// 30 seconds.
			Engine.RunUntil(() => voice.clip != null, 30f);

			Assert.Equal("cafe", voice.clip.name);
			Assert.True(voice.isPlaying);
			Assert.False(listen.GetComponent<BoxCollider>().enabled);
			// The listen button's collider is off while the clip plays and back on after 1.5
			// seconds.
			Engine.Run(1.5f);
			Assert.True(listen.GetComponent<BoxCollider>().enabled);

			// the Mission tab's Listen plays the word selected there, one after another
			Do("click " + Hud + "Tabs/Mission");
			// Each pair is a word selector's child name and the clip name expected for it.
			foreach (string[] w in new[] { new[] { "003Word0003", "leche" }, new[] { "002Word0002", "camarero" } })
			{
				string word = w[1];
				Do("click " + Hud + "Mission/Words/" + w[0]);
				Do("click " + Hud + "Mission/Listen");
				// Waiting for the clip name to change keeps the second word from being judged by
				// the first word's clip.
				Engine.RunUntil(() => voice.clip.name == word, 30f);
				Assert.Equal(word, voice.clip.name);
				Engine.Run(1.5f);
			}
		}

		[Fact]
		public void TheGlossaryOpensAtAWordOrAtAMission()
		{
			HUDManager.Instance.ShowGlossaryOpened(Glossary.FilterByLetter, "c", "cama");
			Do("wait 0.1");
			Assert.Equal("cama", Label("Panel/Glossary/DictionaryHUD/Alphabet/Word"));
			Assert.Equal("bed", Label("Panel/Glossary/DictionaryHUD/Alphabet/Description"));

			Do("click Panel/Glossary/DictionaryHUD/Close");
			// With an empty word, OpenByThisWord opens on the Mission tab and lists mission1's
			// words.
			HUDManager.Instance.ShowGlossary().GetComponent<Glossary>().OpenByThisWord(Glossary.FilterByMission, "mission1", "");
			Do("wait 0.1");
			Assert.True(Shown("Panel/Glossary/DictionaryHUD/Mission"));
			Assert.Equal(new[] { "azúcar", "café", "camarero", "leche" }, Words("Panel/Glossary/DictionaryHUD/Mission/Words"));
		}
	}
}
