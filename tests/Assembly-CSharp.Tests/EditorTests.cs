using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Obj = System.Collections.Generic.Dictionary<string, object>;

namespace Tests
{
	// Jobs N1-N2: the mission editor and the house-map editor, as the Login screen's editor buttons open them.
	public class EditorTests : EngineTest
	{
		const string Ed = "Canvas/MissionEditor/";

		// A uGUI click on the object (a Button or a Toggle), then frames until the requests are answered.
		static void Press(GameObject go)
		{
			// Execute returns false when no click handler is found, which fails here with the
			// object's name.
			Assert.True(ExecuteEvents.Execute(go, new PointerEventData(UnityEngine.EventSystems.EventSystem.current), ExecuteEvents.pointerClickHandler), "nothing to press on " + go.name);
			Program.Settle();
		}
		static void Press(string path) { Press(Find(path)); }

		/// <summary>
		/// Sets the text directly; no key or click events reach the field.
		/// </summary>
		static void Type(string path, string text) { Find(path).GetComponent<InputField>().text = text; }

		static GameObject Find(string path)
		{
			GameObject go = GameObject.Find(path);
			Assert.True(go != null, "no object " + path);
			return go;
		}

		static Transform Actions { get { return Find(Ed + "Actions").transform; } }
		static string ActionName(int i) { return Actions.GetChild(i).Find("Header/Action").GetComponent<Text>().text; }

		[Fact]
		public void MissionEditorLoadsAMissionEditsItsActionsSavesAndPlaysIt()
		{
			LogIn("ana@example.com", "ana123", "MissionEditor");
			Assert.Equal("MissionEditor", Application.loadedLevelName);

			Type(Ed + "Mission", "1");
			Press(Ed + "Load");
			Assert.Equal("En la cafetería", Find(Ed + "Title").GetComponent<InputField>().text);
			// The 17 children are 16 actions and, as the last child, the list the Options buttons
			// pick from; the copy test subtracts 1 for it.
			Assert.Equal(17, Actions.childCount);
			Assert.Equal("CREATE_INTERACTIVE_OBJECTS", ActionName(0));
			Assert.Equal("OPEN_TITLE", ActionName(4));
			Assert.Equal("1", Find(Ed + "StartAction").GetComponent<Text>().text);

			// a new action at number 6, made a popup and filled in
			Type(Ed + "Number", "6");
			Press(Ed + "Add");
			Press(Actions.GetChild(5).Find("Header/Options").gameObject);
			// The fourth entry of the options list makes the action a POPUP.
			Press(Actions.GetChild(Actions.childCount - 1).GetChild(3).gameObject);
			Assert.Equal("POPUP", ActionName(5));
			Assert.Equal("6", Actions.GetChild(5).Find("Number").GetComponent<Text>().text);
			InputField[] fields = Actions.GetChild(5).GetComponentsInChildren<InputField>();
			Assert.Equal(new[] { "title", "message", "icon", "align" }, fields.Select(f => f.transform.parent.GetChild(0).GetComponent<Text>().text));
			fields[0].text = "Aviso";
			fields[1].text = "Pide en español, [avatar].";
			// the big speech bubble deleted, the popup moved below the waiter's speech, the curtain disabled for play
			Press(Actions.GetChild(14).Find("Header/Delete").gameObject);
			// Down moves the popup to index 6, renumbered 7.
			Press(Actions.GetChild(5).Find("Header/Down").gameObject);
			Press(Actions.GetChild(2).Find("Header/Disable").gameObject);
			Assert.Equal("Enable", Actions.GetChild(2).Find("Header/Disable/Text").GetComponent<Text>().text);
			Assert.Equal("POPUP", ActionName(6));
			Assert.Equal("7", Actions.GetChild(6).Find("Number").GetComponent<Text>().text);

			// saved as a new mission, then over it (the server answers 409 and the editor puts it instead)
			Type(Ed + "Mission", "901");
			Press(Ed + "Save");
			Obj saved = server.State.Mission(901);
			Assert.Equal("En la cafetería", saved["title"]);
			List<int> types = ((IList)saved["actions"]).Cast<Obj>().Select(a => System.Convert.ToInt32(a["type"])).ToList();
			Assert.Equal(new List<int> { 8, 8, 11, 0, 19, 4, 3, 6, 7, 1, 10, 7, 15, 2, 2, 20 }, types);
			Assert.Equal(new List<object> { "Aviso", "Pide en español, [avatar].", "", "" }, ((Obj)((IList)saved["actions"])[6])["data"]);
			Find(Ed + "Title").GetComponent<InputField>().text = "En la cafetería (2)";
			Press(Ed + "Save");
			Assert.Equal("En la cafetería (2)", server.State.Mission(901)["title"]);

			// played from the popup: the mission scene runs in the editor, keeping the objects and camera before it
			Press(Actions.GetChild(6).Find("Header/Start").gameObject);
			Assert.Equal("7", Find(Ed + "StartAction").GetComponent<Text>().text);
			Press(Ed + "Play");
			Engine.RunUntil(() => Object.FindObjectOfType<PopUp>() != null, 30f);
			// The [avatar] placeholder is replaced by the player's name.
			Assert.Equal("Pide en español, Ana.", Object.FindObjectOfType<PopUp>().transform.Find("Message").GetComponent<UILabel>().text);
			Assert.NotNull(GameObject.Find("SceneRoot/Furniture/waiter"));
			// The editor canvas sits at y -2000 during play and returns to 0 after Escape.
			Assert.Equal(-2000f, Find("Canvas/MissionEditor").transform.localPosition.y);
			Assert.Equal(901, User.GetMissionID());

			// Escape: the test play is cleared and the editor comes back
			Do("key Escape");
			Assert.Null(GameObject.Find("MissionScene(Clone)"));
			Assert.Null(GameObject.Find("SceneRoot"));
			Assert.Equal(5, Find("UIRoot/Panel").transform.childCount);
			Assert.Equal(0f, Find("Canvas/MissionEditor").transform.localPosition.y);
		}

