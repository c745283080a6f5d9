/*
 * Edits one mission. It loads the mission from the server into input fields and a list of
 * MissionActionEntry rows, saves it back, and plays it in a MissionScene. CreateOptionsMenu adds
 * an options panel after the rows, so row loops stop at childCount - 1 and new rows are inserted
 * before that panel. Server replies arrive through static events subscribed while the editor is
 * enabled. startAction, read from the row flagged as start, sets where play begins. Together with
 * skippedActions, it picks which row is flagged again after Escape ends play.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System;



public class MissionEditor : MonoBehaviour {

	public InputField inputMission;

	public InputField inputTitle;
	public InputField inputScene;
	public InputField inputDescription;
	public InputField inputContext;
	public InputField inputLexical;
	public InputField inputGrammar;
	public InputField inputFunctional;
	public InputField inputObjectives;

    public InputField inputNumber;
    public Text textStartAction;

	public GameObject panelActions;
	public GameObject actionPrefab;
	public GameObject panelOptionsPrefab;
	public GameObject optionPrefab;

	public GameObject missionScenePrefab;

    /// <summary>
    /// Zero-based index of the start row. The label shows it one-based.
    /// </summary>
    int startAction;
    /// <summary>
    /// Set in PlayButton to startAction minus the create-interactive-objects, camera and walk rows
    /// before it. On Escape it is added to the scene's action index to find a row.
    /// </summary>
    int skippedActions;

	MissionScene missionSceneInstance;

	void Start()
	{
		CreateOptionsMenu();
	}
	void Update(){
		// At y = 0, Escape moves the editor off-screen. Otherwise it removes the play objects by
		// name, clears the HUD anchors, brings the editor back and moves the start flag.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (transform.localPosition.y == 0) {
				Vector3 position = transform.localPosition;
				position.y = -2000;
				transform.localPosition = position;
			} else {
				GameObject.DestroyImmediate(GameObject.Find("MissionScene(Clone)"));
				GameObject.DestroyImmediate(GameObject.Find("SceneRoot"));
				GameObject.DestroyImmediate(GameObject.Find("HUDManager"));
				GameObject.DestroyImmediate(GameObject.Find("New Game Object"));
				GameObject.DestroyImmediate(GameObject.Find("One shot audio"));
				GameObject.DestroyImmediate(GameObject.Find("DictionaryManager"));

				var panel = GameObject.Find ("Panel").transform;
				// Only the first five children of Panel are kept; extra children are removed from
				// the end.
				while (panel.childCount > 5) {
					GameObject.DestroyImmediate (panel.GetChild (panel.childCount - 1).gameObject);
				}

				var l = GameObject.Find ("AnchorLeft").transform;
				while (l.childCount > 0) {
					GameObject.DestroyImmediate (l.GetChild (0).gameObject);
				}

				var r = GameObject.Find ("AnchorRight").transform;
				while (r.childCount > 0) {
					GameObject.DestroyImmediate (r.GetChild (0).gameObject);
				}

				var b = GameObject.Find ("AnchorBottom").transform;
				while (b.childCount > 0) {
					GameObject.DestroyImmediate (b.GetChild (0).gameObject);
				}


				transform.localPosition = Vector3.zero;
				MissionActionEntry me = panelActions.transform.GetChild (startAction).GetComponent<MissionActionEntry> ();
				me.SetStarterAction (false);
				// If startAction is 4 and one walk row precedes it, skippedActions is 3, so scene
				// index 2 flags row 5. An index that is negative or reaches the options panel
				// falls back to row 0.
				int index = skippedActions + missionSceneInstance.GetCurrentActionIndex ();
				if (index >= panelActions.transform.childCount - 1 || index < 0) {
					index = 0;
				}
				me = panelActions.transform.GetChild (index).GetComponent<MissionActionEntry> ();
				me.SetStarterAction (true);
                SetStartAction();
			}

		}
	}

	/// <summary>
	/// Paired with OnDisable so the static server events never hold handlers for a disabled editor.
	/// </summary>
	void OnEnable()
	{
		Server.getMissionSuccess += GetMissionSuccess;
		Server.getMissionFailed += GetMissionFailed;
		Server.postMissionSuccess += PostMissionSuccess;
		Server.postMissionFailed += PostMissionFailed;
		Server.putMissionSuccess += PutMissionSuccess;
		Server.putMissionFailed += PutMissionFailed;
	}

	void OnDisable()
	{
		Server.getMissionSuccess -= GetMissionSuccess;
		Server.getMissionFailed -= GetMissionFailed;
		Server.postMissionSuccess -= PostMissionSuccess;
		Server.postMissionFailed -= PostMissionFailed;
		Server.putMissionSuccess -= PutMissionSuccess;
		Server.putMissionFailed -= PutMissionFailed;
	}

	/// <summary>
	/// Fills the fields from the mission JSON and builds one row per action. It then re-adds the
	/// options panel and flags the first row as start. panelPosition is optional; icons, type and
	/// data are read unconditionally.
	/// </summary>
	public void GetMissionSuccess(string text)
	{
		IDictionary jsonObject = (IDictionary)Json.Deserialize(text);

		inputTitle.text = (string)jsonObject["title"];
		inputScene.text = (string)jsonObject["scene"];
		inputDescription.text = (string)jsonObject["description"];
		inputContext.text = (string)jsonObject["context"];
		inputLexical.text = (string)jsonObject["lexical_content"];
		inputGrammar.text = (string)jsonObject["grammar_content"];
		inputFunctional.text = (string)jsonObject["functional_content"];
		inputObjectives.text = (string)jsonObject["objectives"];

		while(panelActions.transform.childCount>0)
		{
			// DestroyImmediate removes the child at once, so childCount drops and the loop can
			// end.
			GameObject.DestroyImmediate(panelActions.transform.GetChild(0).gameObject);
		}

		IList actions = (IList)jsonObject["actions"];
		for(int i=0;i<actions.Count;i++)
		{
			GameObject newAction = Instantiate(actionPrefab);
			newAction.transform.SetParent(panelActions.transform);
			MissionActionEntry me = newAction.GetComponent<MissionActionEntry>();
			IDictionary actionData = (IDictionary)actions[i];
			if (actionData ["panelPosition"] != null) {
				me.SetPanelPositionData ((string)actionData ["panelPosition"]);
			}
			me.SetIconsData ((IList)actionData ["icons"]);
			// Convert.ToInt32 accepts whatever numeric type the JSON parser returns for type.
			me.SetActionInfo(Convert.ToInt32(actionData["type"]), (IList)actionData["data"]);
		}

		CreateOptionsMenu();

		MissionActionEntry mae = panelActions.transform.GetChild(0).GetComponent<MissionActionEntry>();
		mae.SetStarterAction(true);
        SetStartAction();
        SetChildrenNumbers();
	}

	public void GetMissionFailed(int errorcode, string text)
	{
		Debug.Log(text);
	}

	public void LoadJSON()
	{
		// int.Parse throws on non-numeric input before any request is made. The fields are cleared
		// at once and filled later by GetMissionSuccess.
		Server.GetMissionData(int.Parse(inputMission.text));
		inputTitle.text = String.Empty;
		inputScene.text = String.Empty;
		inputDescription.text = String.Empty;
		inputContext.text = String.Empty;
		inputLexical.text = String.Empty;
		inputGrammar.text = String.Empty;
		inputFunctional.text = String.Empty;
		inputObjectives.text = String.Empty;

		while(panelActions.transform.childCount>0)
		{
			DestroyImmediate(panelActions.transform.GetChild(0).gameObject);
		}
		CreateOptionsMenu();
        SetStartAction();
	}

	/// <summary>
	/// Tries a POST first. PostMissionFailed repeats the same data as a PUT when the server answers
	/// 409 Conflict.
	/// </summary>
	public void SaveJSON()
	{	
		Server.PostMission(Convert.ToInt32(inputMission.text), inputTitle.text, inputScene.text, inputDescription.text,
			CreateDataList(), inputLexical.text, inputGrammar.text, inputFunctional.text, inputObjectives.text, inputContext.text);
	}

	public void PostMissionSuccess(string text)
	{
		Debug.Log(text);
	}

	public void PostMissionFailed(int errorcode, string text)
	{
	    if(errorcode == 409)
	    {
		    Debug.Log(text);
		    Server.PutMission(Convert.ToInt32(inputMission.text), inputTitle.text, inputScene.text, inputDescription.text,
			    CreateDataList(), inputLexical.text, inputGrammar.text, inputFunctional.text, inputObjectives.text, inputContext.text);
		}
    }

	public void PutMissionSuccess(string text)
	{
		Debug.Log(text);
	}

	public void PutMissionFailed(int errorcode, string text)
	{
		Debug.Log(text);
	}

	/// <summary>
	/// Serializes every row before the options panel and skips rows whose action number is -1.
	/// </summary>
	IList CreateDataList()
	{
        IList jsonObjectsData = new List<IDictionary>();
		for (int i = 0; i < panelActions.transform.childCount - 1; i++)
		{
			MissionActionEntry me = panelActions.transform.GetChild(i).GetComponent<MissionActionEntry>();
			if (me.GetActionNumber() != -1)
			{
				jsonObjectsData.Add (me.GetData ());
			}
		}
		return jsonObjectsData;
	}
    
	public void PlayButton()
	{
        User.SetMissionID(Convert.ToInt32(inputMission.text));
        IDictionary jsonObject = new Dictionary<string, object>();
		jsonObject.Add("scene", inputScene.text);
		IList jsonObjectsData = new List<IDictionary>();

        // Starting from startAction, each create-interactive-objects, camera or walk row before
        // the start row lowers skippedActions by one.
        skippedActions = startAction;
        if (startAction > 0)
        {
			for (int i = 0; i < startAction; i++)
			{
                MissionActionEntry _me = panelActions.transform.GetChild(i).GetComponent<MissionActionEntry>();
				if (_me.GetActionNumber() == (int)MissionActionSkeleton.Actions.CREATE_INTERACTIVE_OBJECTS ||
					_me.GetActionNumber() == (int)MissionActionSkeleton.Actions.CAMERA ||
					_me.GetActionNumber() == (int)MissionActionSkeleton.Actions.WALK)
                {
                    skippedActions--;
                }
            }
        }

        // Counts the actions already collected when the loop reaches the start row, so it indexes
        // the filtered list. If the start row is 3 and row 1 is not playable, playStart is 2.
        int playStart = 0;
        for (int i = 0; i < panelActions.transform.childCount - 1; i++)
		{
			MissionActionEntry me = panelActions.transform.GetChild(i).GetComponent<MissionActionEntry>();
			if (i == startAction) playStart = jsonObjectsData.Count;
			if (me.GetActionNumber() != -1 && me.IsPlayable())
			{
                jsonObjectsData.Add (me.GetData ());
			}
        }
		jsonObject.Add ("actions", jsonObjectsData);

        

		// The MissionScene is created once and reused on later plays.
		if (missionSceneInstance == null) {
			GameObject ms = Instantiate(missionScenePrefab);
			missionSceneInstance = ms.GetComponent<MissionScene>();
		}
		missionSceneInstance.SetStartAction (playStart);
		missionSceneInstance.OnGetMissionSuccess(Json.Serialize(jsonObject));
		Vector3 position = transform.localPosition;
		position.y = -2000;
		transform.localPosition = position;
	}
    
	/// <summary>
	/// Inserts a row at the one-based position typed in inputNumber, clamped to stay before the
	/// options panel. With three rows, "10" clamps 9 to 3, and empty input also gives 3.
	/// Convert.ToInt32 throws on non-numeric text.
	/// </summary>
	public void AddButton()
	{
		GameObject newAction = Instantiate(actionPrefab);
		newAction.transform.SetParent(panelActions.transform);
        
		if(inputNumber.text != string.Empty)
		{
			newAction.transform.SetSiblingIndex(Mathf.Clamp(Convert.ToInt32(inputNumber.text)-1, 0, panelActions.transform.childCount-2));
		}
		else
		{
			newAction.transform.SetSiblingIndex(panelActions.transform.childCount-2);
		}
		inputNumber.text = string.Empty;

		// A child count of 2 means the new row is the only row, so it becomes the start.
		if (panelActions.transform.childCount == 2)
		{
			MissionActionEntry me = panelActions.transform.GetChild(0).GetComponent<MissionActionEntry>();
            me.SetStarterAction(true);
        }
        SetStartAction();
        SetChildrenNumbers();

    }

    public void SetChildrenNumbers()
	{
		for (int i = 0; i < panelActions.transform.childCount - 1; i++)
		{
			MissionActionEntry me = panelActions.transform.GetChild(i).GetComponent<MissionActionEntry>();
                me.SetChildNumber();

        }
    }
    /// <summary>
    /// If several rows are flagged, the last one wins; if none is flagged, startAction stays 0.
    /// </summary>
    public void SetStartAction()
    {
        startAction = 0;
        for (int i = 0; i < panelActions.transform.childCount - 1; i++)
        {
            MissionActionEntry me = panelActions.transform.GetChild(i).GetComponent<MissionActionEntry>();
            if (me.IsStart())
            {
                startAction = i;
            }            
        }
        textStartAction.text = (startAction + 1).ToString();
    }

    public int GetStartAction()
    {
        return startAction;
    }

	public void CreateOptionsMenu()
	{
		// Creates one entry per Actions enum name, labelled by index through GetActionName. The
		// panel starts hidden.
		GameObject newOptions = Instantiate (panelOptionsPrefab);
		newOptions.transform.SetParent (panelActions.transform);

		int numOptions = Enum.GetNames (typeof(MissionActionSkeleton.Actions)).Length;

		for(int i=0;i<numOptions;i++)
		{
			GameObject option = Instantiate(optionPrefab);
			option.GetComponentInChildren<Text>().text = MissionActionSkeleton.GetActionName(i);
			option.transform.SetParent(newOptions.transform);
		}

		newOptions.SetActive(false);
	}
}
