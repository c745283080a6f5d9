/*
 * These tests cover the phone opened from the House HUD (or inside the message board scene), the
 * gift menu opened from a profile, and both the new and the old photo gallery. Assertions read the
 * UI and also the fake server's state: its messages list and each player's inventory, fetched
 * through Message and Owned. SavePhotos writes photo and thumbnail files to the persistent
 * Screenshots folder before a gallery opens, so the gallery lists them. Dispose fails any test
 * that logged an error.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Obj = System.Collections.Generic.Dictionary<string, object>;

namespace Tests
{
	// Jobs J1-J9: the phone opened from the House HUD (tabs, inbox, compose, gifts, ranking, camera and gallery), the gift menu,
	// the message board scene and the old phone menu with its gallery. The tourism links (J9): MissionTests, from their hotspot.
	public class PhoneTests : EngineTest
	{
		const string Phone = "MobilePanel/Anchor/Phone/";
		const string Inbox = Phone + "Messages/";

		// Each job runs without a logged error or exception.
		public override void Dispose()
		{
			// The log is read before base.Dispose, and the assertion runs after it, so teardown
			// completes even when the test fails.
			string errors = string.Join("\n", Engine.LogErrors);
			base.Dispose();
			Assert.Equal("", errors);
		}

		// Ana logs in and lands in her house.
		static void Home()
		{
			GoHome("ana@example.com", "ana123");
			Do("wait 1");
			Assert.Equal("House", Application.loadedLevelName);
		}

		static void OpenPhone()
		{
			Home();
			Do("click " + HousePhoneButton);
			Assert.NotNull(GameObject.Find(Phone + "General"));
		}

		const string HousePhoneButton = "Panel/TopRightHUD/Btn_Phone";

		/// <summary>
		/// Returns one component per direct child, in order; a child without the component yields a
		/// null entry.
		/// </summary>
		static List<T> Rows<T>(string table) where T : Component
		{
			return GameObject.Find(table).transform.Cast<Transform>().Select(t => t.GetComponent<T>()).ToList();
		}

		/// <summary>
		/// Returns null when no message has that id, which the delete and gift tests rely on.
		/// </summary>
		Obj Message(string id) { return server.State.List("messages").Cast<Obj>().FirstOrDefault(m => J.S(m["_id"]) == id); }

		List<int> Owned(int player, string key) { return J.Ints(server.State.Player(player)[key]); }

		[Fact]
		public void PhoneOpensFromTheHouseHudAndItsButtonsToggleTheTabs()
		{
			OpenPhone();
			// The open phone hides the house's bottom HUD; closing the phone brings it back.
			Assert.False(Shown("Panel/BottomHUD/Btn_Food"));

			Do("click " + Phone + "General/Messages");
			Assert.True(Shown(Inbox + "Table"));
			Do("click " + Phone + "General/Ranking");
			// The tabs are exclusive: opening Ranking hides the inbox, and pressing Ranking again
			// closes it.
			Assert.False(Shown(Inbox + "Table"));
			Assert.True(Shown(Phone + "Ranking"));
			Do("click " + Phone + "General/Ranking");
			Assert.False(Shown(Phone + "Ranking"));

			Do("click " + Phone + "General/Close");
			// One step lets the close take effect.
			Engine.Step();
			Assert.False(Shown("MobilePanel"));
			Assert.True(Shown("Panel/BottomHUD/Btn_Food"));
		}

		[Fact]
		public void InboxListsNewestFirstOpensMarksReadRepliesAndDeletes()
		{
			OpenPhone();
			Do("click " + Phone + "General/Messages");

			List<MessageEntry> rows = Rows<MessageEntry>(Inbox + "Table");
			// The ids come newest first, and m0003 is not among them.
			Assert.Equal(new[] { "m0005", "m0004", "m0002", "m0001" }, rows.Select(r => r.Message.messageId));
			Assert.All(rows, r => Assert.Equal("Dani", Text(r, "Closed/Player")));
			Assert.Equal("Mobile_Gift_Received", Text(rows[0], "Closed/Message"));
			// A closed row shows a cut preview that ends in three dots.
			Assert.Equal("Mañana hay concierto en la plaza. ¿Vienes conmig...", Text(rows[1], "Closed/Message"));
			Assert.True(rows[2].transform.Find("Gift/Footer/Accept").gameObject.activeSelf);

			Click(rows[3], "Closed");
			Assert.Equal("¡Hola Ana! ¿Jugamos al ahorcado esta tarde?", Text(rows[3], "Open/Message"));
			// Opening a message adds user 1 to its read list on the server.
			Assert.Contains(1, J.Ints(Message("m0001")["read"]));

			Click(rows[3], "Open/Footer/Reply");
			Assert.Equal("Dani", Label(Inbox + "NewMessage/To"));
			Do("click " + Inbox + "NewMessage/Back");

			Click(rows[1], "Closed");
			Click(rows[1], "Open/Footer/Delete");
			// Delete removes the message on the server and its row from the table.
			Assert.Null(Message("m0004"));
			Assert.Equal(new[] { "m0005", "m0002", "m0001" }, Rows<MessageEntry>(Inbox + "Table").Select(r => r.Message.messageId));
		}

		[Fact]
		public void AcceptingAGiftGivesTheItemAndRejectingReturnsItToTheSender()
		{
			OpenPhone();
			Do("click " + Phone + "General/Messages");
			List<MessageEntry> rows = Rows<MessageEntry>(Inbox + "Table");

			Click(rows[2], "Closed");
			Click(rows[2], "Gift/Footer/Accept");
			// Accepting gives item 23 both in the server inventory and in the local bought items,
			// and consumes the message.
			Assert.Contains(23, Owned(1, "inventory"));
			Assert.Contains(23, User.GetBoughtItems());
			Assert.Null(Message("m0002"));

			// Rows are read again because the table was rebuilt; row 0 is now the other gift,
			// m0005.
			rows = Rows<MessageEntry>(Inbox + "Table");
			Click(rows[0], "Closed");
			Click(rows[0], "Gift/Footer/Reject");
			// Rejecting returns item 503 to the sender, user 3, and not to the receiver.
			Assert.Contains(503, Owned(3, "inventory"));
			Assert.DoesNotContain(503, Owned(1, "inventory"));
			Assert.Equal(new[] { "m0004", "m0001" }, Rows<MessageEntry>(Inbox + "Table").Select(r => r.Message.messageId));
		}

		[Fact]
		public void ComposeSendsToTheFriendsPickedInTheSelector()
		{
			OpenPhone();
			Do("click " + Phone + "General/Messages");
			Do("click " + Inbox + "New");
			Do("click " + Inbox + "NewMessage/Add");

			// The selector lists the player's friends, which is a single entry here.
			List<MobileFriendEntry> friends = Rows<MobileFriendEntry>("Selector/Table");
			Assert.Equal(new[] { "Dani" }, friends.Select(f => f.playerLabel.text));
			Click(friends[0]);
			Assert.True(friends[0].transform.Find("Selected").gameObject.activeSelf);
			Do("click Selector/Accept");
			Engine.Step();
			Assert.False(Shown("Selector"));
			Assert.Equal("Dani", Label(Inbox + "NewMessage/To"));

			Do("type " + Inbox + "NewMessage/Input ¿Quedamos mañana?");
			Do("click " + Inbox + "NewMessage/Send");
			Obj sent = server.State.List("messages").Cast<Obj>().Last();
			Assert.Equal("¿Quedamos mañana?", sent["message"]);
			// The stored message is addressed to a list of user ids.
			Assert.Equal(new[] { 3 }, J.Ints(sent["user_to"]));
			MessageEntry top = Rows<MessageEntry>(Inbox + "Table")[0];
			Assert.Equal("¿Quedamos mañana?", Text(top, "Closed/Message"));
			// The own sent message goes to the top of the table with the sent icon.
			Assert.True(top.transform.Find("SentIcon").gameObject.activeSelf);
		}

		[Fact]
		public void AMessageWithNoReceiverIsRefusedAndNothingIsStored()
		{
			OpenPhone();
			Do("click " + Phone + "General/Messages");
			// Without a receiver, Send stores nothing and the inbox keeps its four rows.
			int count = server.State.List("messages").Count;

			Do("click " + Inbox + "New");
			Do("type " + Inbox + "NewMessage/Input Hola");
			Do("click " + Inbox + "NewMessage/Send");

			Assert.Equal(count, server.State.List("messages").Count);
			Assert.Equal(4, Rows<MessageEntry>(Inbox + "Table").Count);
		}

		[Fact]
		public void GiftMenuListsOwnedItemsAndAPickedOneIsSentFromThePhone()
		{
			Home();
			GameObject profile = HUDManager.Instance.InstantiateHUDWithPath("Prefabs/Multiplayer/ProfileMultiplayer", "ProfileMultiplayer");
			ProfileMultiplayerHUD hud = profile.GetComponentInChildren<ProfileMultiplayerHUD>();
			hud.Initialize(null, null);
			hud.SetPlayer("Dani", 3, 0, false, new List<int> { 11, 21, 31, 41 }, Gender.MALE);
			Engine.Step();
			// The button is found by its message function, including inactive buttons.
			Click(profile.GetComponentsInChildren<UIButtonMessage>(true).First(b => b.functionName == "OnMakeGiftPressed"));

			const string Menu = "GiftMenu(Clone)/GiftMenuHUD/";
			Assert.True(Shown(Menu + "PortraitLocation/PlayerMultiplayerPortrait/CharacterBoy(Clone)"));   // Dani's, not Ana's (a girl)
			// Each category lists only the items the player owns.
			Assert.Equal(new[] { "camiseta azul" }, Rows<ItemHUD>(Menu + "Clothes/Grid").Select(i => i.Name));
			Do("click " + Menu + "FurnitureButton");
			Assert.Equal(new[] { "sofá", "lámpara" }, Rows<ItemHUD>(Menu + "Furniture/Grid").Select(i => i.Name));
			Do("click " + Menu + "FoodButton");
			Assert.False(Shown(Menu + "Furniture"));
			List<ItemHUD> food = Rows<ItemHUD>(Menu + "Food/Grid");
			Assert.Equal(new[] { "manzana", "zumo" }, food.Select(i => i.Name));

			// Picking an item closes the menu and opens the phone's gift message, already
			// addressed to the profile's player.
			Click(food[1]);
			Assert.False(Shown("GiftMenu(Clone)"));
			Assert.Equal("Dani", Label(Inbox + "GiftMessage/To"));
			int count = server.State.List("messages").Count;
			// Sending with empty text stores nothing.
			Do("click " + Inbox + "GiftMessage/Send");
			Assert.Equal(count, server.State.List("messages").Count);

			Do("type " + Inbox + "GiftMessage/Input Para ti");
			Do("click " + Inbox + "GiftMessage/Send");
			Obj sent = server.State.List("messages").Cast<Obj>().Last();
			// The sent item, 506, leaves both the server inventory and the local bought items.
			Assert.Equal(506, J.Int(sent["asset_id"]));
			Assert.DoesNotContain(506, Owned(1, "inventory"));
			Assert.DoesNotContain(506, User.GetBoughtItems());
			Assert.Equal("Mobile_Gift_Sended", Text(Rows<MessageEntry>(Inbox + "Table")[0], "Closed/Message"));
		}

		[Fact]
		public void MessageBoardSceneShowsOnlyTheInboxAndGoesBackHome()
		{
			Home();
			Application.LoadLevel("MessageBoard");
			Do("wait 1");

			// In this scene the phone's general tab and the board's veil stay hidden, and only the
			// inbox is shown.
			Assert.False(Shown(Phone + "General"));
			Assert.False(Shown("MessageBoard/Panel/Veil"));
			Assert.Equal(4, Rows<MessageEntry>(Inbox + "Table").Count);
			Do("click MessageBoard/Panel/Back");
			Assert.Equal("House", Application.loadedLevelName);
		}

		[Fact]
		public void RankingListsThePlayersByScore()
		{
			OpenPhone();
			Do("click " + Phone + "General/Ranking");

			List<RankingEntry> rows = Rows<RankingEntry>(Phone + "Ranking/View/Table");
			// Each row reads "position name score", with the highest score first.
			Assert.Equal(new[] { "1 Dani 340", "2 Ana 120" }, rows.Select(r => Text(r, "Position") + " " + Text(r, "Name") + " " + Text(r, "Score")));
			// Each portrait uses the prefab matching that player's gender.
			Assert.Equal(new[] { "CharacterBoy(Clone)", "CharacterGirl(Clone)" }, rows.Select(r => r.portraitManager.transform.GetChild(0).name));
		}

		static string Shots { get { return Application.persistentDataPath + "/Screenshots/"; } }

		// Photos of distinct shapes, so the viewer's image height tells which one is shown.
		static void SavePhotos(params int[] heights)
		{
			Directory.CreateDirectory(Shots);
			for (int i = 0; i < heights.Length; i++)
			{
				// Files are numbered with two digits from 00; every thumbnail is 2x2, and each
				// photo's height comes from the argument.
				File.WriteAllBytes(Shots + "photo_" + i.ToString("00") + ".png", new Texture2D(4, heights[i]).EncodeToPNG());
				File.WriteAllBytes(Shots + "thumbnail_" + i.ToString("00") + ".png", new Texture2D(2, 2).EncodeToPNG());
			}
		}

		[Fact]
		public void CameraTakesAPhotoThatTheGalleryShowsAndDeletes()
		{
			OpenPhone();
			Do("click " + Phone + "General/Camera");
			Assert.False(Shown(Phone + "General"));
			Do("click " + Phone + "Camera/Shoot");
			Do("wait 2");

			Assert.True(File.Exists(Shots + "photo_00.png"));
			Assert.True(File.Exists(Shots + "thumbnail_00.png"));
			Assert.True(Shown(Phone + "Gallery/Maximized"));
			// The grid has 18 children even with one photo, the same 18 that fill the gallery in
			// the full-gallery test.
			Assert.Equal(18, GameObject.Find(Phone + "Gallery").GetComponent<GalleryTab>().photoGrid.transform.childCount);

			Do("click " + Phone + "Gallery/Maximized/Delete");
			Assert.False(File.Exists(Shots + "photo_00.png"));
			Assert.False(Shown(Phone + "Gallery/Maximized"));
		}

		// Each photo the viewer leaves (for the next one or back to the grid) has its texture released.
		[Fact]
		public void GalleryViewerStepsThroughThePhotosWrapsAndReleasesEachPhotoItLeaves()
		{
			SavePhotos(2, 8);
			OpenPhone();
			Do("click " + Phone + "General/Gallery");
			Click(Rows<GalleryEntry>(Phone + "Gallery/Scroll/Grid")[0]);

			UITexture image = GameObject.Find(Phone + "Gallery/Maximized/Image").GetComponent<UITexture>();
			// The viewer's height differs for each photo, so it shows which photo is displayed.
			Assert.Equal(720, image.height);
			Texture left = image.mainTexture;
			Do("click " + Phone + "Gallery/Maximized/Next");
			Assert.Equal(1040, image.height);
			// The texture left behind compares equal to null, which in Unity means it was
			// destroyed.
			Assert.True(left == null);
			// Next from the last photo wraps around to the first.
			Do("click " + Phone + "Gallery/Maximized/Next");
			Assert.Equal(720, image.height);
			Do("click " + Phone + "Gallery/Maximized/Previous");
			Assert.Equal(1040, image.height);
			left = image.mainTexture;
			Do("click " + Phone + "Gallery/Maximized/Back");
			Assert.True(left == null);
		}

		[Fact]
		public void CameraRefusesAPhotoWhenTheGalleryIsFull()
		{
			// Eighteen photos fill the gallery: Shoot shows the no-space pop-up and writes no
			// file.
			SavePhotos(Enumerable.Repeat(2, 18).ToArray());
			OpenPhone();
			Do("click " + Phone + "General/Camera");
			Do("click " + Phone + "Camera/Shoot");

			Assert.Equal("PhotoGallery_NoSpaceTitle", Object.FindObjectOfType<PopUp>().titleLabel.text);
			Assert.Equal(18, Directory.GetFiles(Shots, "photo_*.png").Length);
		}

		static void OpenOldGallery()
		{
			Home();
			// Instantiates the old phone menu prefab directly and opens its gallery.
			HUDManager.Instance.InstantiateHUDPrefab(Resources.Load<GameObject>("Prefabs/MobilePanel/MobilePanel"), "MobilePanel");
			Do("click MobilePanel/Gallery");
		}

		/// <summary>
		/// Ordinal sorting keeps the file order the same on every platform.
		/// </summary>
		static string[] ShotFiles() { return Directory.GetFiles(Shots).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal).ToArray(); }

		[Fact]
		public void OldPhoneMenuOpensTheOldGalleryAndItsPhotoViewer()
		{
			SavePhotos(2, 8);
			OpenOldGallery();

			Assert.False(Shown("MobilePanel"));
			// The old list numbers its slots from 1 while the files start at 00, so slot Photo_2
			// is photo_01.
			Assert.True(Shown("GalleryList/Photos/Photo_2/Trash"));
			Assert.True(Shown("GalleryList/Photos/Photo_3/Unlock"));
			Assert.True(Shown("GalleryList/Photos/Photo_4/Lock"));
			Do("click GalleryList/Photos/Photo_2/PhotoIcon");
			Assert.Equal("PhotoGallery_Photo 2 / 2", Label("photoInfo/Title"));

			Do("type photoInfo/Description La plaza");
			// Submitting stores the description in PlayerPrefs under the slot's number.
			GameObject.Find("photoInfo/Description").GetComponent<UIInput>().Submit();
			Assert.Equal("La plaza", PlayerPrefs.GetString("Photo_2_Description"));
			Do("click photoInfo/Previous");
			Assert.Equal("PhotoGallery_Photo 1 / 2", Label("photoInfo/Title"));

			Do("click photoInfo/Delete");
			Click(Object.FindObjectOfType<PopUp>(), "Yes");
			// After photo 1 is deleted, the former photo 2 becomes 1 of 1 and its description
			// moves with it.
			Assert.Equal("PhotoGallery_Photo 1 / 1", Label("photoInfo/Title"));
			Assert.Equal("La plaza", GameObject.Find("photoInfo/Description").GetComponent<UIInput>().value);
			Assert.Equal(new[] { "photo_00.png" }, Directory.GetFiles(Shots, "photo_*.png").Select(Path.GetFileName));

			Do("click photoInfo/TakePhoto");
			Assert.True(Shown("GalleryCamera(Clone)/Anchor/Phone/Camera"));
		}

		// A photo deleted from the old gallery's list or from its viewer: the later photos, their thumbnails and descriptions move down one.
		[Fact]
		public void OldGalleryRenumbersTheLaterPhotosThumbnailsAndDescriptionsOnADeletion()
		{
			SavePhotos(2, 4, 8);
			byte[] second = File.ReadAllBytes(Shots + "photo_01.png");
			// The description belongs to the second photo, slot 2.
			PlayerPrefs.SetString("Photo_2_Description", "La plaza");
			OpenOldGallery();

			Do("click GalleryList/Photos/Photo_1/Trash");
			Click(Object.FindObjectOfType<PopUp>(), "Yes");
			Assert.Equal(new[] { "photo_00.png", "photo_01.png", "thumbnail_00.png", "thumbnail_01.png" }, ShotFiles());
			// Deleting slot 1 renames the second photo to photo_00 unchanged, and the third to
			// photo_01.
			Assert.Equal(second, File.ReadAllBytes(Shots + "photo_00.png"));

			Do("click GalleryList/Photos/Photo_1/PhotoIcon");
			// The description moved down with its photo to slot 1.
			Assert.Equal("La plaza", GameObject.Find("photoInfo/Description").GetComponent<UIInput>().value);
			Do("click photoInfo/Delete");
			Click(Object.FindObjectOfType<PopUp>(), "Yes");
			Assert.Equal(new[] { "photo_00.png", "thumbnail_00.png" }, ShotFiles());
		}
	}
}