		// A mission's value as the runner reads it: numbers and strings by their text, an empty value as none (the editor leaves empty optional values out).
		static string Plain(object v)
		{
			// Empty values are dropped and keys sorted, so order and left-out optional values do
			// not count. Numbers use the invariant culture. {b:"", a:[1,"x",""]} gives
			// "{a:[1,x]}".
			if (v is Obj o) return "{" + string.Join(",", o.Where(kv => !"".Equals(kv.Value)).OrderBy(kv => kv.Key).Select(kv => kv.Key + ":" + Plain(kv.Value))) + "}";
			if (!(v is IList l)) return System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
			List<string> items = l.Cast<object>().Select(Plain).ToList();
			while (items.Count > 0 && items[items.Count - 1] == "") items.RemoveAt(items.Count - 1);
			return "[" + string.Join(",", items) + "]";
		}

		[Fact]
		public void EverySeededMissionLoadsAndIsSavedUnderANewIdAsItWasLoaded()
		{
			// mission 2's walk teleports the player
			IList walk = (IList)((IList)server.State.Mission(2)["actions"]).Cast<Obj>().Single(a => System.Convert.ToInt32(a["type"]) == 23)["data"];
			// Changed on the server's state before login, so the editor loads this value and the
			// round trip covers it.
			walk[3] = true;
			LogIn("ana@example.com", "ana123", "MissionEditor");
			int copy = 800;
			// The keys are copied first, so missions saved inside the loop are not visited and
			// cannot break the enumeration.
			foreach (string id in server.State.Map("missions").Keys.ToList())
			{
				Type(Ed + "Mission", id);
				Press(Ed + "Load");
				// Incremented before use, so the first copy is 801.
				Type(Ed + "Mission", (++copy).ToString());
				Press(Ed + "Save");
				Obj loaded = server.State.Mission(int.Parse(id)), saved = server.State.Mission(copy);
				Assert.Equal(((IList)loaded["actions"]).Count, Actions.childCount - 1);
				Assert.Equal(loaded.Keys.OrderBy(k => k), saved.Keys.OrderBy(k => k));
				// as the editor got it: the server answers with its media address
				foreach (string k in saved.Keys.Where(k => k != "theory")) Assert.Equal(Plain(loaded[k]).Replace("http://media.example/", server.GameUrl + "media/"), Plain(saved[k]));
			}
		}

		const string Se = "SceneEditor/Canvas/";

		// The mouse over an iso cell of the map, then a click with the button (0 left, 1 right).
		static void ClickCell(int x, int y, int button = 0)
		{
			Point(Utils.IsoCellToWorld(new[] { x, y }));
			Do("key Mouse" + button);
		}

		static List<object> Row(Obj house, string layer, int x, int y)
		{
			// Values are compared as ints; items 3 and 4 hold the cell, and Single fails if no row
			// or several rows match it.
			return ((IList)house[layer]).Cast<IList>().Select(r => r.Cast<object>().Select(v => (object)System.Convert.ToInt32(v)).ToList())
				.Single(r => (int)r[3] == x && (int)r[4] == y);
		}

