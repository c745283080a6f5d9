/*
 * Drives the House scene and the helpers it uses through the Play commands a player would type,
 * then checks the scene graph, singletons and PlayerPrefs. Most tests begin with GoHome, which
 * logs in and waits for the avatar. The sound and curtain tests call their singletons directly
 * without logging in. Hud is the shared prefix for HUD paths. Tap and Cell convert between iso
 * cells and world points through Utils, so positions are asserted as [x, y] cell pairs.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Jobs B1-B13: the House (Academy) scene as the login routes to it, its tile map, walking, camera,
	// city map, wallet, sound, HUD manager, dancing, curtains, portrait, UI helpers and the Work scene.
	public class HouseTests : EngineTest
	{
		const string Hud = "House/Panel/";

		static int[] Cell(GameObject go)
		{
			return Utils.WorldToISOCell(go.transform.position);
		}

		// A click of the left button on the world point of an iso cell, or a long press there.
		static void Tap(int[] cell, bool hold = false)
		{
			// The pointer moves to the screen projection of the cell's world point. A hold sends
			// press and release as two commands instead of one key command.
			Point(Utils.IsoCellToWorld(cell));
			if (hold)
				Do("press Mouse0");
			Do(hold ? "release Mouse0" : "key Mouse0");
		}

		static GameObject Child(GameObject parent)
		{
			// The name "Widget" is what the toggle test's click path ends in.
			GameObject go = new GameObject("Widget");
			go.transform.parent = parent.transform;
			return go;
		}

		[Fact]
		public void HouseLoadsTheHomeAndItsHudButtonsOpenTheirPanels()
		{
			GoHome("ana@example.com", "ana123");

			Assert.Equal("academy", SceneManager.Instance.currentHouseName);
			Assert.NotNull(GameObject.Find("SceneRoot/Furniture/Furniture_CajaRadio_62"));
			Assert.Equal("music_office", AudioManager.Instance.AudioSources[0].clip.name);

			Do("click " + Hud + "TopRightHUD/Btn_Glossary");
			Assert.NotNull(GameObject.Find(Hud + "Glossary"));
			// DestroyImmediate removes the glossary at once, not at the end of the frame, so the
			// food panel opens on a clean HUD.
			Object.DestroyImmediate(GameObject.Find(Hud + "Glossary"));

			Do("click " + Hud + "BottomHUD/Btn_Food");
			Assert.NotNull(GameObject.Find(Hud + "FoodPanel/FoodShop"));
			Assert.False(Shown(Hud + "BottomHUD/Btn_Food"));
			Do("click " + Hud + "FoodPanel/FoodShop/Close");
			Assert.Null(GameObject.Find(Hud + "FoodPanel"));

			Do("click " + Hud + "BottomHUD/Btn_Missions");
			Assert.False(Shown(Hud + "BottomHUD/Btn_Missions"));
			Assert.Equal("En el aeropuerto", Label("MissionBriefing(Clone)/Name"));
			Do("click MissionBriefing(Clone)/Close");   // the briefing itself: DiaryTests (E15)
			Assert.True(Shown(Hud + "BottomHUD/Btn_Missions"));

			PlayerPrefs.SetInt("VisitUser", 3);
			Do("click " + Hud + "TopRightHUD/Btn_Settings");
			// Answering Yes clears the VisitUser key that was just set, and the player stays in
			// the House scene.
			Do("click " + Hud + "PopUp/Yes");
			Assert.False(PlayerPrefs.HasKey("VisitUser"));
			Assert.Equal("House", Application.loadedLevelName);

			Do("click " + Hud + "TopRightHUD/Btn_Phone");
			Assert.NotNull(GameObject.Find(Hud + "MobilePanel"));
			Assert.False(Shown(Hud + "TopRightHUD/Btn_Phone"));
		}

		[Fact]
		public void TileMapKeepsTheWalkableGridAsTilesComeAndGo()
		{
			GoHome("ana@example.com", "ana123");
			bool[,] grid = SceneManager.Instance.GetWalkableTiles();

			// A 10 × 8 floor gives 80 tiles. The grid is indexed [x, y].
			Assert.Equal(10 * 8, GameObject.Find("SceneRoot/Floor").transform.childCount);
			Assert.False(grid[0, 3]);                 // back wall
			Assert.False(grid[7, 1] || grid[8, 1]);   // the bed takes two cells
			Assert.False(grid[4, 1]);                 // the radio
			Assert.True(grid[4, 4] && grid[5, 5]);

			// The grid array fetched above is read again after CalculateWalkableTiles, so the test
			// relies on the recalculation filling that same array in place.
			GameObject sofa = SceneManager.Instance.AddTileToLayer("furniture", 8, 0, 1, 5, 5, 0, "Furniture", false);
			SceneManager.Instance.CalculateWalkableTiles();
			Assert.Equal("Furniture_Sofa_8", sofa.name);
			Assert.False(grid[5, 5] || grid[5, 6]);   // turned: two cells along y
			Assert.True(grid[6, 5]);

			SceneManager.Instance.RemoveTileFromLayer(sofa);
			// The tile is dropped from the layer before it is destroyed, and the grid is
			// recalculated before its cells read as free again.
			Object.DestroyImmediate(sofa);
			SceneManager.Instance.CalculateWalkableTiles();
			Assert.True(grid[5, 5] && grid[5, 6]);
		}

		[Fact]
		public void TappingTheFloorWalksThePlayerThereButNotIntoAWall()
		{
			GameObject player = GoHome("ana@example.com", "ana123");
			Assert.Equal(new[] { 4, 4 }, Cell(player));

			Tap(new[] { 6, 6 });
			// Walk turns on as soon as the tap lands and is off again once the player reaches 6,
			// 6.
			Assert.True(player.GetComponent<CharacterAnimatorMecanim>().StateMachine.GetBool("Walk"));
			Engine.Run(3f);
			Assert.Equal(new[] { 6, 6 }, Cell(player));
			Assert.False(player.GetComponent<CharacterAnimatorMecanim>().StateMachine.GetBool("Walk"));

			// Neither a tap on the wall nor a long press moves the player, who is still at 6, 6
			// three seconds later.
			Tap(new[] { 0, 6 });                      // a wall
			Tap(new[] { 3, 3 }, true);                // a long press is no tap
			Engine.Run(3f);
			Assert.Equal(new[] { 6, 6 }, Cell(player));
		}

		[Fact]
		public void RightDragPansWithinTheBoundsAndTheWheelZooms()
		{
			GoHome("ana@example.com", "ana123");
			Transform cam = Camera.main.transform;

			// The screen is 1280 × 720 and 640, 360 is its centre. A 20 px drag left and 10 px up
			// moves the camera right by 0.2 to 0.3.
			Do("point 640 360");
			Do("press Mouse1");
			Do("point 620 350");
			Assert.InRange(cam.position.x, 0.2f, 0.3f);
			Do("point 0 360");
			Do("release Mouse1");
			// Dragging to the left edge clamps the camera: half the view is 4 × 16/9 ≈ 7.11, so x
			// stops at 8 − 7.11 ≈ 0.89.
			Assert.Equal(8f - 4f * 16f / 9f, cam.position.x, 3);   // right edge of panBounds minus half the view

			for (int i = 0; i < 30; i++)
				Do("wheel 0.5");
			// Thirty wheel steps overshoot, and the orthographic size stays at the minimum of
			// about 2.
			Assert.InRange(Camera.main.orthographicSize, 2f, 2.1f);   // clamped at minZoom

			// at full zoom-out a drag still moves the view by the drag, and no further than the bounds
			for (int i = 0; i < 60; i++)
				Do("wheel -0.5");
			float x = cam.position.x;
			Do("press Mouse1");
			Do("point 10 360");
			// The pointer was left at x 0, so the drag is 10 px. A pixel covers 2·size/720 world
			// units, so the camera moves by 10 × 2·size/720 = 20·size/720.
			Assert.Equal(x - 20f * Camera.main.orthographicSize / 720f, cam.position.x, 3);
			Do("point 1280 360");
			Do("release Mouse1");
			// Dragging right to 1280 stops at the left bound: −8 plus half the view width, size ×
			// 16/9.
			Assert.Equal(-8f + Camera.main.orthographicSize * 16f / 9f, cam.position.x, 3);

			// a short turn of the wheel: the zoom eases on to its target after the wheel stops
			Do("wheel 0.2");
			Do("wait 2");
			// From full zoom-out at size 4, a 0.2 turn lowers the target by 0.2 × 7.5 = 1.5, and
			// after two seconds the size has eased to 2.5.
			Assert.Equal(4f - 0.2f * 7.5f, Camera.main.orthographicSize, 2);
		}

		[Fact]
		public void CityMapClosesAtHomeAndLeadsToTheHubAndTheMissionPlaces()
		{
			GoHome("ana@example.com", "ana123");

			Do("click " + Hud + "TopRightHUD/Btn_Map");
			// The label shows its key, Map_CoffeeShop, as text.
			Assert.Equal("Map_CoffeeShop", Label(Hud + "Map/Map/MapImage/Tags/MapTagCoffeeShop/Label"));
			Assert.False(Shown(Hud + "TopRightHUD/Btn_Map"));
			// ShowMap on an already open map returns that map rather than opening a second one.
			Assert.Same(GameObject.Find(Hud + "Map"), HUDManager.Instance.ShowMap());
			Do("click " + Hud + "Map/Map/MapImage/Buttons/MyHome");
			Assert.Null(GameObject.Find(Hud + "Map"));
			Assert.True(Shown(Hud + "TopRightHUD/Btn_Map"));

			Do("click " + Hud + "TopRightHUD/Btn_Map");
			Do("click " + Hud + "Map/Map/MapImage/Buttons/CoffeeShop");
			Assert.Equal("Mission", Application.loadedLevelName);
			Assert.Equal(10007, User.GetMissionID());

			GoHome("ana@example.com", "ana123");
			PlayerPrefs.SetInt("VisitUser", 3);
			Do("click " + Hud + "TopRightHUD/Btn_Map");
			Do("click " + Hud + "Map/Map/MapImage/Buttons/Host");
			// The Host button sets VisitUser to 0, not the 3 set above, and reloads the House.
			Assert.Equal(0, PlayerPrefs.GetInt("VisitUser", -1));
			Assert.Null(GameObject.Find(Hud + "Map"));   // the House came back without it

			Do("click " + Hud + "TopRightHUD/Btn_Map");
			Do("click " + Hud + "Map/Map/MapImage/Buttons/Lounge");
			Assert.Equal("MultiplayerHub", Application.loadedLevelName);
			Assert.Equal("lounge", PlayerPrefs.GetString("MultiplayerScene"));
		}

		[Fact]
		public void WalletShowsCoinsAndNotesDigitByDigitAndOpensTheExchangePanels()
		{
			GoHome("ana@example.com", "ana123");
			// Coins are padded to six digits and C0 shows the last one. For example, 1234 gives
			// "001234", so C0 reads "4" and C5 reads "0".
			string coins = User.GetWallet()[0].ToString().PadLeft(6, '0');
			for (int i = 0; i < 6; i++)
				Assert.Equal(coins[5 - i].ToString(), Label(Hud + "CoinsCount/Bar/Coins/C" + i));
			Assert.Equal("2", Label(Hud + "CoinsCount/Bar/Notes/N0"));
			Assert.Equal("1", Label(Hud + "CoinsCount/Bar/Notes/N1"));

			Do("click " + Hud + "CoinsCount/Bar/AddCoins");
			Assert.NotNull(GameObject.Find(Hud + "BillForMoney"));
			Do("click " + Hud + "CoinsCount/Bar/AddNotes");
			// Opening the notes exchange closes the coins exchange, so at most one of the two is
			// open.
			Assert.Null(GameObject.Find(Hud + "BillForMoney"));
			Assert.NotNull(GameObject.Find(Hud + "DollarForBills"));

			HUDManager.Instance.ShowManagedHUDElements(false);
			// Hiding scales the managed elements to nothing, which Shown reads as hidden, while
			// GetCoinsCount still finds the coins counter.
			Assert.False(Shown(Hud + "CoinsCount/Bar/Coins"));
			Assert.NotNull(HUDManager.Instance.GetCoinsCount());
			HUDManager.Instance.ShowManagedHUDElements(true);
			Assert.True(Shown(Hud + "CoinsCount/Bar/Coins"));
		}

		[Fact]
		public void SoundKeepsItsChannelsMutesAllButVoicesAndSavesARecording()
		{
			AudioManager audio = AudioManager.Instance;
			audio.PlayMusic("music_office");
			audio.PlayFX("fx_coin");
			// Channel 0 is music and loops; channel 2 takes FX.
			Assert.True(audio.AudioSources[0].isPlaying && audio.AudioSources[0].loop);
			Assert.Equal("fx_coin", audio.AudioSources[2].clip.name);
			audio.PlayMusic("music_none");
			audio.PlayAmbient("ambient_none");
			audio.PlayFX("fx_none");
			// The *_none names leave the music channel on its old clip and start nothing on
			// channels 1 and 3.
			Assert.Equal("music_office", audio.AudioSources[0].clip.name);
			Assert.False(audio.AudioSources[1].isPlaying || audio.AudioSources[3].isPlaying);

			audio.Mute();
			audio.PlayFX("fx_button");
			audio.PlayVoice("fx_pop");
			Assert.True(audio.AudioSources[0].mute);
			// While muted, music is muted and FX are dropped (channel 2 keeps fx_coin), but the
			// voice on channel 6 plays unmuted.
			Assert.Equal("fx_coin", audio.AudioSources[2].clip.name);
			Assert.Equal("fx_pop", audio.AudioSources[6].clip.name);
			Assert.False(audio.AudioSources[6].mute);

			audio.UnMute();
			audio.StartRecording();
			audio.PlayFX("fx_error");
			// While recording, FX are dropped; after StopRecording they play again.
			Assert.Equal("fx_coin", audio.AudioSources[2].clip.name);
			audio.StopRecording();
			audio.PlayFX("fx_error");
			Assert.Equal("fx_error", audio.AudioSources[2].clip.name);
			string path = Path.Combine(Application.persistentDataPath, "rec.wav");
			audio.SaveRecording(path);
			byte[] wav = File.ReadAllBytes(path);
			Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
			// A canonical WAV file holds its sample rate as a 32-bit little-endian integer at byte
			// 24, which must equal the voice-chat frequency.
			Assert.Equal(VoiceChatSettings.Instance.Frequency, System.BitConverter.ToInt32(wav, 24));
		}

		[Fact]
		public void DancingAtTheRadioWalksThereAndFillsTheEntertainmentNeed()
		{
			GameObject player = GoHome("ana@example.com", "ana123");

			Do("click " + Hud + "BottomHUD/Btn_Fun");
			Do("click " + Hud + "EntertainmentMenu/Dance");
			Assert.Null(GameObject.Find(Hud + "EntertainmentMenu"));
			// Choosing Dance closes the menu at once; the dance animation starts only after the
			// walk to the radio.
			Engine.RunUntil(() => player.GetComponent<SkeletonAnimation>().AnimationName == "Dance_02", 10f);

			// The radio stands at 4, 1, which is not walkable, so the player dances on the cell in
			// front of it.
			Assert.Equal(new[] { 4, 2 }, Cell(player));
			Assert.Equal(0.25f, GameObject.Find(Hud + "TopLeftHUD/Entertainment").GetComponent<UIProgressBar>().value, 2);
			Color fill = GameObject.Find(Hud + "TopLeftHUD/Entertainment/Fill").GetComponent<UISprite>().color;
			// Green is rounded to two places before the compare; the test expects the fill colour
			// (1, 0.4, 0) at a value of 0.25.
			Assert.Equal(new[] { 1f, 0.4f, 0f }, new[] { fill.r, (float)System.Math.Round(fill.g, 2), fill.b });   // halfway from empty (red) to medium

			Object.DestroyImmediate(GameObject.Find("SceneRoot/Furniture/Furniture_CajaRadio_62"));
			Do("click " + Hud + "BottomHUD/Btn_Fun");
			Do("click " + Hud + "EntertainmentMenu/Dance");
			// Without a radio in the furniture layer, Dance opens a popup instead of walking
			// anywhere.
			Assert.Equal("Necesitas una radio para poder bailar", Label(Hud + "PopUp/Message"));
		}

		[Fact]
		public void TappingTheRadioItselfStartsTheDance()
		{
			GameObject player = GoHome("ana@example.com", "ana123");
			// A tap on the radio's own cell starts the same walk and dance as the menu does.
			Tap(new[] { 4, 1 });
			Until(() => player.GetComponent<SkeletonAnimation>().AnimationName == "Dance_02", 10f);
			Assert.Equal(new[] { 4, 2 }, Cell(player));
		}

		class FinishListener : MonoBehaviour
		{
			public int finished;
			public string tab;
			/// <summary>
			/// Both methods are reached by name as Unity messages: OnFinish counts curtain
			/// completions and OnTabSelected keeps the last tab name.
			/// </summary>
			void OnFinish() { finished++; }
			void OnTabSelected(string name) { tab = name; }
		}

		[Fact]
		public void CurtainBookClosesThenOpensTellingItsListenerEachTime()
		{
			FinishListener listener = new GameObject("Listener").AddComponent<FinishListener>();
			// Closing notifies the listener once after a second and leaves a CurtainBook behind;
			// opening notifies a second time and removes it.
			Utils.setCurtainBook(listener.gameObject, true);
			Engine.Run(1f);
			Assert.Equal(1, listener.finished);
			Assert.NotNull(Object.FindObjectOfType<CurtainBook>());

			Utils.setCurtainBook(listener.gameObject, false);
			Engine.Run(1f);
			Assert.Equal(2, listener.finished);
			Assert.Null(Object.FindObjectOfType<CurtainBook>());

			Utils.setCurtain(true);
			Assert.NotNull(Object.FindObjectOfType<Curtain>());
			Utils.setCurtain(false);
			// The plain Curtain needs one more frame before it is gone.
			Engine.Step();
			Assert.Null(Object.FindObjectOfType<Curtain>());
		}

		[Fact]
		public void HudPortraitShowsThePlayersAvatarOnTheHudLayer()
		{
			GoHome("dani@example.com", "dani123");
			GameObject avatar = GameObject.Find(Hud + "TopLeftHUD/Portrait/CharacterBoy(Clone)");

			Assert.Equal("Profile_Me", Label(Hud + "TopLeftHUD/Portrait/Name"));
			// The portrait is a copy of the avatar moved to the HUD layer. It keeps dani's short
			// hair but has no pathfinding, no network avatar and no shadow.
			Assert.Equal(LayerMask.NameToLayer("HUD"), avatar.transform.Find("Skeleton/root/Body/hairF").gameObject.layer);
			Assert.NotNull(avatar.transform.Find("Skeleton/root/Body/hairF/hair_short").gameObject.activeSelf ? avatar : null);
			Assert.Null(avatar.GetComponent<PathFinder>());
			Assert.Null(avatar.GetComponent<PUNAvatar>());
			Assert.False(avatar.transform.Find("Skeleton/root/shadow").gameObject.activeSelf);

			// The loading event removes the portrait and the loaded event builds it again.
			EventSystem.LaunchEvent("loading", "");
			Assert.Null(GameObject.Find(Hud + "TopLeftHUD/Portrait"));
			EventSystem.LaunchEvent("loaded", "");
			Assert.True(Shown(Hud + "TopLeftHUD/Portrait/CharacterBoy(Clone)"));
		}

		// B12's helpers that the program joins elsewhere are driven there: MatchSpriteToLabelSize (ExerciseTests, phrase tiles),
		// ColorizeProgressBar (the dance), TimeCounter (ShopTests, on-fire), AttachPanelToPanel (MissionTests, onboarding).
		[Fact]
		public void UiHelpersFollowCropFlipAndReportTheTab()
		{
			GameObject player = GoHome("ana@example.com", "ana123");
			GameObject panel = GameObject.Find("House/Panel");

			GameObject bubble = Child(panel);
			bubble.AddComponent<UISprite>();
			AttachPanelToObject attach = bubble.AddComponent<AttachPanelToObject>();
			attach.Init(player.transform, AttachPanelToObject.AnchorPointOptions.top, Vector3.zero);
			Engine.Step();
			Vector3 before = bubble.transform.position;
			Tap(new[] { 6, 6 });
			Engine.Run(3f);
			// The attached widget follows the player, so walking to 6, 6 moves it.
			Assert.NotEqual(before, bubble.transform.position);

			GameObject cropped = Child(panel);
			UI2DSprite picture = Child(cropped).AddComponent<UI2DSprite>();
			picture.sprite2D = Resources.Load<Sprite>("Sprites/Photo");
			picture.width = 200;
			cropped.AddComponent<CropSprite>().horizontalCrop = 0.25f;
			Engine.Step();
			Assert.Equal(25f, picture.sprite2D.rect.width);
			// A horizontal crop of 0.25 narrows the 200-wide widget to 50.
			Assert.Equal(50, picture.width);

			// a card turned half round shows one face at a time while it turns, then its back face, and keeps showing it
			GameObject card = Child(panel);
			FlipOnY flip = card.AddComponent<FlipOnY>();
			flip.targetTransform = card.transform;
			flip.positiveFace = Child(card);
			flip.negativeFace = Child(card);
			flip.negativeFace.SetActive(false);
			Engine.Step();
			flip.FlipNow(0.2f, 180f);
			// The for loop steps a frame after each check, so exactly one face is active on every
			// one of the ten turning frames.
			for (int i = 0; i < 10; i++, Engine.Step())
				Assert.True(flip.negativeFace.activeSelf != flip.positiveFace.activeSelf, "turning frame " + i);
			Engine.Run(1f);
			for (int i = 0; i < 3; i++, Engine.Step())
				Assert.True(flip.negativeFace.activeSelf && !flip.positiveFace.activeSelf, "frame " + i);

			// a tab's toggle names its tab (its parent, less a two-character prefix) to the listener
			FinishListener listener = new GameObject("Listener").AddComponent<FinishListener>();
			GameObject toggle = Child(Child(panel));
			// The parent's name loses its first two characters and is lower-cased in the report:
			// "01Houses" becomes "houses".
			toggle.transform.parent.name = "01Houses";
			toggle.AddComponent<UIToggle>();
			ToggleTab tab = toggle.AddComponent<ToggleTab>();
			tab.targetListener = listener.gameObject;
			// The toggle is added in code, so its change event is wired to the tab by hand.
			toggle.GetComponent<UIToggle>().onChange.Add(new EventDelegate(tab.OnToggleChanged));
			Engine.Step();
			Do("click House/Panel/01Houses/Widget");
			Assert.Equal("houses", listener.tab);
		}

		[Fact]
		public void WorkSceneShowsTheCurrentMissionsPlaceAndTheHomeTestSceneTheTestHouse()
		{
			GoHome("ana@example.com", "ana123");
			Do("click " + Hud + "BottomHUD/Btn_Work");
			Engine.RunUntil(() => GameObject.FindGameObjectWithTag("Player") != null, 30f);

			Assert.Equal("Work", Application.loadedLevelName);
			Assert.Equal("airport", SceneManager.Instance.currentHouseName);
			// The airport floor is 12 × 8 = 96 tiles.
			Assert.Equal(12 * 8, GameObject.Find("SceneRoot/Floor").transform.childCount);

			Application.LoadLevel("MyHomeTest");
			Engine.RunUntil(() => Application.loadedLevelName == "MyHomeTest" && GameObject.FindGameObjectWithTag("Player") != null, 30f);
			Assert.Equal("house", SceneManager.Instance.currentHouseName);
			bool debug = Constants.debugMode;
			Do("key Tab");
			Assert.NotEqual(debug, Constants.debugMode);
			// debugMode is static, so it is restored to keep the Tab toggle from leaking into
			// later tests.
			Constants.debugMode = debug;
		}
	}
}
