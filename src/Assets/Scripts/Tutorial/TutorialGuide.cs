/*
 * Plays a scripted tutorial received from the server as JSON, one step at a time. InitTutorial
 * parses the step list and calls NextAction, which runs the step at currentTutorialIndex based on
 * its numeric type. A step that finishes at once leaves wait false, so NextAction advances and
 * recurses. A step that sets wait stops the chain until something calls back: OnFinish, onYes or
 * onNo with the "finish" token, or Update once a LOAD_LEVEL scene has loaded. The object survives
 * scene loads and adds a fresh tutorial panel to each new scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Xml.Schema;
using MiniJSON;

public class TutorialGuide : MonoBehaviour {
    /// <summary>
    /// Numeric step kinds, compared against the "type" field of each step in the server JSON.
    /// </summary>
    public class ActionTypes
    {

        public const int CURTAIN = 0;
        public const int LOAD_LEVEL = 1;
        public const int CAMERA_ACTION = 2;
        public const int CREATE_OBJECT = 3;
        public const int POPUP = 4;
        public const int SPEECH = 5;
        public const int INTERACTION = 6;
        public const int SPEECH_TUTORIAL = 7;
        public const int TUTORIAL_BUBBLES = 8;
        public const int SHOWHIDE_HUD = 9;
        public const int SHOWHIDE_HUD_ELEMENT = 10;
        public const int COLOR_HUD_ELEMENT = 11;
        public const int POINTER = 12;
        public const int TITLE = 13;
        public const int SOUND = 14;
        public const int WAITFORSCENE = 15; 
		public const int TUTORIALMODE = 16; 


    }


	public GameObject tutorialPanel;

	public GameObject speechPrefab;
	public GameObject speechTutorialPrefab;
	public GameObject tutorialPrefab;
	public GameObject pointerPrefab;
	public GameObject interactionPrefab;
	
	/// <summary>
	/// Step dictionaries, each with an integer "type" and a "data" list whose layout depends on the
	/// type. It stays null until InitTutorial runs.
	/// </summary>
	public IList tutorialData;

	/// <summary>
	/// Index of the step that is running. It is advanced before each NextAction call and reset to 0
	/// when the list is exhausted.
	/// </summary>
	public int currentTutorialIndex = 0;

	public GameObject actualTutorialPanel;

	/// <summary>
	/// Type of the last step started. Update reads it to tell whether the pending wait is for a
	/// scene load.
	/// </summary>
	private int nextActionType = -1;
	/// <summary>
	/// True while a started step has not finished yet. NextAction advances on its own only when
	/// this is false.
	/// </summary>
	private bool wait = false;

    void Start()
    {
        

    }

	void Update(){
		// Only a LOAD_LEVEL wait is resumed here. Any other step that waits has to call OnFinish,
		// onYes or onNo itself.
		if(nextActionType == ActionTypes.LOAD_LEVEL && wait){
			if(!Application.isLoadingLevel){
				
				
				// Each new scene gets its own main camera, so zoom and pan are switched off after
				// every LOAD_LEVEL step. A camera without these components is skipped.
				MouseWheelZoom mouseZoom = Camera.main.GetComponent<MouseWheelZoom>();
				if(mouseZoom != null){
					mouseZoom.enabled = false;
				}
				
				MousePan mousePan = Camera.main.GetComponent<MousePan>();
				if(mousePan != null){
					mousePan.enabled = false;
				}
				
				currentTutorialIndex ++;
				NextAction();
			}
			
		}
	}

	void Awake(){
		// Keeps the guide and its step index alive across the Application.LoadLevel calls made by
		// the steps.
		DontDestroyOnLoad(gameObject);
	}

	void OnLevelWasLoaded(){
		GameObject parentPanel = GameObject.Find("Panel");
		if(parentPanel == null){
			Debug.LogError("Parent Panel not found!!! ");
			return;
		}
		// Each scene gets its own copy of the tutorial panel prefab under the scene's "Panel"
		// object. If "Panel" is missing, the error is logged and no panel is added.
		actualTutorialPanel = NGUITools.AddChild (parentPanel, tutorialPanel);    
		actualTutorialPanel.name = "TutorialPanel";
	}


	
	void OnEnable()
	{
        // Subscribed only while enabled, so tutorial data that arrives while the guide is disabled
        // is not handled.
        Server.getTutorialSuccess += OnGetTutorialSuccess;
        Server.getTutorialFailed += OnGetTutorialFailed;
	}
	
	void OnDisable()
	{
        Server.getTutorialSuccess -= OnGetTutorialSuccess;
		Server.getTutorialFailed -= OnGetTutorialFailed;
	}

    void OnGetTutorialSuccess(string result)
    {
        InitTutorial(result);
    }

	/// <summary>
	/// A failed request leaves tutorialData unset, so no step runs.
	/// </summary>
	void OnGetTutorialFailed(int errorcode, string error)
	{
	}


	private void InitTutorial(string missionDataJSON )
	{
        
        // The literal "finish" reply means no tutorial is left to play. The guide destroys itself
        // and loads the "House" scene without parsing any JSON.
        if (missionDataJSON == "finish")
        {
            Destroy(gameObject);
            Application.LoadLevel("House");
        }
        else
        {
		    // Expects an object with a "tutorial" array, for example
		    // {"tutorial":[{"type":0,"data":[true]}, ...]}.
		    IDictionary resultDictionary = Json.Deserialize(missionDataJSON) as IDictionary;

		    tutorialData = resultDictionary["tutorial"] as IList;

    		
        

		    NextAction();    
        }		
	}

	public void NextAction()
	{
		// Past the last step, the index is reset and the guide is destroyed before the "Tutorial"
		// scene is loaded.
		if(currentTutorialIndex >= tutorialData.Count)
		{
			Utils.setLoading(true);
			currentTutorialIndex = 0;
			Destroy(gameObject);
			Application.LoadLevel("Tutorial");
		}else{
			// Cleared first, so only the branch that starts a step which waits can set it again.
			wait = false;
		
			IDictionary actionDictionary = (tutorialData[currentTutorialIndex] as IDictionary);
			nextActionType = Convert.ToInt32(actionDictionary["type"]);
			IList actionParams = (IList)actionDictionary["data"];
		
			// data: [bool]. Shows or hides the curtain, then the tutorial moves straight on.
			if(nextActionType == ActionTypes.CURTAIN){
				bool appear = (bool)actionParams[0];
				Utils.setCurtain(appear);
			}else if(nextActionType == ActionTypes.LOAD_LEVEL){
			
				// Setting wait before the load means Update resumes the tutorial once
				// Application.isLoadingLevel turns false.
				wait = true;
				string levelToLoad = (string)actionParams[0];
				Application.LoadLevel(levelToLoad);
			
			}else if(nextActionType == ActionTypes.CAMERA_ACTION){
			
				// data: [[cellX, cellY], size]. The cell is turned into a world position. The
				// camera keeps its current z so its depth does not change, and the size becomes
				// the orthographic size.
				IList actionParams2 = (IList)actionParams[0];
				int xCamera = System.Convert.ToInt32(actionParams2[0]);
				int yCamera = System.Convert.ToInt32(actionParams2[1]);
			
				Vector3 cameraPos = Utils.IsoCellToWorld(new int[2]{xCamera,yCamera});
				cameraPos.z = Camera.main.transform.position.z;
			
				float size = System.Convert.ToSingle(actionParams[1]);
			
				Camera.main.transform.position = cameraPos;
				Camera.main.orthographicSize = size;
			
			}else if(nextActionType == ActionTypes.CREATE_OBJECT){
			
				string tilesetTutorial = (string)actionParams[0];
			
				IDictionary tilesTutorial = (IDictionary)actionParams[1];
			
				// data[1] maps tile names to int lists of at least six entries: tile X, tile Y,
				// tile F, cell X, cell Y, layer.
				Dictionary<string, int[]> tileInfoTutorial = new Dictionary<string, int[]>();
				foreach(string key in tilesTutorial.Keys){
				
					string aux = key;
					IList tutorialParams = (IList)tilesTutorial[key];
					int[] auxDataTutorial = new int[tutorialParams.Count];
					for(int i = 0; i < tutorialParams.Count; i++){
						auxDataTutorial[i] = System.Convert.ToInt32(tutorialParams[i]);
					}
				
					tileInfoTutorial.Add(aux, auxDataTutorial);
				
				}
			
				string layerTutorial = "Furniture";
				bool interactableTutorial = false;
				bool instanceTutorial = false;
				foreach(KeyValuePair<string, int[]> tileTutorialPair in tileInfoTutorial){
					//Instantiating Tile
					string tileNameTutorial = tileTutorialPair.Key;
				
					int TXTutorial = tileTutorialPair.Value[0];
					int TYTutorial = tileTutorialPair.Value[1];
					int TFTutorial = tileTutorialPair.Value[2];
					// The cell and layer go through IsoCellToWorldZ and then back through
					// WorldToISOCell. The cell passed to AddTileToLayer is the one that comes out
					// of that round trip.
					Vector3 tileIsoCoordTutorial = Utils.IsoCellToWorldZ(new int[]{tileTutorialPair.Value[3], tileTutorialPair.Value[4]}, tileTutorialPair.Value[5]);
					int auxLayer = tileTutorialPair.Value[5];
					int[] isoCoordTutorial = Utils.WorldToISOCell(tileIsoCoordTutorial);
				
					// Every tile goes on the "Furniture" layer, not interactable and not as an
					// instance, and is renamed to its dictionary key.
					GameObject tileTutorial = SceneManager.Instance.AddTileToLayer(tilesetTutorial,TXTutorial,TYTutorial,TFTutorial, isoCoordTutorial[0], isoCoordTutorial[1], auxLayer,layerTutorial,interactableTutorial, instanceTutorial);
					tileTutorial.name = tileNameTutorial;
				}
			
			}else if(nextActionType == ActionTypes.POPUP){
			
				string title = (string)actionParams[0];
				string description = (string)actionParams[1];
				bool yesButton = false;
				string yesText = (string)actionParams[2];
				bool noButton = false;
				string noText = (string)actionParams[3];
			
				// An empty button text hides that button. For example, data
				// ["Hi","Welcome","OK",""] shows only the yes button.
				if(yesText != string.Empty){
					yesButton = true;
				}
				if(noText != string.Empty){
					noButton = true;
				}
			
				// The "finish" token is what onYes and onNo check, so answering the popup moves
				// the tutorial to the next step.
				GameObject go = Utils.showPopUp(gameObject,"Panel","finish", title, description, yesButton,yesText, noButton, noText, true, false, string.Empty, string.Empty, true, true, Utils.PopUpAlign.CENTER);
				wait = true;
			}else if(nextActionType == ActionTypes.SPEECH){
			
				GameObject hostess = GameObject.Find((string)actionParams[0]);
				string speech = (string)actionParams[1];
				string speechFont = (string)actionParams[2];
			
				// An optional fourth entry "user_name" replaces each "[*]" in the text with the
				// player's name. Other values leave the text unchanged.
				if(actionParams.Count == 4){
					string vars = (string)actionParams[3];
					if(vars == "user_name"){
						speech = speech.Replace("[*]", User.GetPlayerName());	
					}
				}
				
				// The bubble gets this guide's gameObject, which lets it report back when it is
				// done. The tutorial waits until then.
				GameObject newSpeech = (GameObject)Instantiate(speechPrefab);
				newSpeech.GetComponent<ActionSpeechBuble>().Init(gameObject, hostess,speech, speechFont, false, null, null);
				wait = true;
			
			}else if(nextActionType == ActionTypes.INTERACTION){
			
				GameObject interactionObject = GameObject.Find((string)actionParams[0]);
			
				GameObject auxInteraction = (GameObject)Instantiate(interactionPrefab);
				auxInteraction.GetComponent<ActionInteraction>().Init(gameObject, interactionObject, false);
				auxInteraction.GetComponent<UISprite>().enabled = true;
				wait = true;
			
			}else if(nextActionType == ActionTypes.SPEECH_TUTORIAL){//Speech bubble with a tutorial button
			
				GameObject tutorialObject = GameObject.Find((string)actionParams[0]);
				string speechTutorial = (string)actionParams[1];
				string speechFontTutorial = (string)actionParams[2];
			
			
				GameObject newSpeechTutorial = (GameObject)Instantiate(speechTutorialPrefab);
				newSpeechTutorial.GetComponent<ActionSpeechTutorialBuble>().Init(gameObject, tutorialObject, speechTutorial,speechFontTutorial);
				wait = true;
			}else if(nextActionType == ActionTypes.TUTORIAL_BUBBLES){
			
			string bubbleType = (string)actionParams[0];
			int arrayIndex = 0;
			
			// "name" gives 0, "sex" gives 1 and "level" gives 2. Any other value also gives 0.
			if (bubbleType == "name")
			{
			    arrayIndex = 0;
			}
			else if (bubbleType == "sex")
			{
			    arrayIndex = 1;
			}
			else if (bubbleType == "level")
			{
			    arrayIndex = 2;
			}
			
			GameObject newTutorial = (GameObject)Instantiate(tutorialPrefab);
			newTutorial.GetComponent<ActionTutorial>().Init(gameObject, arrayIndex);
			wait = true;
			
			}else if(nextActionType == ActionTypes.SHOWHIDE_HUD){
			    // data: [objectName, bool]. After Show or Hide, OnFinish is called half a second
			    // later, which lets the transition run before the next step starts.
			    ShowHideHUD showHide = GameObject.Find((string)actionParams[0]).GetComponent<ShowHideHUD>();
			    bool show = (bool)actionParams[1]; 
						if (show){
						    showHide.Show();
						}else if (!show){
						    showHide.Hide();
						}
						wait = true;
						Invoke("OnFinish", .5f);
			}else if(nextActionType == ActionTypes.SHOWHIDE_HUD_ELEMENT){
						
						
						GameObject parentObject = GameObject.Find((string)actionParams[0]);
						IList show = (IList)actionParams[1];
						IList hide = (IList)actionParams[2];

						// data: [parentName, namesToShow, namesToHide]. Children that are not
						// found are logged and skipped. The step does not wait.
						foreach(string item in show){
						    Transform childToShow = parentObject.transform.Find(item);
						    if (childToShow != null){
						        NGUITools.SetActive(childToShow.gameObject, true);
						        Debug.Log("mostrando " + item);
						    }else{
						        Debug.Log( item + " not exists");
						    }
						}
						
						foreach(string item in hide){
						
						    Transform childToHide = parentObject.transform.Find(item);
						    if (childToHide != null){
						        Debug.Log("ocultando " + item);
						        NGUITools.SetActive(childToHide.gameObject, false);
						    }else{
						        Debug.Log( item + " not exists");
						    }
						}

			
			}else if(nextActionType == ActionTypes.COLOR_HUD_ELEMENT){
						
						GameObject parentObject = GameObject.Find((string)actionParams[0]);
						IList objects = (IList)actionParams[1];
						IList values = (IList)actionParams[2];
						
						// data[2] holds four floats in the order r, g, b, a, normally from 0 to 1.
						Color color = Color.white;
						color.r = Convert.ToSingle(values[0]);
						color.g =  Convert.ToSingle(values[1]);
						color.b = Convert.ToSingle(values[2]);
						color.a = Convert.ToSingle(values[3]);
						
						foreach(string item in objects){
						
						    Transform child = parentObject.transform.Find(item);
						    if (child == null){
						        Debug.Log( item + " not exists");
						        continue;
						    }
							
						    UISprite childSprite = child.GetComponent<UISprite>();
						    UILabel childLabel = child.GetComponent<UILabel>();
						    UI2DSprite childSprite2D = child.GetComponent<UI2DSprite>();
						    
						    
							// Only one component is colored per child, in this order: UISprite,
							// then UILabel, then UI2DSprite.
							if (childSprite != null){
						        childSprite.color = color;
						    }else if (childLabel != null){
						        childLabel.color = color;
						    }else if (childSprite2D != null){
						        childSprite2D.color = color;
						    }else{
						        Debug.Log( item + " not exists");
						    }
						    

			    }
			}else if(nextActionType == ActionTypes.POINTER){
			
			    GameObject parent = GameObject.Find((string)actionParams[0]);
			    
			    GameObject actionParent = null;
								
				// An empty child path points at the named object itself. Otherwise it points at
				// the child found by that path.
				if ((string)actionParams[1] == string.Empty) actionParent = parent;
				else actionParent = parent.transform.Find(
				                               (string)actionParams[1]).gameObject;

			    string locale = (string)actionParams[2];
			
			    IList auxList = (IList)actionParams[3];
			    Vector2 pos1 = new Vector2(Convert.ToSingle(auxList[0]), Convert.ToSingle(auxList[1]));
			
			    auxList = (IList)actionParams[4];
			    Vector2 pos2 = new Vector2(Convert.ToSingle(auxList[0]), Convert.ToSingle(auxList[1]));

			    string textString = (string)actionParams[5];
			    string textFont = (string)actionParams[6];
			
			    // data: [parent, childPath, locale, [x1,y1], [x2,y2], text, font]. Both positions
			    // and both objects are passed to the pointer, and the tutorial waits for it to
			    // report back.
			    GameObject newPointer = (GameObject)Instantiate(pointerPrefab);
			    newPointer.GetComponent<ActionTutorialPointer>().Init(gameObject, locale ,pos1, pos2, actionParent, textString, textFont, parent);
			    wait = true;
			}else if(nextActionType == ActionTypes.TITLE){
			
				string typeTitle = (string)actionParams[0];
				string titleLocale = (string)actionParams[1];
			
				GameObject global = GameObject.Find("Panel");
			
				// The title prefab is loaded from Resources and placed under the scene's "Panel"
				// object.
				GameObject title = NGUITools.AddChild(global, (GameObject)Resources.Load("Prefabs/OpenTitle"));
				title.GetComponent<OpenTitle>().Init(gameObject, typeTitle, titleLocale);
				wait = true;
			
			}else if(nextActionType == ActionTypes.SOUND){
				string sound = (string)actionParams[0];
				// With one parameter the volume is 0.8. With two, the second one is the volume.
				// With any other count, no sound plays. The step never waits.
				if(actionParams.Count == 1){
					AudioManager.Instance.PlayFX(sound, 0.8f);
				}else if(actionParams.Count == 2){
					float vol = Convert.ToSingle(actionParams[1]);
					AudioManager.Instance.PlayFX(sound, vol);
				}
			}else if(nextActionType == ActionTypes.WAITFORSCENE){
				// Loads the scene and waits like LOAD_LEVEL does. Update does not resume this
				// type, so the tutorial goes on only when OnFinish, onYes or onNo is called.
				wait = true;
				string levelToLoad = (string)actionParams[0];
				Application.LoadLevel(levelToLoad);

			}
		else if (nextActionType == ActionTypes.TUTORIALMODE)
		{
				// A step of this type does nothing and is passed over. The same is true for any
				// type number with no branch above.
				wait = false;
			
		}

            // Steps that do not wait are chained by recursion, so a run of them is executed within
            // this single call.
            if (!wait)
            {
                currentTutorialIndex++;
                NextAction();
            }


		}
	}
	
	/// <summary>
	/// Callback used by steps that wait and by the delayed SHOWHIDE_HUD Invoke.
	/// </summary>
	public void OnFinish()
	{

		currentTutorialIndex ++;
		NextAction();
	}

	/// <summary>
	/// Popup handler. Only the "finish" token moves the tutorial on.
	/// </summary>
	public void onYes(string token){
		if(token == "finish")
		{
			currentTutorialIndex++;
			NextAction();
		}

	}

	public void onNo(string token){
		
		if(token == "finish")
		{
			currentTutorialIndex++;
			NextAction();
		}

	}
	
}