		[Fact]
		public void HouseMapEditorMakesAMapPaintsItMarksAWalkableTileSavesResizesAndLoadsIt()
		{
			LogIn("ana@example.com", "ana123", "SceneEditor");
			Assert.Equal("SceneEditor", Application.loadedLevelName);
			Assert.Null(GameObject.Find(Se + "Toggles"));

			// a map needs a size; then 6 x 6 cells get their floor
			Press(Se + "Size/Create");
			Assert.Null(GameObject.Find("SceneRoot"));
			Type(Se + "Size/Width", "6");
			Type(Se + "Size/Height", "6");
			Press(Se + "Size/Create");
			Assert.Equal(9, Find("SceneRoot/Floor").transform.childCount);
			Assert.Null(GameObject.Find(Se + "Size"));

			// the bed from the furniture palette, turned once with the wheel, placed on cell (2, 3)
			Press(Se + "Toggles/furniture");
			Assert.NotNull(GameObject.Find(Se + "Prefabs/Content/Nevera_button"));
			Find(Se + "Prefabs/Content/Cama_button").GetComponent<Button>().onClick.Invoke();
			Assert.NotNull(GameObject.Find(Se + "TileFloor"));
			// One wheel step turns the bed to orientation 1.
			Do("wheel 0.1");
			ClickCell(2, 3);
			SpriteInfo bed = Find("SceneRoot/Furniture/Furniture_Cama_5").GetComponent<SpriteInfo>();
			Assert.Equal(new[] { 2, 3, 1 }, new[] { bed.isoCellX, bed.isoCellY, bed.CurrentOrientation });

			// walkables mode: a click on the floor tile of cell (0, 0) makes it not walkable
			Press(Se + "Toggles/floor");
			Press(Se + "Toggles/Walkables");
			ClickCell(0, 0);
			Assert.False(Find("SceneRoot/Floor").GetComponentsInChildren<SpriteInfo>().Single(t => t.isoCellX == 0 && t.isoCellY == 0).isWalkable);

			// saved under a new name; a right click removes a tile, and the map is saved again over it through the overwrite popup
			Press(Se + "Save");
			Type(Se + "SavePopUp/Name", "editortest");
			Press(Se + "SavePopUp/Ok");
			Assert.Null(GameObject.Find(Se + "SavePopUp"));
			Obj house = server.State.House("editortest");
			Assert.Equal(6, System.Convert.ToInt32(house["width"]));
			Assert.Equal(new List<object> { 6, 1, 0, 2, 3 }, Row(house, "furniture", 2, 3));
			Assert.Equal(new List<object> { 0, 0, 0, 0, 0 }, Row(house, "floor", 0, 0).Skip(1));
			Assert.Equal(5, Row(house, "floor", 2, 2).Count);
			// A right click removes the floor tile under (4, 4): 9 tiles become 8.
			ClickCell(4, 4, 1);
			Assert.Equal(8, Find("SceneRoot/Floor").transform.childCount);
			Press(Se + "Save");
			Press(Se + "SavePopUp/Ok");
			// Saving under an existing name asks first through the overwrite popup.
			Assert.NotNull(GameObject.Find(Se + "OverwritePopUp"));
			Press(Se + "OverwritePopUp/Ok");
			Assert.Null(GameObject.Find(Se + "OverwritePopUp"));
			Assert.Equal(8, ((IList)server.State.House("editortest")["floor"]).Count);

			// resized: not smaller, and the tiles move by even margins
			Press(Se + "Resize");
			Assert.Equal("New size\n(actual: 6 , 6):", Find(Se + "ResizePopUp/Text").GetComponent<Text>().text);
			Type(Se + "ResizePopUp/Width", "4");
			Type(Se + "ResizePopUp/Height", "8");
			Press(Se + "ResizePopUp/Ok");
			// Width 4 is below the current 6, so the resize is refused and the popup stays open
			// for the retry below.
			Assert.Equal(6, Constants.isoCellsX);
			Type(Se + "ResizePopUp/Width", "10");
			Press(Se + "ResizePopUp/Ok");
			// Height 8 is still in the popup. Growing 6 x 6 to 10 x 8 moves the bed from (2, 3) to
			// (4, 5).
			Assert.Equal(new[] { 10, 8, 4, 5 }, new[] { Constants.isoCellsX, Constants.isoCellsY, bed.isoCellX, bed.isoCellY });
			// Tile count after the resize, compared after the reload.
			int floor = Find("SceneRoot/Floor").transform.childCount;
			Press(Se + "Save");
			Press(Se + "SavePopUp/Ok");
			Press(Se + "OverwritePopUp/Ok");

			// a new editor, and the saved map loaded back by its name, at its new size
			Press(Se + "New");
			Assert.Null(GameObject.Find("SceneRoot"));
			Press(Se + "Load");
			Type(Se + "LoadPopUp/Name", "editortest");
			Press(Se + "LoadPopUp/Ok");
			bed = Find("SceneRoot/Furniture/Furniture_Cama_5").GetComponent<SpriteInfo>();
			Assert.Equal(new[] { 10, 8, 4, 5, 1 }, new[] { Constants.isoCellsX, Constants.isoCellsY, bed.isoCellX, bed.isoCellY, bed.CurrentOrientation });
			Assert.Equal(floor, Find("SceneRoot/Floor").transform.childCount);
			Assert.NotNull(GameObject.Find(Se + "Toggles"));
		}

