/*
 * Edits one action row in a mission editor list. The row shows the chosen action type, creates
 * input fields and toggles for that action's arguments as MissionActionSkeleton lists them, fills
 * them from loaded data, and reads them back into a dictionary with "type" and "data" keys.
 * Callers pass stored data through SetActionInfo, which selects the action and rebuilds the
 * inputs; SetData fills them only while the selected action still matches the one the data came
 * from. Children 0 and 1 of the row are fixed, and every generated control follows them. Both
 * filling and reading address controls by child index, so CreateInputs and MoreButton must keep
 * the same layout. Rows are siblings under a panel whose last child is a shared options menu, and
 * reordering, deletion and the starting-action flag are reported to MissionEditor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MiniJSON;

public class MissionActionEntry : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{

	/// <summary>
	/// Its first child holds the action name text, and the shared options menu is placed at its
	/// position when opened.
	/// </summary>
	public GameObject visibleElement;

	public Text textChildNumber;
	public GameObject buttonDisable;
	public GameObject inputPrefab;
	public GameObject togglePrefab;
	public GameObject moreLessPrefab;

	private GameObject panelActions;
	private GameObject menuOptionsGeneral;
	private MissionEditor missionEditor;

	/// <summary>
	/// Stored arguments in parsed JSON form. Exercise actions hold a list of dictionaries,
	/// CREATE_INTERACTIVE_OBJECTS holds a name plus a dictionary, DESTROY_INTERACTIVE_OBJECTS holds
	/// one nested list, and other actions hold a flat list.
	/// </summary>
	private System.Collections.IList actionData;
	/// <summary>
	/// Per-argument Type objects; each is compared against typeof(bool), typeof(int) and
	/// typeof(float) to choose a toggle or an input field and its content type.
	/// </summary>
	private object[] dataArguments;
	private string[] dataArgumentsName;
	private string[] dataArgumentsDescription;

	private string panelPosition;
	private IList icons;

	private bool isStart;
	/// <summary>
	/// Action ID that actionData belongs to; while it differs from actionNumber, stored data is
	/// ignored and blank inputs are built.
	/// </summary>
	private int actionNumberTemp = -1;
	private int actionNumber = -1;
	private bool isPlayable = true;
	/// <summary>
	/// Mouse height at the last drag step; OnDrag compares against it and resets it after each
	/// move.
	/// </summary>
	private float startMouseY;

	void Start() {
		panelActions = transform.parent.gameObject;
		missionEditor = GameObject.Find("MissionEditor").GetComponent<MissionEditor>();
	}

	/// <summary>
	/// Opens or closes the options menu shared by all rows, which is always the panel's last child.
	/// </summary>
	public void GetOptionsMenu() {
		menuOptionsGeneral = panelActions.transform.GetChild(panelActions.transform.childCount - 1).gameObject;
		if (menuOptionsGeneral.GetActive()) {
			menuOptionsGeneral.SetActive(false);
		} else {
			// Parents the menu under this row only to zero its local position, then moves it back;
			// SetParent keeps the world position, so the menu ends up over this row.
			menuOptionsGeneral.transform.SetParent(visibleElement.transform);
			menuOptionsGeneral.transform.localPosition = Vector3.zero;
			menuOptionsGeneral.transform.SetParent(panelActions.transform);
			menuOptionsGeneral.SetActive(true);
			// Old listeners are removed because another row may have wired the same buttons;
			// button i selects action number i.
			for (int i = 0; i< menuOptionsGeneral.transform.childCount; i++) {
				menuOptionsGeneral.transform.GetChild(i).GetComponent<Button>().onClick.RemoveAllListeners();
				// The lambda needs its own copy, since capturing the loop variable would give
				// every button the final value of i.
				int index = i;
				menuOptionsGeneral.transform.GetChild(i).GetComponent<Button>().onClick.AddListener(() => { SetActionName(index); });
			}
		}
	}

	/// <summary>
	/// Records which action the data belongs to before selecting it, so SetData accepts that data
	/// during the rebuild.
	/// </summary>
	public void SetActionInfo(int actionID, System.Collections.IList data) {
		actionNumberTemp = actionID;
		actionData = data;
		SetActionName(actionID);
	}

	/// <summary>
	/// Selecting an action from the menu also comes here, which discards every generated control
	/// and rebuilds them for the new argument lists.
	/// </summary>
	private void SetActionName(int index) {
		Text actionName = visibleElement.transform.GetChild(0).GetComponent<Text>();
		actionName.text = MissionActionSkeleton.GetActionName(index);
		actionNumber = index;
		dataArguments = MissionActionSkeleton.GetDataTypes(actionNumber);
		dataArgumentsName = MissionActionSkeleton.GetDataNames(actionNumber);
		dataArgumentsDescription = MissionActionSkeleton.GetDataDescriptions(actionNumber);
        if (menuOptionsGeneral != null)
        {
            menuOptionsGeneral.SetActive(false);
        }
        // DestroyImmediate lowers childCount at once; a deferred Destroy would leave the count
        // unchanged and this loop would never end.
        while (transform.childCount > 2) {
			DestroyImmediate(transform.GetChild(2).gameObject);
		}
		CreateInputs();
	}

	/// <summary>
	/// Appends controls after the two fixed children. Exercise actions start with a panelPosition
	/// input, CREATE_INTERACTIVE_OBJECTS starts with an input for argument 0, and
	/// DESTROY_INTERACTIVE_OBJECTS starts directly with its groups. Repeatable actions end with a
	/// more/less control.
	/// </summary>
	private void CreateInputs() {
		int count = 1;
		bool rect = false;
		bool obj = false;
		if (actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_MULTI || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_SORTING || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_SORTING_LETTERS || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_LINK || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_MULTI_IMAGE || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_SORTING_WORDS || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_ROLL) {
			rect = true;
			GameObject def = Instantiate(inputPrefab);
			def.transform.GetChild(0).GetComponent<Text>().text = "panelPosition";
			def.transform.SetParent(transform);
			// One group is built per stored rectangle; without matching data a single empty group
			// is built.
			if (actionData != null && actionNumberTemp == actionNumber) {
				count = actionData.Count;
			}
		}
		if (actionNumber == (int)MissionActionSkeleton.Actions.DESTROY_INTERACTIVE_OBJECTS) {
			obj = true;
			if (actionData != null && actionNumberTemp == actionNumber) {
				count = ((System.Collections.IList)actionData[0]).Count;
			}
		}
		if (actionNumber == (int)MissionActionSkeleton.Actions.CREATE_INTERACTIVE_OBJECTS) {
			obj = true;
			GameObject def = Instantiate(inputPrefab);
			def.transform.GetChild(0).GetComponent<Text>().text = dataArgumentsName[0];
			def.transform.SetParent(transform);
			if (actionData != null && actionNumberTemp == actionNumber) {
				count = ((System.Collections.IDictionary)actionData[1]).Count;
			}
		}
		for (int c = 0; c < count; c++) {
			// For CREATE_INTERACTIVE_OBJECTS argument 0 was already added once above, so each
			// repeated group holds only the remaining arguments.
			int j = actionNumber == (int)MissionActionSkeleton.Actions.CREATE_INTERACTIVE_OBJECTS ? 1 : 0;
			for (int i = j; i < dataArguments.Length; i++) {
				GameObject go;
				if (dataArguments[i] == typeof(bool)) {
					go = Instantiate(togglePrefab);
				} else {
					go = Instantiate(inputPrefab);
					InputField input = go.GetComponentInChildren<InputField> ();
					if (dataArguments[i] == typeof(int)) {
						input.contentType = InputField.ContentType.IntegerNumber;
					} else if (dataArguments[i] == typeof(float)) {
						input.contentType = InputField.ContentType.DecimalNumber;
					}
					input.placeholder.GetComponent<Text>().text = dataArgumentsDescription[i];
				}
				go.transform.GetChild(0).GetComponent<Text>().text = dataArgumentsName[i].ToString();
				go.transform.SetParent(transform);
			}
		}
		// The more/less control must stay last, because MoreButton inserts before it and
		// LessButton removes the children just before it.
		if (rect || obj) {
			GameObject go = Instantiate(moreLessPrefab);
			go.transform.SetParent(transform);
			go.transform.GetChild(0).GetChild(0).GetComponent<Button>().onClick.AddListener(() => { MoreButton(); });
			go.transform.GetChild(0).GetChild(2).GetComponent<Button>().onClick.AddListener(() => { LessButton(); });
			go.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = rect ? "Exercise Data" : "Object";
		}
		SetData();
	}

	/// <summary>
	/// Copies actionData into the controls built by CreateInputs, returning early when the data
	/// belongs to a different action.
	/// </summary>
	private void SetData() {
		if (actionData == null || actionNumberTemp != actionNumber) {
			return;
		}
		if (actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_MULTI || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_SORTING || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_SORTING_LETTERS || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_LINK || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_MULTI_IMAGE || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_SORTING_WORDS || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_ROLL) {
			if (panelPosition != null) {
				transform.GetChild(2).GetComponentInChildren<InputField>().text = panelPosition;
			}
			// Group j starts at child j*count+3, and argument k sits at j*count+3+k. For example,
			// with six arguments the second group's first field is child 9 and its toggle is child
			// 14.
			int count = dataArgumentsName.Length;
			for (int j = 0; j < actionData.Count; j++) {
				System.Collections.IDictionary rectangle = (System.Collections.IDictionary)actionData[j];
				transform.GetChild(j * count + 3).GetComponentInChildren<InputField>().text = (string)rectangle[dataArgumentsName[0]];
				System.Collections.IList coords = (System.Collections.IList)rectangle[dataArgumentsName[1]];
				int offset = 4;
				for (int i = 0; i < coords.Count; i++) {
					// Each coordinate here is a list of string pairs, written back as JSON text
					// such as [["a","b"],["c","d"]] so GetData can parse it into lists again.
					if (actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_LINK) {
						System.Collections.IList coord = (System.Collections.IList)coords[i];
						string s = "[";
						for (int k = 0; k< coord.Count; k++) {
							System.Collections.IList axis = (System.Collections.IList)coord[k];
							s += "[\"" + (string)axis[0] + "\",\"" + (string)axis[1] + "\"],";
						}
						// Drops the trailing comma left by the loop before the closing bracket.
						s = s.Substring(0, s.Length - 1);
						s += "]";
						transform.GetChild(j * count + offset++).GetComponentInChildren<InputField>().text = s;
					} else if (actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_ROLL) {
						System.Collections.IList coord = (System.Collections.IList)coords[i];
						string s = "[";
						for (int k = 0; k< coord.Count; k++) {
							s += "\"" + (string)coord[k] + "\",";
						}
						s = s.Substring(0, s.Length - 1);
						s += "]";
						transform.GetChild(j * count + offset++).GetComponentInChildren<InputField>().text = s;
					} else {
						transform.GetChild(j * count + offset++).GetComponentInChildren<InputField>().text = (string)coords[i];
					}
				}
				// The third-from-last argument is optional in the stored dictionary, so its field
				// stays empty when the value is null.
				if (rectangle[dataArgumentsName[count - 3]] != null) {
					transform.GetChild(j * count + count).GetComponentInChildren<InputField>().text = (string)rectangle[dataArgumentsName[count - 3]];
				}
				transform.GetChild(j * count + count + 1).GetComponentInChildren<InputField>().text = (string)rectangle[dataArgumentsName[count - 2]];
				transform.GetChild(j * count + count + 2).GetComponentInChildren<Toggle>().isOn = Convert.ToBoolean(rectangle[dataArgumentsName[count - 1]]);
			}

		} else if (actionNumber == (int)MissionActionSkeleton.Actions.CREATE_INTERACTIVE_OBJECTS) {
			// Child 2 holds the object name; each dictionary entry then occupies a key field and a
			// value field, two children per entry.
			transform.GetChild(2).GetComponentInChildren<InputField>().text = (string)actionData[0];
			System.Collections.IDictionary data = (System.Collections.IDictionary)actionData[1];
			int childInt = 0;
			foreach (string s in data.Keys) {
				transform.GetChild(childInt * 2 + 3).GetComponentInChildren<InputField>().text = s;
				// Values are stored as JSON text so nested structures survive editing and GetData
				// can deserialize them.
				transform.GetChild(childInt * 2 + 4).GetComponentInChildren<InputField>().text = Json.Serialize(data[s]);
				childInt++;
			}
		} else {
			// Works on a copy so the CAMERA and WALK reshaping below leaves actionData untouched.
			IList actionDataAux = new List<System.Object>();
			for (int i = 0; i < actionData.Count; i++) {
				actionDataAux.Add(actionData[i]);
			}
			// CAMERA stores its first two arguments as one two-element list; splitting it lines
			// the values up with two separate fields.
			if (actionNumber == (int)MissionActionSkeleton.Actions.CAMERA) {
				System.Collections.IList list = (System.Collections.IList)actionDataAux[0];
				actionDataAux.RemoveAt(0);
				actionDataAux.Insert(0, list[0]);
				actionDataAux.Insert(1, list[1]);
			}
			// WALK keeps its pair at position 1, which becomes fields 1 and 2.
			if (actionNumber == (int)MissionActionSkeleton.Actions.WALK) {
				System.Collections.IList list = (System.Collections.IList)actionDataAux[1];
				actionDataAux.RemoveAt(1);
				actionDataAux.Insert(1, list[0]);
				actionDataAux.Insert(2, list[1]);
			}
			if (actionNumber == (int)MissionActionSkeleton.Actions.DESTROY_INTERACTIVE_OBJECTS) {
				actionDataAux = (IList)actionData[0];
				Debug.Log("prueba destroy interactive objects data");
			}
			for (int i = 0; i< actionDataAux.Count; i++) {
				GameObject go = transform.GetChild(i + 2).gameObject;
				// Positions beyond the argument types, as in repeated DESTROY_INTERACTIVE_OBJECTS
				// groups, are treated as text fields.
				if (i >= dataArguments.Length || dataArguments[i] != typeof(bool)) {
					InputField input = go.GetComponentInChildren<InputField>();
					input.text = actionDataAux[i].ToString();
				} else {
					Toggle toggle = go.GetComponentInChildren<Toggle>();
					toggle.isOn = (bool)actionDataAux[i];
				}
			}
		}
	}

	/// <summary>
	/// Reverses SetData by reading controls back by child index into {"type": actionNumber, "data":
	/// ...}, with the same per-action layouts.
	/// </summary>
	public System.Collections.IDictionary GetData() {
		System.Collections.IDictionary data = new Dictionary<string, System.Object>();
		data.Add("type", actionNumber);
		IList list = new List<System.Object>();
		if (actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_MULTI || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_SORTING || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_SORTING_LETTERS || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_LINK || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_MULTI_IMAGE || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_SORTING_WORDS || actionNumber == (int)MissionActionSkeleton.Actions.EXERCISE_ROLL) {
			int count = dataArgumentsName.Length;
			// An empty panelPosition is left out; icons are passed through unchanged from
			// SetIconsData.
			if (transform.GetChild(2).GetComponentInChildren<InputField>().text != String.Empty) {
				data.Add("panelPosition", transform.GetChild(2).GetComponentInChildren<InputField>().text);
			}
			if (icons != null) {
				data.Add("icons", icons);
			}
			// childCount is groups*count+4, so integer division yields the group count when count
			// exceeds four. For example, two groups of six give 16 children, and 16/6 is 2.
			for (int i = 0; i < transform.childCount / count; i++) {
				IDictionary coords = new Dictionary<string, System.Object>();
				coords.Add(dataArgumentsName[0], transform.GetChild(i * count + 3).GetComponentInChildren<InputField>().text);
				IList fields = new List<System.Object>();
				for (int k = 4; k < count; k++) {
					if (transform.GetChild(i * count + k).GetComponentInChildren<InputField>().text != String.Empty) {
						// Text that parses as a JSON list, as LINK and ROLL coordinates do, is
						// stored as a list; other text is kept as a string, and empty fields are
						// skipped.
						if (Json.Deserialize(transform.GetChild(i * count + k).GetComponentInChildren<InputField>().text) is IList) {
							fields.Add(Json.Deserialize(transform.GetChild(i * count + k).GetComponentInChildren<InputField>().text));
						} else {
							fields.Add(transform.GetChild(i * count + k).GetComponentInChildren<InputField>().text);
						}
					}
				}
				coords.Add(dataArgumentsName[1], fields);
				if (transform.GetChild(i * count + count).gameObject.GetComponentInChildren<InputField>().text != String.Empty) {
					coords.Add(dataArgumentsName[count - 3], transform.GetChild(i * count + count).GetComponentInChildren<InputField>().text);
				}
				coords.Add(dataArgumentsName[count - 2], transform.GetChild(i * count + count + 1).GetComponentInChildren<InputField>().text);
				coords.Add(dataArgumentsName[count - 1], transform.GetChild(i * count + count + 2).GetComponentInChildren<Toggle>().isOn);
				list.Add(coords);
			}
			data.Add("data", list);
			return data;
		} else if (actionNumber == (int)MissionActionSkeleton.Actions.CREATE_INTERACTIVE_OBJECTS) {
			list.Add(transform.GetChild(2).GetComponentInChildren<InputField>().text);
			IDictionary extraData = new Dictionary<string, System.Object>();
			// childCount is 2n+4 for n key/value pairs, so childCount/2-2 equals n. For example,
			// three pairs give 10 children and 10/2-2 is 3.
			for (int i = 0; i < transform.childCount / 2 - 2; i++) {
				extraData.Add(
					transform.GetChild(i * 2 + 3).GetComponentInChildren<InputField>().text,
					Json.Deserialize(transform.GetChild(i * 2 + 4).GetComponentInChildren<InputField>().text)
				);
			}
			list.Add(extraData);
			data.Add("data", list);
			return data;
		} else {
			// Stops before the more/less control for DESTROY_INTERACTIVE_OBJECTS. Loop index i
			// maps to child i+1 and to argument i-1.
			int length = actionNumber == (int)MissionActionSkeleton.Actions.DESTROY_INTERACTIVE_OBJECTS ? transform.childCount - 2 : transform.childCount - 1;
			for (int i = 1; i<length; i++) {
				GameObject go = transform.GetChild(i + 1).gameObject;
				Toggle toggler = go.GetComponentInChildren<Toggle>();
				if (toggler != null) {
					list.Add(toggler.isOn ? true : false);
				} else {
					InputField input = go.GetComponentInChildren<InputField>();
					// Argument names containing "*" mark values that may be omitted; an empty one
					// is left out of the list entirely.
					if (i <= dataArgumentsName.Length && dataArgumentsName[i - 1].Contains("*") && input.text == string.Empty) {
						continue;
					}
					// Joins the two fields back into one list, the inverse of the split in
					// SetData. The extra i++ consumes the second field; an empty field stays an
					// empty string instead of being converted.
					if ((i == 1 && actionNumber == (int)MissionActionSkeleton.Actions.CAMERA) || (i == 2 && actionNumber == (int)MissionActionSkeleton.Actions.WALK)) {
						IList integers = new List<System.Object>();
						integers.Add(input.text == string.Empty ? (object)input.text : Convert.ToInt32(input.text));
						i++;
						go = transform.GetChild(i + 1).gameObject;
						input = go.GetComponentInChildren<InputField>();
						integers.Add(input.text == string.Empty ? (object)input.text : Convert.ToInt32(input.text));
						list.Add(integers);
					} else if (input.contentType == InputField.ContentType.IntegerNumber && input.text != string.Empty) {
						list.Add(Convert.ToInt32(input.text));
					} else if (input.contentType == InputField.ContentType.DecimalNumber && input.text != string.Empty) {
						list.Add(Convert.ToSingle(input.text));
					} else {
						list.Add(input.text);
					}
				}
			}
			// This action stores its repeated values inside one outer list, matching the
			// actionData[0] read in SetData and CreateInputs.
			if (actionNumber == (int)MissionActionSkeleton.Actions.DESTROY_INTERACTIVE_OBJECTS) {
				IList listA = new List<System.Object>();
				listA.Add(list);
				data.Add("data", listA);
			} else {
				data.Add("data", list);
			}
			return data;
		}
	}

	/// <summary>
	/// Moves the starting-action mark. Clearing it here hands it to the first row; setting it here
	/// clears the row MissionEditor reports as current.
	/// </summary>
	public void StartButton() {
		MissionActionEntry me;
		if (isStart) { //disable
			SetStarterAction(false);
			me = panelActions.transform.GetChild(0).GetComponent<MissionActionEntry>();
			me.SetStarterAction(true);
		} else { //enable
			int currentStart = missionEditor.GetStartAction();
			me = panelActions.transform.GetChild(currentStart).GetComponent<MissionActionEntry>();
			me.SetStarterAction(false);
			SetStarterAction(true);
		}
		missionEditor.SetStartAction();
	}

	public void UpButton() {
		if (transform.GetSiblingIndex() > 0) {
			transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);
			missionEditor.SetStartAction();
			missionEditor.SetChildrenNumbers();
		}
	}

	public void DownButton() {
		// The limit is childCount-2 because the panel's last child is the options menu, which rows
		// must stay above.
		if (transform.GetSiblingIndex() < transform.parent.childCount - 2) {
			transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
			missionEditor.SetStartAction();
			missionEditor.SetChildrenNumbers();
		}
	}

	public void DisableButton() {
		// Toggles whether the action runs, shown through the row colour and the button label;
		// IsPlayable exposes the flag.
		isPlayable = !isPlayable;
		GetComponent<Image>().color = isPlayable ? Color.cyan : Color.grey;
		buttonDisable.GetComponentInChildren<Text>().text = isPlayable ? "Disable" : "Enable";
	}

	public void DeleteButton() {
		// With another row still present (the menu is one of the children), the start mark passes
		// to the first remaining row.
		if (isStart && panelActions.transform.childCount > 2) {
			MissionActionEntry me = panelActions.transform.GetChild(transform.GetSiblingIndex() == 0 ? 1 : 0).GetComponent<MissionActionEntry>();
			me.SetStarterAction(true);
		}
		// Destroyed immediately so that the sibling indices and counts the editor reads next no
		// longer include this row.
		DestroyImmediate(gameObject);
		missionEditor.SetStartAction();
		missionEditor.SetChildrenNumbers();
	}

	/// <summary>
	/// Appends one more group of argument controls, using the same skip of argument 0 as
	/// CreateInputs, without the placeholder descriptions.
	/// </summary>
	public void MoreButton() {
		int j = actionNumber == (int)MissionActionSkeleton.Actions.CREATE_INTERACTIVE_OBJECTS ? 1 : 0;
		for (int i = j; i < dataArguments.Length; i++) {
			GameObject go;
			if (dataArguments[i] == typeof(bool)) {
				go = Instantiate(togglePrefab);
			} else {
				go = Instantiate(inputPrefab);
				InputField input = go.GetComponentInChildren<InputField> ();
				if (dataArguments[i] == typeof(int)) {
					input.contentType = InputField.ContentType.IntegerNumber;
				} else if (dataArguments[i] == typeof(float)) {
					input.contentType = InputField.ContentType.DecimalNumber;
				}
			}
			go.transform.GetChild(0).GetComponent<Text>().text = dataArgumentsName[i].ToString();
			go.transform.SetParent(transform);
			// Each new control moves one slot up, so the more/less control stays last.
			go.transform.SetSiblingIndex(go.transform.GetSiblingIndex() - 1);
		}
	}

	public void LessButton() {
		// One group spans all arguments, except for CREATE_INTERACTIVE_OBJECTS whose groups omit
		// argument 0.
		int j = actionNumber == (int)MissionActionSkeleton.Actions.CREATE_INTERACTIVE_OBJECTS ? dataArguments.Length - 1 : dataArguments.Length;
		// Refuses when less than one full group remains after the fixed children. For example, an
		// exercise with six arguments and one group has 10 children; 10-6 is 4, so that group may
		// still be removed.
		if (transform.childCount - j < (actionNumber == (int)MissionActionSkeleton.Actions.DESTROY_INTERACTIVE_OBJECTS ? 3 : 4)) {
			return;
		}
		for (int i = 0; i < j; i++) {
			DestroyImmediate(transform.GetChild(transform.childCount - 2).gameObject);
		}
	}

	public bool IsPlayable() {
		return isPlayable;
	}

	public void SetChildNumber() {
		//setear la variable que se muestra en cada entry (como son los dragadbles pueden cambiar de hijo a hijo)
		textChildNumber.text = (transform.GetSiblingIndex() + 1).ToString();
	}

	public bool IsStart() {
		return isStart;
	}

	/// <summary>
	/// The start row is marked by a red number.
	/// </summary>
	public void SetStarterAction(bool sa) {
		isStart = sa;
		textChildNumber.color = (sa ? Color.red : Color.black);
	}

	public int GetActionNumber() {
		return actionNumber;
	}

	/// <summary>
	/// Stored here and applied only by the next SetData, so it must be set before SetActionInfo to
	/// appear in the input.
	/// </summary>
	public void SetPanelPositionData(string position){
		panelPosition = position;
	}

	public void SetIconsData(IList icons){
		this.icons = icons;
	}

	#region IBeginDragHandler implementation
	public void OnBeginDrag (PointerEventData eventData) {
		// Raycasts are blocked again only in OnEndDrag, so the row does not catch pointer events
		// while it is dragged.
		GetComponent<CanvasGroup>().blocksRaycasts = false;
		startMouseY = Input.mousePosition.y;
	}
	#endregion

	#region IDragHandler implementation
	public void OnDrag (PointerEventData eventData) {
		// Every 100 pixels of vertical mouse travel moves the row one slot, and the reference
		// height resets after each move so a long drag steps repeatedly.
		if (Input.mousePosition.y - startMouseY > 100) {
			if (transform.GetSiblingIndex() > 0) {
				startMouseY = Input.mousePosition.y;
				UpButton();
			}
		} else if (startMouseY - Input.mousePosition.y > 100) {
			if (transform.GetSiblingIndex() < transform.parent.childCount - 2) {
				startMouseY = Input.mousePosition.y;
				DownButton();
			}
		}
	}
	#endregion

	#region IEndDragHandler implementation
	public void OnEndDrag (PointerEventData eventData) {
		GetComponent<CanvasGroup>().blocksRaycasts = true;
	}
	#endregion


}
