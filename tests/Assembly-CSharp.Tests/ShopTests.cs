/*
 * Drives the home's shop panels through the running game and checks both the screen and player 1's
 * saved server record after each step. Every test starts in the house and then works through the
 * furniture shop's edit mode, the house-moving clock, the notes-for-coins panel, the PayPal
 * purchase polling, the course panel and the food shop with its fridge. The helpers reach UI
 * objects by scene path or by entry name, and drive input as clicks, mouse drags or timed waits.
 * State is read back from the server on each access, so every assert sees the last thing the game
 * sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Jobs I1-I9: the furniture shop and edit mode, moving house, the money panels (notes, PayPal), the food shop and fridge.
	public class ShopTests : EngineTest
	{
		/// <summary>
		/// Scene-path prefix shared by every HUD lookup; the shop prefix builds on it, so a renamed
		/// panel root changes both.
		/// </summary>
		const string Hud = "House/Panel/";
		const string Shop = Hud + "FurnitureShop/";
		/// <summary>
		/// Re-read from the server state on every use, never cached, so asserts made after an
		/// action see the record the game saved for player 1.
		/// </summary>
		Dictionary<string, object> Ana { get { return server.State.Player(1); } }
		int AnaInt(string key) { return Convert.ToInt32(Ana[key]); }
		List<int> AnaList(string key) { return J.Ints(Ana[key]); }
		/// <summary>
		/// Each saved furniture row becomes one comma-joined string so a whole piece can be matched
		/// at once; in the asserts below, the last two numbers are the cell the piece was dropped
		/// on.
		/// </summary>
		List<string> HomeRows() { return J.A(server.State.Home(1)["furniture"]).Select(r => string.Join(",", J.Ints(r))).ToList(); }

		static void GoHome()
		{
			// The wait gives the house scene frames to run before the first click.
			GoHome("ana@example.com", "ana123");
			Do("wait 0.5");
		}

		static void Click(GameObject go)
		{
			// Sends OnClick straight to the object, for grid entries that are found by their
			// component rather than by a fixed path.
			UICamera.Notify(go, "OnClick", null);
			Do("wait 0.1");
		}

		static void Until(Func<bool> condition)
		{
			// The extra tenth of a second lets the UI react to the condition for a few frames
			// before the next assert.
			EngineTest.Until(condition);
			Do("wait 0.1");
		}

		static string[] Names(string grid)
		{
			// The order follows the grid's children, so the asserts that compare arrays also check
			// the listing order.
			return GameObject.Find(grid).GetComponentsInChildren<FurnitureShopEntry>().Select(e => e.GetName()).ToArray();
		}

		static GameObject Entry(string grid, string name)
		{
			// First throws when no entry has that name, which fails the test at the lookup.
			return GameObject.Find(grid).GetComponentsInChildren<FurnitureShopEntry>().First(e => e.GetName() == name).gameObject;
		}

		static GameObject Tile(string name) { return GameObject.Find("SceneRoot/Furniture/Furniture_" + name); }

		// Press the left button on a world point, move to another and let go, as the mouse does.
		static void Drag(Vector3 from, int[] toCell)
		{
			// The start is a world position but the target is an isometric cell, converted with
			// IsoCellToWorld before the button is released.
			Point(from);
			Do("press Mouse0");
			Point(Utils.IsoCellToWorld(toCell));
			Do("release Mouse0");
		}

		[Fact]
		public void FurnitureShopListsByTabAndBuysAPlacedPiece()
		{
			GoHome();
			Assert.False(Shown(Shop + "Window/Shop/Grid"));
			Do("click " + Hud + "BottomHUD/Btn_Shop");
			// With no tab chosen, the grid lists the whole catalogue.
			Assert.Equal(new[] { "caja con tv", "cama", "caja radio", "sofá", "mesa", "lámpara", "nevera" }, Names(Shop + "Window/Shop/Grid"));
			Do("click " + Shop + "Window/CategoryTabs/Dormitorio");
			Assert.Equal(new[] { "cama" }, Names(Shop + "Window/Shop/Grid"));
			Assert.Equal("800", Entry(Shop + "Window/Shop/Grid", "cama").GetComponent<FurnitureShopEntry>().priceLabel.text);
			Assert.Equal("tab_on", GameObject.Find(Shop + "Window/CategoryTabs/Dormitorio/Background").GetComponent<UISprite>().spriteName);

			// Choosing an entry closes the grid and places a new piece, and the OK sprite shows
			// the buy state.
			Click(Entry(Shop + "Window/Shop/Grid", "cama"));
			Assert.False(Shown(Shop + "Window/Shop"));
			Assert.Equal("editbuttons_comprar", GameObject.Find(Hud + "ShopButtons(Clone)/OK").GetComponent<UISprite>().spriteName);
			// The new piece is the last one in the scene's furniture list, so it is dragged from
			// there.
			Drag(SceneManager.Instance.GetSceneFurniture().Last().transform.position, new[] { 5, 6 });
			Do("click " + Hud + "ShopButtons(Clone)/OK");

			// The 800 price comes off the starting 2500 coins: 2500 - 800 = 1700.
			Assert.Equal(1700, AnaInt("coins"));
			Assert.Equal(2000, AnaInt("experience"));
			Assert.Contains(302, User.GetBoughtItems());
			Assert.True(Shown(Shop + "Window/Shop"));
			Do("click " + Shop + "Close");
			// The row ends in 5,6, the cell the piece was dragged to; it is checked after the shop
			// is closed.
			Assert.Contains("6,0,0,5,6", HomeRows());
			Assert.False(Shown(Shop + "Window/Shop"));
			Assert.True(Shown(Hud + "BottomHUD/Btn_Shop"));
			// C2 is the hundreds digit of the coin counter: 1700 gives 7.
			Assert.Equal("7", Label(Hud + "CoinsCount/Bar/Coins/C2"));
		}

		[Fact]
		public void FurnitureShopShowsOnlyTheTvDuringTheTutorialAndRefusesWhatCoinsCannotPay()
		{
			GoHome();
			// Switching to Storage and back rebuilds the shop grid, so the tutorial flag takes
			// effect without reopening the shop.
			User.SetTutorialFinished(false);
			Do("click " + Hud + "BottomHUD/Btn_Shop");
			Do("click " + Shop + "TopTabs/Storage");
			Do("click " + Shop + "TopTabs/Shop");
			Assert.Equal(new[] { "caja con tv" }, Names(Shop + "Window/Shop/Grid"));

			User.SetTutorialFinished(true);
			Do("click " + Shop + "TopTabs/Storage");
			Do("click " + Shop + "TopTabs/Shop");
			int pieces = SceneManager.Instance.GetSceneFurniture().Count;
			// This piece costs more than the 2500 coins held, so confirming it must be refused.
			Click(Entry(Shop + "Window/Shop/Grid", "nevera"));
			Drag(SceneManager.Instance.GetSceneFurniture().Last().transform.position, new[] { 5, 6 });
			Do("click " + Hud + "ShopButtons(Clone)/OK");

			Assert.Equal("No tienes suficiente dinero!", PopUpText());
			// Nothing is charged and the unpaid piece is removed from the scene.
			Assert.Equal(pieces, SceneManager.Instance.GetSceneFurniture().Count);
			Assert.Equal(2500, AnaInt("coins"));
			Assert.True(Shown(Shop + "Window/Shop"));
			// after the refusal a placed piece still moves
			AnswerPopUp("Yes");
			Drag(Tile("Mesa_12").transform.position, new[] { 3, 6 });
			Do("click " + Hud + "ShopButtons(Clone)/OK");
			Assert.Equal(new[] { 3, 6 }, Utils.WorldToISOCell(Tile("Mesa_12").transform.position));
		}

		[Fact]
		public void EditModeMovesTurnsStoresAndPlacesFromStorageThenSavesTheHome()
		{
			GoHome();
			Do("click " + Hud + "BottomHUD/Btn_Shop");

			Drag(Tile("Mesa_12").transform.position, new[] { 3, 6 });
			Assert.False(Shown(Shop + "Window/Shop"));
			// Rotate before OK leaves the table at orientation 2.
			Do("click " + Hud + "ShopButtons(Clone)/Rotate");
			Do("click " + Hud + "ShopButtons(Clone)/OK");
			Assert.Equal(2, Tile("Mesa_12").GetComponent<SpriteInfo>().CurrentOrientation);

			Drag(Tile("Cama_5").transform.position, new[] { 7, 1 });
			// Cancel on a piece that was already placed sends it to storage and takes it out of
			// the scene.
			Do("click " + Hud + "ShopButtons(Clone)/Cancel");
			Assert.Null(Tile("Cama_5"));

			Do("click " + Shop + "TopTabs/Storage");
			Assert.Equal(new[] { "cama", "sofá", "lámpara" }, Names(Shop + "Window/Storage/Grid"));
			Click(Entry(Shop + "Window/Storage/Grid", "sofá"));
			Drag(SceneManager.Instance.GetSceneFurniture().Last().transform.position, new[] { 5, 6 });
			Do("click " + Hud + "ShopButtons(Clone)/OK");
			Assert.Equal(new[] { "cama", "lámpara" }, Names(Shop + "Window/Storage/Grid"));

			Do("click " + Shop + "Close");
			// The table's row carries orientation 2 and cell 3,6, and the sofa from storage sits
			// at 5,6.
			Assert.Equal(new[] { "2,0,0,2,1", "63,0,0,4,1", "13,2,0,3,6", "3,0,0,1,1", "9,0,0,5,6" }, HomeRows());
			// The two pieces still in the storage grid are all that remains in the saved storage
			// list.
			Assert.Equal(new[] { 15, 5 }, AnaList("furniture_storage"));
			// Closing the shop enables the player's movement again.
			Assert.True(GameObject.FindGameObjectWithTag("Player").GetComponent<Player>().enabled);
		}

		[Fact]
		public void HousesTabMovesHomeWhenTheClockRunsOut()
		{
			GoHome();
			Do("click " + Hud + "BottomHUD/Btn_Shop");
			Do("click " + Shop + "TopTabs/Houses");
			// The current house is marked, and clicking it opens no move panel.
			Assert.NotNull(GameObject.Find(Shop + "Window/Houses/Grid/academy/Current"));
			Assert.Equal("13000", Label(Shop + "Window/Houses/Grid/house/Price"));
			Do("click " + Shop + "Window/Houses/Grid/academy");
			Assert.Null(GameObject.Find(Hud + "MoveIn(Clone)"));

			Do("click " + Shop + "Window/Houses/Grid/house");
			// The chosen house is saved at once; the move itself waits for the clock.
			Assert.Equal("house", Ana["house_to_move"]);
			Assert.Null(GameObject.Find(Hud + "MoveIn(Clone)/MoveNow"));   // 12 notes do not pay 13000
			Assert.Equal("01", Label(Hud + "MoveIn(Clone)/Clock/Minutes"));
			// The clock shows one minute, so 130 seconds is enough time for it to run out.
			Engine.RunUntil(() => GameObject.Find(Hud + "MoveIn(Clone)") == null, 130f);
			Until(() => GameObject.FindGameObjectWithTag("Player") != null && Utils.popupInstance != null);

			Assert.Equal("house", server.State.Home(1)["house_name"]);
			Assert.Empty(J.A(server.State.Home(1)["furniture"]));
			// After the move the home holds no furniture, and the pieces from the old home are in
			// storage.
			Assert.Equal(new[] { 8, 15, 1, 5, 62, 12, 2 }, AnaList("furniture_storage"));
			Assert.Equal("", Ana["house_to_move"]);
			Assert.Equal("MoveIn_CompletedText", PopUpText());
			Assert.NotNull(GameObject.Find("MoveInObject"));
			Assert.Equal("house", SceneManager.Instance.currentHouseName);
			Assert.Null(Tile("TV_1"));   // the map's own pieces give way to the player's (none yet)
			Do("click " + Hud + "BottomHUD/Btn_Shop");
			Do("click " + Shop + "TopTabs/Houses");
			Assert.NotNull(GameObject.Find(Shop + "Window/Houses/Grid/house/Current"));
		}

		[Fact]
		public void AMoveTheServerRefusesLeavesThePanelClosable()
		{
			GoHome();
			Do("click " + Hud + "BottomHUD/Btn_Shop");
			Do("click " + Shop + "TopTabs/Houses");
			Do("click " + Shop + "Window/Houses/Grid/house");
			// With the house gone from the server's map, the move fails when the clock ends.
			server.State.Map("houses").Remove("house");
			Engine.RunUntil(() => GameObject.Find(Hud + "Loading") != null, 130f);   // the clock ran out
			Do("wait 1");
			// The loading overlay is gone again one second after the failure, and the move panel
			// stays open so that it can be closed.
			Assert.Null(GameObject.Find(Hud + "Loading"));
			Do("click " + Hud + "MoveIn(Clone)/Close");
			Assert.Null(GameObject.Find(Hud + "MoveIn(Clone)"));
			Assert.Equal("academy", server.State.Home(1)["house_name"]);
		}

		[Fact]
		public void NotesBuyCoinsOnlyAfterConfirmingAndNoMoreThanThePlayerHas()
		{
			GoHome();
			Do("click " + Hud + "CoinsCount/Bar/AddCoins");
			Do("click " + Hud + "BillForMoney/Buy50000");
			// Twelve notes cannot pay for the largest exchange, so the popup only reports it and
			// the notes stay at 12.
			Assert.Equal("No tienes billetes para poder canjear!", PopUpText());
			Do("click " + Hud + "PopUp/Yes");
			Assert.Equal(12, AnaInt("notes"));

			Do("click " + Hud + "BillForMoney/Buy5000");
			// 5 notes buy 5000 coins: the notes go from 12 to 7 and the coins from 2500 to 7500.
			Assert.Equal("Vas a comprar 5000 monedas por 5 billetes.", PopUpText());
			// A popup with a Yes button stays open when its background is clicked.
			Do("click " + Hud + "PopUp/Background");
			Assert.True(Shown(Hud + "PopUp/Yes"));
			Do("click " + Hud + "PopUp/Yes");
			Assert.Equal(7500, AnaInt("coins"));
			Assert.Equal(7, AnaInt("notes"));
			// C3 is the thousands digit of 7500 and N0 is the units digit of 7 notes.
			Assert.Equal("7", Label(Hud + "CoinsCount/Bar/Coins/C3"));
			Assert.Equal("7", Label(Hud + "CoinsCount/Bar/Notes/N0"));
			Do("click " + Hud + "BillForMoney/Close");
			Assert.Null(GameObject.Find(Hud + "BillForMoney"));
		}

		[Fact]
		public void PayPalNotesArriveOnlyOnceThePurchaseIsCompleted()
		{
			GoHome();
			Do("click " + Hud + "CoinsCount/Bar/AddNotes");
			Assert.Equal("0.99€", Label(Hud + "DollarForBills/Buy1/Price"));
			Assert.Equal("29.99€", Label(Hud + "DollarForBills/Buy5/Price"));
			Do("click " + Hud + "DollarForBills/Buy2");
			string url = Engine.OpenedURLs.Single();
			Assert.StartsWith("https://www.sandbox.paypal.com/", url);
			Assert.Contains("&amount=3.99&item_name=Guadalingo Notes&item_number=1", url);
			// The access token is URL-encoded into the address that PayPal notifies.
			Assert.Contains("paypalipn%3Ftoken%3D" + User.GetAccessToken(), url);
			Assert.Equal("PayPalPopUpDescription", PopUpText());

			// Before the server marks the purchase complete, polling adds nothing, and index 1 of
			// the wallet still holds the 12 notes.
			Do("wait 6");
			Assert.Equal(12, User.GetWallet()[1]);
			server.State.CompletePurchase(1, 1);
			// This pack adds 5 notes: 12 + 5 = 17, so the units digit reads 7.
			Until(() => User.GetWallet()[1] == 17);
			Assert.Equal("PayPalSuccessMessage", PopUpText());
			Assert.Equal("7", Label(Hud + "CoinsCount/Bar/Notes/N0"));
			Assert.Equal(17, AnaInt("notes"));
		}

		[Fact]
		public void PayPalRefusedPurchaseShowsTheFailureAndACancelledOneIsNoLongerAwaited()
		{
			GoHome();
			Do("click " + Hud + "CoinsCount/Bar/AddNotes");
			Do("click " + Hud + "DollarForBills/Buy1");
			// A purchase that ends with a Denied status shows the failure message instead of
			// adding notes.
			server.State.CompletePurchase(1, 0, "Denied");
			Until(() => PopUpText() == "PayPalFailedMessage");
			AnswerPopUp("Yes");
			Assert.Null(GameObject.Find(Hud + "DollarForBills"));

			Do("click " + Hud + "CoinsCount/Bar/AddNotes");
			Do("click " + Hud + "DollarForBills/Buy1");
			AnswerPopUp("Yes");   // the PayPal popup's cancel
			// The server completes the purchase after it was cancelled, but the client no longer
			// polls, so after 5 seconds the notes stay at 12 and N0 reads 2.
			server.State.CompletePurchase(1, 0);
			Do("wait 5");
			Assert.Equal(12, User.GetWallet()[1]);
			Assert.Equal("2", Label(Hud + "CoinsCount/Bar/Notes/N0"));
		}

		[Fact]
		public void CoursePanelGreysTheOwnedLevelAndBuysAnotherThroughPayPal()
		{
			GoHome();
			Do("click " + Hud + "TopRightHUD/Btn_MissionDiary");
			Do("click " + Hud + "MissionDiary/MissionDiaryHUD/Base/BuyCourse");
			const string Panel = Hud + "BuyCoursePanel/";
			Assert.Equal("19.99", Label(Panel + "A1/Price"));
			// The level already owned has its Buy collider turned off and its price faded to 0.4
			// alpha.
			Assert.False(GameObject.Find(Panel + "A2/Buy").GetComponent<BoxCollider>().enabled);
			Assert.Equal(0.4f, GameObject.Find(Panel + "A2/Price").GetComponent<UILabel>().alpha);
			Assert.True(GameObject.Find(Panel + "B1/Buy").GetComponent<BoxCollider>().enabled);

			Do("click " + Panel + "B1/Buy");
			Assert.Contains("&amount=29.99&item_name=Guadalingo Courses&item_number=7", Engine.OpenedURLs.Single());
			server.State.CompletePurchase(1, 7);
			// Completing the course purchase shows the second success message and adds to the
			// account's courses.
			Until(() => PopUpText() == "PayPalSuccessMessage2");
			Assert.Contains(9, J.Ints(server.State.Account(1)["courses"]));
			AnswerPopUp("Yes");
			Assert.Null(GameObject.Find(Hud + "BuyCoursePanel"));
			// Closing the panel brings the player back into the house.
			Until(() => GameObject.FindGameObjectWithTag("Player") != null);
		}

		[Fact]
		public void FoodShopBuysByCategoryAndTheFridgeFeedsThePlayerOnFire()
		{
			GoHome();
			Do("click " + Hud + "BottomHUD/Btn_FoodShop");
			const string Food = Hud + "FoodMenu/FoodShop/";
			// The coin counter is six zero-padded digit labels, so 2500 reads 002500.
			Assert.Equal("002500", string.Concat(Enumerable.Range(0, 6).Select(i => Label(Food + "CoinCounter/" + i))));
			Assert.Equal(new[] { "filete", "pollo" }, GameObject.Find(Food + "Grid").GetComponentsInChildren<ItemHUD>().Select(i => i.Name));
			Do("click " + Food + "Grid/Itemfilete");
			Do("click " + Food + "Cooked");
			Assert.True(GameObject.Find(Food + "CookedSelected").activeSelf);
			Do("click " + Food + "Grid/Itemmariscada");
			// This dish costs more than the coins held.
			Assert.Equal("Buy_Not_Enough_Coins", PopUpText());
			// a popup with no button closes when its background is clicked
			Do("click " + Hud + "PopUp/Background");
			Assert.False(Shown(Hud + "PopUp"));
			Do("click " + Food + "Grid/Itempaella");
			// The paella's 200 coins come off the 2500: 2500 - 200 = 2300.
			Assert.Equal(2300, AnaInt("coins"));
			Assert.Equal(new[] { 501, 506, 503, 505 }, AnaList("inventory").Where(i => i > 500));
			Assert.Equal("002300", string.Concat(Enumerable.Range(0, 6).Select(i => Label(Food + "CoinCounter/" + i))));

			Do("click " + Food + "Fridge");
			// OrderBy puts false first and keeps the original order otherwise, so the two items it
			// moves end the list while the rest keep the grid's order.
			Assert.Equal(new[] { "filete", "paella", "manzana", "zumo" }, GameObject.Find(Food + "Grid").GetComponentsInChildren<ItemHUD>().Select(i => i.Name).OrderBy(n => n == "manzana" || n == "zumo"));
			Do("click " + Food + "Grid/Itempaella");
			// One dish leaves the power icon off; the second turns it on, uses up both dishes and
			// sets an on-fire time about an hour ahead.
			Assert.True(GameObject.Find(Food + "PowerCounter/IconDisabled").activeSelf);
			Do("click " + Food + "Grid/Itemfilete");
			Assert.True(GameObject.Find(Food + "PowerCounter/IconEnabled").activeSelf);
			Assert.Equal(new[] { 501, 506 }, AnaList("inventory").Where(i => i > 500));
			Assert.True((DateTime.Parse((string)Ana["on_fire_due_time"]).ToUniversalTime() - DateTime.UtcNow).TotalMinutes > 59);
			Do("click " + Food + "Grid/Itemmanzana");
			// While on fire the player cannot eat any more.
			Assert.Equal("Eat_Cant_Eat_More", PopUpText());

			Do("click " + Food + "Close");
			Assert.Null(GameObject.Find(Hud + "FoodMenu"));
			Assert.NotNull(GameObject.Find(Hud + "BottomHUD/Btn_FoodShop/OnFire"));
		}

		[Fact]
		public void TappingTheFridgeOpensTheFoodShopKeepingOnlyTheWalletOnTheHud()
		{
			GoHome();
			// a tap on the floor presses no button
			Point(Utils.IsoCellToWorld(new[] { 6, 6 }));
			Do("key Mouse0");
			// AudioSources[2] is checked to show that the floor tap played no button sound.
			Assert.NotEqual("fx_button", AudioManager.Instance.AudioSources[2].clip.name);   // the first sound channel's last clip
			ClickWorld(Tile("Nevera_2"));
			Do("wait 0.5");

			Assert.NotNull(GameObject.Find(Hud + "FoodShopHUD/FoodShop/Grid/Itemfilete"));
			// While the fridge's shop is open, the shop button cannot be clicked.
			Assert.StartsWith("cannot click", Do("click " + Hud + "BottomHUD/Btn_Shop"));
			Assert.True(Shown(Hud + "CoinsCount/Bar/Coins"));
			// bought and eaten to 100 from the fridge: the hidden HUD's food button goes on fire
			foreach (string button in new[] { "Grid/Itemfilete", "Cooked", "Grid/Itempaella", "Fridge", "Grid/Itempaella", "Grid/Itemfilete" })
				Do("click " + Hud + "FoodShopHUD/FoodShop/" + button);
			Do("click " + Hud + "FoodShopHUD/FoodShop/Close");
			Assert.True(Shown(Hud + "BottomHUD/Btn_Shop"));
			Assert.True(Shown(Hud + "BottomHUD/Btn_FoodShop/OnFire"));
		}

		[Fact]
		public void OnFireIndicatorCountsDownThenTurnsBackToNormal()
		{
			// The due time is set before GoHome so that the login loads it; 90 seconds ahead shows
			// as 01 minutes.
			Ana["on_fire_due_time"] = DateTime.UtcNow.AddSeconds(90).ToString("yyyy-MM-ddTHH:mm:ssZ");
			GoHome();
			const string Button = Hud + "BottomHUD/Btn_FoodShop/";
			Assert.NotNull(GameObject.Find(Button + "OnFire"));
			Assert.Null(GameObject.Find(Button + "Normal"));
			Assert.Equal("01", Label(Button + "OnFireCounter/Minutes"));
			// 95 seconds passes the due time, so the button goes back to normal and the countdown
			// is removed.
			Do("wait 95");
			Assert.NotNull(GameObject.Find(Button + "Normal"));
			Assert.Null(GameObject.Find(Button + "OnFireCounter"));
		}
	}
}