		[Fact]
		public void AnExerciseKeepsItsDataGroupsThroughTheEditorAndMoreOrLessChangesThem()
		{
			LogIn("ana@example.com", "ana123", "MissionEditor");
			Type(Ed + "Mission", "1");
			Press(Ed + "Load");
			Transform multi = Actions.GetChild(6);
			Assert.Equal("EXERCISE_MULTI", ActionName(6));
			Assert.Equal("right", multi.GetChild(2).GetComponentInChildren<InputField>().text);
			// Less drops the second group and More adds a blank one, which the fields counted from
			// the end fill below.
			Press(multi.Find("MoreLess(Clone)/Buttons/Less").gameObject);
			Press(multi.Find("MoreLess(Clone)/Buttons/More").gameObject);
			InputField[] fields = multi.GetComponentsInChildren<InputField>();
			fields[fields.Length - 7].text = "¿Dónde trabaja el camarero?";
			fields[fields.Length - 6].text = "5";
			fields[fields.Length - 5].text = "10";
			Type(Ed + "Mission", "902");
			Press(Ed + "Save");

			Obj exercise = (Obj)((IList)server.State.Mission(902)["actions"])[6];
			Assert.Equal("right", exercise["panelPosition"]);
			List<Obj> groups = ((IList)exercise["data"]).Cast<Obj>().ToList();
			Assert.Equal(new[] { "¿Qué pide [avatar]?", "¿Dónde trabaja el camarero?" }, groups.Select(g => g["title"]));
			Assert.Equal(new List<object> { "Un café con leche", "Un té", "Un zumo de naranja", "Agua" }, groups[0]["options"]);
			Assert.Equal(new List<object> { "5", "10" }, groups[1]["options"]);
			Assert.Equal(true, groups[0]["showInstructions"]);
			// The Mission field still reads 902, so this loads the saved copy back.
			Press(Ed + "Load");
			fields = Actions.GetChild(6).GetComponentsInChildren<InputField>();
			Assert.Equal(new[] { "5", "10" }, new[] { fields[fields.Length - 6].text, fields[fields.Length - 5].text });

			// Less with no group left keeps the entry's own rows
			for (int i = 0; i < 3; i++)
				Press(Actions.GetChild(6).Find("MoreLess(Clone)/Buttons/Less").gameObject);
			Assert.Equal("7", Actions.GetChild(6).Find("Number").GetComponent<Text>().text);
			Assert.Equal("right", Actions.GetChild(6).GetChild(2).GetComponentInChildren<InputField>().text);
		}

		[Fact]
		public void DeletingTheStartActionAddingPastTheEndAndLeavingANumberEmptyKeepTheMissionSavable()
		{
			LogIn("ana@example.com", "ana123", "MissionEditor");
			Type(Ed + "Mission", "1");
			Press(Ed + "Load");
			// the first action, the start, deleted: the next becomes the start (its number in red)
			Press(Actions.GetChild(0).Find("Header/Delete").gameObject);
			// Red marks the start action.
			Assert.Equal(Color.red, Actions.GetChild(0).Find("Number").GetComponent<Text>().color);

			// an action numbered past the end comes last, and a reward left without its number is saved so
			Type(Ed + "Number", "99");
			Press(Ed + "Add");
			// After the delete 15 actions remain, so 99 places the new one 16th, numbered 16.
			Assert.Equal("16", Actions.GetChild(15).Find("Number").GetComponent<Text>().text);
			Press(Actions.GetChild(15).Find("Header/Options").gameObject);
			// Index 7 of the options list, the reward.
			Press(Actions.GetChild(Actions.childCount - 1).GetChild(7).gameObject);
			Type(Ed + "Mission", "903");
			Press(Ed + "Save");
			IList actions = (IList)server.State.Mission(903)["actions"];
			Assert.Equal(16, actions.Count);
			// The reward's empty number is saved as one empty item.
			Assert.Equal(new List<object> { "" }, ((Obj)actions[15])["data"]);
		}
	}
}
