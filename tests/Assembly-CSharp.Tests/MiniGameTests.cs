/*
 * Plays the coffee shop's mini-games through their widgets, then checks the rewards in the
 * end-screen labels, the server's player record and the local wallet. CoffeeShop registers a new
 * player, loads mission 10007, clicks through the welcome bubble and waits for three game
 * hotspots. Hangman opens hotspot 0, while guess-who and the fortune wheel are reached by their #2
 * and #3 path suffixes. The hangman, guess-who and wheel facts end by checking that leaving the
 * game turns a hotspot's collider back on. A new player starts with 500 coins, so each reward is
 * compared against that balance. The serving game is loaded by name in its own scene and ends by
 * returning to Work.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Jobs H1-H5: the mini-games as the coffee shop's hotspots (mission 10007 on the city map) start them, and the
	// serving game in its own scene, played by a newly registered player.
	public class MiniGameTests : EngineTest
	{
		// The coffee shop from the map: its barista's welcome, then the mini-game hotspots over its customers.
		static ActionInteractionGame[] CoffeeShop()
		{
			RegisterNewPlayer();
			User.SetMissionID(10007);
			Application.LoadLevel("Mission");
			// The hotspots appear only after the barista's welcome bubble has been clicked
			// through.
			NextBubble();
			// Waits for exactly three hotspots; GetComponentsInChildren then returns them in
			// hierarchy order.
			Until(() => Object.FindObjectsOfType<ActionInteractionGame>().Length == 3);
			return GameObject.Find("Panel").GetComponentsInChildren<ActionInteractionGame>();
		}

		/// <summary>
		/// Convert.ToInt32 accepts whatever boxed numeric type the server's JSON values come as.
		/// </summary>
		static int Int(object o) { return System.Convert.ToInt32(o); }

		const string H = "Panel/MiniGame_HangMan(Clone)/";

		/// <summary>
		/// The clickable part of each keyboard key is its Background child.
		/// </summary>
		static void Key(char c) { Do("click " + H + "GameScreen/Keyboard/" + c + "/Background"); }

		[Fact]
		public void HangmanRevealsGuessedLettersTakesAHeartPerMissAndRewardsTheWin()
		{
			ActionInteractionGame[] hotspots = CoffeeShop();
			Click(hotspots[0]);
			Assert.Equal("cannot click Panel/InteractionGame(Clone)#2", Do("click Panel/InteractionGame(Clone)#2"));   // its collider is off
			Do("click " + H + "StartScreen/Play");
			// The shown definition identifies the drawn word in the Food asset, so the fact reads
			// its answer from the same list the game uses.
			string word = Resources.Load<MiniGameHangManWords>("Minigames/Hangman/Food").words.First(w => w.definition == Label(H + "GameScreen/Definition")).word;
			Transform letters = GameObject.Find(H + "GameScreen/Letters").transform;
			Assert.Equal(word.Length, letters.childCount);

			// Takes the first of these letters that the word lacks as a sure miss.
			char miss = "zxwkjyv".First(c => word.IndexOf(c) < 0);
			Key(miss);
			// Hearts are lost from H6 downward: one miss hides H6's icon and leaves H5 showing.
			Assert.False(Shown(H + "GameScreen/HealthPlayer/Grid/H6/HearthIcon"));
			Assert.True(Shown(H + "GameScreen/HealthPlayer/Grid/H5/HearthIcon"));
			// A used key's collider is turned off, so the same letter cannot be pressed again.
			Assert.False(GameObject.Find(H + "GameScreen/Keyboard/" + miss + "/Background").GetComponent<BoxCollider>().enabled);
			// A miss reveals nothing, so the first slot stays empty.
			Assert.Equal("", letters.GetChild(0).GetComponent<HangManLetterEntry>().textLabel.text);

			// One press per distinct letter is enough, because a guess fills every slot holding
			// that letter.
			foreach (char c in word.Distinct())
				Key(c);
			// Revealed letters are shown in upper case.
			Assert.Equal(word.ToUpper(), string.Concat(letters.Cast<Transform>().Select(l => l.GetComponent<HangManLetterEntry>().textLabel.text)));
			Until(() => Shown(H + "EndScreen/Win"));
			Assert.False(Shown(H + "EndScreen/Lose"));
			// After one miss the win shows x5 hearts, 100 points and 40 coins.
			Assert.Equal(new[] { "x5", "100", "40" }, new[] { "Hearts", "Points", "Coins" }.Select(l => Label(H + "EndScreen/" + l)));
			// The server balance becomes 500 + 40 = 540.
			Until(() => Int(Player()["coins"]) == 540);
			// The scores map is keyed by the player id as a string.
			Assert.Equal(100, Int(server.State.Map("scores")[User.GetPlayerID().ToString()]));
			Assert.Equal(540, User.GetWallet()[0]);

			Do("click " + H + "EndScreen/Exit");
			Assert.False(Shown(H));
			Assert.True(hotspots[1].GetComponent<BoxCollider>().enabled);
		}

		[Fact]
		public void HangmanLostAfterSixMissesRewardsNothing()
		{
			ActionInteractionGame[] hotspots = CoffeeShop();
			Click(hotspots[0]);
			Do("click " + H + "StartScreen/Play");
			string word = Resources.Load<MiniGameHangManWords>("Minigames/Hangman/Food").words.First(w => w.definition == Label(H + "GameScreen/Definition")).word;
			// Takes up to six letters that the word lacks, one per heart, so every press is a
			// miss.
			foreach (char c in "bdfhjkpsvwxyz".Where(c => word.IndexOf(c) < 0).Take(6))
				Key(c);
			// After the sixth miss the keyboard is hidden.
			Assert.False(Shown(H + "GameScreen/Keyboard"));
			Until(() => Shown(H + "EndScreen/Lose"));
			Assert.Equal(new[] { "x0", "0", "0" }, new[] { "Hearts", "Points", "Coins" }.Select(l => Label(H + "EndScreen/" + l)));
			// Two seconds give any reward time to arrive; the balance must still be 500.
			Engine.Run(2f);
			Assert.Equal(500, Int(Player()["coins"]));
		}

		// A word written with a capital and accents: each key takes its letter whatever the case or accent, but n is not ñ.
		[Fact]
		public void HangmanKeyTakesTheWordsLetterWhateverItsCaseOrAccentButNotTheEnye()
		{
			ActionInteractionGame[] hotspots = CoffeeShop();
			// Every word in the loaded asset becomes Cañón, so whichever word the game draws, the
			// capital, the ñ and the accented ó are tested.
			Resources.Load<MiniGameHangManWords>("Minigames/Hangman/Food").words.ForEach(w => w.word = "Cañón");
			Click(hotspots[0]);
			Do("click " + H + "StartScreen/Play");
			Transform letters = GameObject.Find(H + "GameScreen/Letters").transform;
			// n fills only the last slot: the ñ in the third slot stays blank, and the letter is
			// shown as upper-case N.
			Key('n');
			Assert.Equal(new[] { "", "", "", "", "N" }, letters.Cast<Transform>().Select(l => l.GetComponent<HangManLetterEntry>().textLabel.text));
			// c fills the capital C and o fills ó; after these four keys every slot is revealed.
			foreach (char c in "caño")
				Key(c);
			Assert.Equal("CAÑÓN", string.Concat(letters.Cast<Transform>().Select(l => l.GetComponent<HangManLetterEntry>().textLabel.text)));
			Until(() => Shown(H + "EndScreen/Win"));
			// With no misses all six hearts remain.
			Assert.Equal("x6", Label(H + "EndScreen/Hearts"));
		}

		const string W = "Panel/MiniGame_GuessWho(Clone)/GameScreen/";

		[Fact]
		public void GuessWhoAnswersTheQuestionsFlipsTheCardsAndRewardsTheRightGuess()
		{
			ActionInteractionGame[] hotspots = CoffeeShop();
			// Experience before the game, for the +500 check at the end.
			int experience = Int(Player()["experience"]);
			Do("click Panel/InteractionGame(Clone)#2");
			Do("click Panel/MiniGame_GuessWho(Clone)/StartScreen/Play");
			MiniGameGuessWhoGameInfo info = Resources.Load<MiniGameGuessWhoGameInfo>("Minigames/GuessWho/GameInfo/Town");
			// The eight question labels show the Town asset's questions in their order.
			Assert.Equal(info.Questions.Select(q => q.question), Enumerable.Range(1, 8).Select(i => Label(W + "Questions/Q" + i + "/Text")));
			CharInfo[] cards = GameObject.Find(W + "Characters").GetComponentsInChildren<CharInfo>();
			Assert.Equal(20, cards.Length);
			// The card at index 7 shows sprite card_07, so a card's index matches its sprite
			// number.
			Assert.Equal("card_07", cards[7].transform.Find("char").GetComponent<UI2DSprite>().sprite2D.name);
			Do("click " + W + "Characters/C3");
			Assert.Equal("cannot click " + W + "Characters/C3/char", Do("click " + W + "Characters/C3/char"));   // no card turns before a question
			Assert.False(Shown(W + "NextTurn"));

			// The player asks what still splits the cards left and turns down those the answer rules out.
			List<int> left = Enumerable.Range(0, 20).ToList();
			// The player starts with six hearts, and each NextTurn costs one.
			int hearts = 6;
			while (left.Count > 1)
			{
				// Picks the first question whose answer splits the remaining cards into both true
				// and false, so every answer removes at least one card. For example, if every card
				// left shares the asked property value, Distinct gives 1 and that question is
				// passed over.
				int q = Enumerable.Range(0, 8).First(i => left.Select(c => info.cards[c].propertyValuesArray[info.Questions[i].propertyID] == info.Questions[i].propertyValue).Distinct().Count() == 2);
				MiniGameGuessWhoQuestion question = info.Questions[q];
				Do("click " + W + "Questions/Q" + (q + 1));
				Assert.Equal(question.question, Label(W + "QuestionAsked"));
				bool yes = Shown(W + "Answer/Yes");
				// Exactly one of Yes and No is shown.
				Assert.NotEqual(yes, Shown(W + "Answer/No"));
				// Cards whose match differs from the answer are turned down by clicking their char
				// child; ToList copies the selection before left is changed.
				foreach (int c in left.Where(c => (info.cards[c].propertyValuesArray[question.propertyID] == question.propertyValue) != yes).ToList())
				{
					Do("click " + W + "Characters/" + cards[c].name + "/char");
					left.Remove(c);
				}
				// A new turn is taken only while more than one card remains. On the first NextTurn
				// hearts drops to 5 and H6's icon is hidden.
				if (left.Count > 1)
				{
					Do("click " + W + "NextTurn");
					hearts--;
					Assert.False(Shown(W + "HealthPlayer/Grid/H" + (hearts + 1) + "/HearthIcon"));
				}
			}
			// With one card left, Resolve makes the guess.
			Do("click " + W + "Resolve");
			Until(() => Shown("Panel/MiniGame_GuessWho(Clone)/EndScreen/Win"));
			Assert.Equal("x" + hearts, Label("Panel/MiniGame_GuessWho(Clone)/EndScreen/Hearts"));
			// Coins rise by 8 for each heart left and experience by 500; for example, 4 hearts
			// gives 500 + 32 = 532 coins.
			Until(() => Int(Player()["coins"]) == 500 + hearts * 8 && Int(Player()["experience"]) == experience + 500);

			Do("click Panel/MiniGame_GuessWho(Clone)/EndScreen/Exit");
			Assert.False(Shown("Panel/MiniGame_GuessWho(Clone)"));
			Assert.True(hotspots[2].GetComponent<BoxCollider>().enabled);
		}

		const string F = "Panel/MiniGame_Gambling(Clone)/";

		[Fact]
		public void FortuneWheelChargesThePriceAndPaysTheSectionUnderThePicker()
		{
			ActionInteractionGame[] hotspots = CoffeeShop();
			Do("click Panel/InteractionGame(Clone)#3");
			// Before play the start panel shows the price of 50 and the player's 500 coins.
			Assert.Equal(new[] { "50", "500" }, new[] { "Price", "Coins" }.Select(l => Label(F + "Start/" + l)));
			Do("click " + F + "Start/Play");
			Assert.False(Shown(F + "Game/Veil"));
			Do("click " + F + "Game/Spin");
			// Spin brings up the Veil over the game.
			Assert.True(Shown(F + "Game/Veil"));
			Do("click " + F + "End/Exit");
			// Clicking End/Exit during the spin leaves the game on screen.
			Assert.True(Shown(F + "Game"));

			// Allows up to 120 seconds for the wheel to stop and the end panel to show.
			Until(() => Shown(F + "End"), 120f);
			// The picker stands at 90 degrees; wedge k spans 22.5 + 45k to 67.5 + 45k degrees of the turned wheel.
			MiniGameFortuneWheel wheel = GameObject.Find(F).GetComponent<MiniGameFortuneWheel>();
			// Derives the section index from the final rotation. For example, a rotation of 30
			// gives Repeat(37.5, 360) / 45 = 0.83, so section 0; a rotation of 100 gives
			// Repeat(-32.5, 360) = 327.5, and 327.5 / 45 = 7.3, so section 7.
			MiniGameFortuneWheelSection picked = wheel.sections[(int)(Mathf.Repeat(67.5f - wheel.wheelBody.rotation, 360f) / 45f)];
			Assert.Equal((50 * picked.multiplier).ToString(), Label(F + "End/Reward"));
			Assert.Equal("x " + picked.multiplier + " = " + 50 * picked.multiplier + " Coins_Label", Label(F + "End/Multiplier"));
			// The price comes off first, so the balance is 500 - 50 + 50 * multiplier.
			Until(() => Int(Player()["coins"]) == 450 + 50 * picked.multiplier);
			Assert.Equal(450 + 50 * picked.multiplier, User.GetWallet()[0]);

			Do("click " + F + "End/Exit");
			Assert.False(Shown(F));
			Assert.True(hotspots[0].GetComponent<BoxCollider>().enabled);
		}

		// Started by name without a login, as Play and the editor start it: the coffee shop's map comes all the same.
		[Fact]
		public void ServingGameCountsTheDishesServedUntilAWrongOneThenRewardsAndGoesBackToWork()
		{
			Application.LoadLevel("MiniGame");
			// With no login, the scene still builds its map and shows a start PopUp.
			Until(() => Object.FindObjectOfType<PopUp>() != null);
			// Five customers and the pizza dish must already be in place.
			Assert.Equal(5, Object.FindObjectsOfType<GameNPC>().Length);
			Assert.NotNull(GameObject.Find("SceneRoot/Furniture/pizza").GetComponent<GameFood>());
			UICamera.Notify(Object.FindObjectOfType<PopUp>().transform.Find("Yes").gameObject, "OnClick", null);

			// Serves three correct dishes in a row, each shown as +1.
			for (int served = 0; served < 3; served++)
			{
				// A customer is asking when their mainGO is active; waits up to 10 seconds for
				// one.
				Until(() => Object.FindObjectsOfType<GameNPC>().Any(n => n.mainGO.activeSelf), 10f);
				GameNPC npc = Object.FindObjectsOfType<GameNPC>().First(n => n.mainGO.activeSelf);
				// The customer's message text is the name of the dish object under Furniture, and
				// clicking that object in the world serves it.
				ClickWorld(GameObject.Find("SceneRoot/Furniture/" + npc.messageText.text));
				Assert.False(npc.mainGO.activeSelf);
				Assert.Contains(Object.FindObjectsOfType<GamePoints>(), p => p.value_label.text == "1");
			}
			// a dish nobody asks for once the pointer is on it: a customer who comes while it moves may ask for the one picked
			System.Func<string[]> asked = () => Object.FindObjectsOfType<GameNPC>().Where(n => n.mainGO.activeSelf).Select(n => n.messageText.text).ToArray();
			Transform wrong = null;
			// Picks again until the dish under the pointer is one nobody is asking for at that
			// moment.
			while (wrong == null || asked().Contains(wrong.name))
			{
				wrong = GameObject.Find("SceneRoot/Furniture").transform.Cast<Transform>().First(f => f.GetComponent<GameFood>() != null && !asked().Contains(f.name));
				Point(wrong.position);
			}
			// The Mouse0 press clicks where the pointer rests, serving the wrong dish and ending
			// the game with a -1.
			Do("key Mouse0");
			Assert.Contains(Object.FindObjectsOfType<GamePoints>(), p => p.value_label.text == "-1");
			Until(() => Shown("Panel/GameReward(Clone)"));
			Assert.Equal(new[] { "Juego Finalizado", "Has servido correctamente 3 platos." }, new[] { "Title", "Text" }.Select(l => Label("Panel/GameReward(Clone)/" + l)));
			// Three dishes served earn one star of three.
			Assert.Equal(new[] { true, false, false }, new[] { "Star1", "Star2", "Star3" }.Select(s => GameObject.Find("Panel/GameReward(Clone)/" + s).GetComponent<UISprite>().enabled));

			Do("click Panel/GameReward(Clone)/Close");
			// Closing the reward loads the Work level.
			Until(() => Application.loadedLevelName == "Work");
		}
	}
}
