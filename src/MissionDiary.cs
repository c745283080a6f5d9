/*
 * Runs the mission diary screen. Start requests the mission list from the server. The success
 * handler attached in OnEnable deserializes it, and ShowMissionsList builds one button per
 * mission, caching each mission's parsed data in PlayerPrefs under "Mission_<id>". The first
 * button becomes the current mission. SetCurrentMission and the Show methods swap between the
 * info, theory, exercises and reflexion panels, passing currentMissionData to each. MissionData is
 * serializable so whole missions can be stored and reloaded from that cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class MissionData{	
	[System.Serializable]
	public class MissionStatus {
	    /// <summary>
	    /// These values are compared against the numeric "status" fields read from the server data
	    /// in ShowInfo and ShowMissionsList.
	    /// </summary>
	    public const int locked = 0;
	    public const int unlocked = 1;
	    public const int done = 2;
    }
    
    public int id;
    public int actionID;
    public string missionName = string.Empty;
    public string missionDescription = string.Empty;
    public int starsMission;
    public int starTheory;
	public int starExercises;
	public int starReflexion;
	public int starDictionary;

	public IList theoryData;	
	public IList reflexionData;
	public List<ExerciseData> exercisesData;
	
    public int status;
    
    /// <summary>
    /// ShowMissionsList adds this sum across all missions to fill the total star label.
    /// </summary>
    public int TotalStars(){
    	return starsMission + starTheory + starExercises + starReflexion + starDictionary; 
    }
}

public class MissionDiary : MonoBehaviour {
	
	public UIGrid missionButtonsGrid;
	public UILabel starsCount;
	public UILabel missionCount;
	
	public GameObject infoPanel;
	public MissionBriefing missionBriefing;
	
	public UISprite theoryReinforcementStar;
	public UISprite exercisesReinforcementStar;
	public UISprite reflexionReinforcementStar;
	public UISprite dictionaryReinforcementStar;
	
	public UILabel theoryReinforcementStarLabel;
	public UILabel exercisesReinforcementStarLabel;
	public UILabel reflexionReinforcementStarLabel;
	public UILabel dictionaryReinforcementStarLabel;
	
	public GameObject theoryPanel;
	public MissionTheory missionTheory;
	
	public GameObject reflexionPanel;
	public MissionReflexion missionReflexion;
	
	public GameObject exercisesPanel;
	public MissionExercises missionExercises;

	public GameObject mapknowledgePanel;
	public GameObject leftPanel;
	public GameObject rightPanel;

	private MissionDiaryButton currentMissionButton;
	private MissionData currentMissionData;
	private IList missionsList;
	
	/// <summary>
	/// Resources path of the button prefab that ShowMissionsList instantiates once per mission.
	/// </summary>
	public string missionButtonsPrefabPath = "Mission/MissionDiaryButton";

	// Use this for initialization
	void Start () {
		if(GoogleAnalytics.instance){
			GoogleAnalytics.instance.LogScreen("Diario de misiones");
		}

      // The reply is handled by the handlers that OnEnable attaches to the Server success and
      // failure events.
      Server.GetMissionsList();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	//...........................INFO.................................//
	
	public void ShowInfo()  
	{
		NGUITools.SetActive(theoryPanel, false);
		NGUITools.SetActive(exercisesPanel, false);
		NGUITools.SetActive(reflexionPanel, false);
		NGUITools.SetActive(infoPanel, true);

		// A current mission must be set first. Each count covers items whose "status" equals done,
		// shown with NGUI colour tags; 2 of 5 becomes "[ffffff]2[-][7f9f8e]/5[-]".
		int length = currentMissionData.theoryData.Count;

		int passed = 0;
		for (int i = 0; i < length; i++){
			IDictionary item = (IDictionary) currentMissionData.theoryData[i];
			if (System.Convert.ToInt32(item["status"]) == MissionData.MissionStatus.done){
				passed++;
			}
		}
		theoryReinforcementStarLabel.text = "[ffffff]"+passed.ToString()+"[-][7f9f8e]/"+length.ToString()+"[-]"; 

		length = currentMissionData.exercisesData.Count;
		passed = 0;
		for (int i = 0; i < length; i++){
			if (currentMissionData.exercisesData[i].status == MissionData.MissionStatus.done){
				passed++;
			}
		}
		exercisesReinforcementStarLabel.text ="[ffffff]"+passed.ToString()+"[-][7f9f8e]/"+length.ToString()+"[-]";

		length = currentMissionData.reflexionData.Count;
		passed = 0;
		for (int i = 0; i <length; i++){
			IDictionary item = (IDictionary) currentMissionData.reflexionData[i];
			if (System.Convert.ToInt32(item["status"]) == MissionData.MissionStatus.done){
				passed++;
			}
		}
		reflexionReinforcementStarLabel.text = "[ffffff]"+passed.ToString()+"[-][7f9f8e]/"+length.ToString()+"[-]";
		
		//Palabras clave está siempre sin completar
		dictionaryReinforcementStarLabel.text = "[ffffff]0[-][7f9f8e]/1[-]";
		
		// Each reinforcement star switches on when its count is above zero, by swapping "_off" and
		// "_on" in the sprite name. MakePixelPerfect then resizes it to match the new sprite.
		if (currentMissionData.starTheory > 0) {
			theoryReinforcementStar.spriteName = theoryReinforcementStar.spriteName.Replace("_off","_on");
			theoryReinforcementStar.MakePixelPerfect();
			
		} else {
			theoryReinforcementStar.spriteName = theoryReinforcementStar.spriteName.Replace("_on","_off");
			theoryReinforcementStar.MakePixelPerfect();
		}
		
		if (currentMissionData.starExercises > 0) {
			exercisesReinforcementStar.spriteName = exercisesReinforcementStar.spriteName.Replace("_off","_on");
			exercisesReinforcementStar.MakePixelPerfect();
			
		} else {
			exercisesReinforcementStar.spriteName = exercisesReinforcementStar.spriteName.Replace("_on","_off");
			exercisesReinforcementStar.MakePixelPerfect();
		}
		
		if (currentMissionData.starReflexion > 0) {
			reflexionReinforcementStar.spriteName = reflexionReinforcementStar.spriteName.Replace("_off","_on");
			reflexionReinforcementStar.MakePixelPerfect();
			
		} else {
			reflexionReinforcementStar.spriteName = reflexionReinforcementStar.spriteName.Replace("_on","_off");
			reflexionReinforcementStar.MakePixelPerfect();
		}
			
		if (currentMissionData.starDictionary > 0) {
			dictionaryReinforcementStar.spriteName = dictionaryReinforcementStar.spriteName.Replace("_off","_on");
			dictionaryReinforcementStar.MakePixelPerfect();
			
		} else {
			dictionaryReinforcementStar.spriteName = dictionaryReinforcementStar.spriteName.Replace("_on","_off");
			dictionaryReinforcementStar.MakePixelPerfect();
		}
		
		// The briefing receives this diary as its listener, so its NextAction messages come back
		// to this object.
		missionBriefing.Init(currentMissionData, this.gameObject);
		
	}
	//...........................THEORY.................................//
	
	/* Show task theory */
	public void ShowTheory()
	{
		AudioManager.Instance.PlayFX("fx_button",0.8f);
		NGUITools.SetActive(infoPanel, false);			
		NGUITools.SetActive(exercisesPanel, false);
		NGUITools.SetActive(reflexionPanel, false);
		NGUITools.SetActive(theoryPanel, true);
		
		missionTheory.Init(currentMissionData, this.gameObject);
	}

	//...........................EXERCISES.................................//
	
	public void ShowExercises()
	{
		AudioManager.Instance.PlayFX("fx_button",0.8f);
		NGUITools.SetActive(theoryPanel, false);
		NGUITools.SetActive(infoPanel, false);			
		NGUITools.SetActive(reflexionPanel, false);
		NGUITools.SetActive(exercisesPanel, true);
		
		missionExercises.Init(currentMissionData, this.gameObject);
	}

	//...........................REFLEXION.................................//
	
	public void ShowReflexion()
	{
		AudioManager.Instance.PlayFX("fx_button",0.8f);
		NGUITools.SetActive(theoryPanel, false);
		NGUITools.SetActive(exercisesPanel, false);
		NGUITools.SetActive(infoPanel, false);
		NGUITools.SetActive(reflexionPanel, true);
		
		missionReflexion.Init(currentMissionData, this.gameObject);
	}

	//...........................DICTIONARY.................................//
	
	public void ShowDictionary()
	{
		AudioManager.Instance.PlayFX("fx_button",0.8f);
		GameObject panel = HUDManager.Instance.ShowGlossary();
		// Mission ids start at 0 here, so mission id 0 filters the glossary with "mission1".
		string missionWord = "mission"+(currentMissionData.id+1);
		panel.GetComponent<Glossary>().OpenByThisWord(Glossary.FilterByMission, missionWord, string.Empty);
	}

	//...........................MISSIONSLIST.................................//
	private void GetMissionsListSuccess(string result)       {
		// MiniJSON yields a list of dictionaries, one per mission, which ShowMissionsList reads
		// field by field.
		missionsList = (IList)MiniJSON.Json.Deserialize(result);
		
		ShowMissionsList();
	}
	
	/// <summary>
	/// Mapknowledge hides both diary panels and shows the knowledge map; Back reverses this.
	/// </summary>
	public void Mapknowledge(){
		NGUITools.SetActive(leftPanel, false);
		NGUITools.SetActive(rightPanel, false);
		NGUITools.SetActive(mapknowledgePanel, true);
	}
	
	public void Back(){
		NGUITools.SetActive(leftPanel, true);
		NGUITools.SetActive(rightPanel, true);
		NGUITools.SetActive(mapknowledgePanel, false);
	}
	
	// Shows the buttons for all tasks given a result
	public void ShowMissionsList(){
        // DestroyImmediate detaches child 0 at once, so the loop ends when the grid is empty.
        while(missionButtonsGrid.transform.childCount > 0){
            DestroyImmediate(missionButtonsGrid.transform.GetChild(0).gameObject);
        }
		
		int starsTotal = 0;
		int logCount = 0;
		if (missionsList != null && missionsList.Count > 0){
			MissionDiaryButton firstButton = null;
			for (int i = 0; i < missionsList.Count; i++){
				IDictionary missionOb = (IDictionary) missionsList[i];
				// A null entry stops the build there. Buttons already made stay, but the grid
				// isn't repositioned, the labels aren't updated and no mission is selected.
				if(missionOb == null){
					return;
				}
				GameObject go = Object.Instantiate(Resources.Load(missionButtonsPrefabPath)) as GameObject;
                go.transform.parent = missionButtonsGrid.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				
                MissionDiaryButton missionButton = go.GetComponent<MissionDiaryButton>();

				// Cached data takes priority. The server entry is parsed only when nothing is
				// stored under "Mission_<id>", so later server values for a cached id are ignored
				// until the cache is cleared.
				MissionData missionData = PlayerPrefsSerializer.Load<MissionData>("Mission_"+ System.Convert.ToInt32(missionOb["id"]));
				
				if (missionData == null){
					missionData = new MissionData();
					missionData.id = System.Convert.ToInt32(missionOb["id"]);
					missionData.missionName = (string)missionOb["title"];
					missionData.missionDescription = (string)missionOb["description"];
	
					IDictionary starsDict = (IDictionary) missionOb["stars"];
					missionData.starsMission = System.Convert.ToInt32(starsDict["mission"]);
					missionData.starTheory = System.Convert.ToInt32(starsDict["theory"]);
					missionData.starExercises = System.Convert.ToInt32(starsDict["exercises"]);
					missionData.starReflexion = System.Convert.ToInt32(starsDict["reflection"]);
					missionData.starDictionary = System.Convert.ToInt32(starsDict["dictionary"]);

					missionData.theoryData = (IList) missionOb["theory"];
					missionData.reflexionData = (IList) missionOb["reflexion"];					

					IList exercisesList =(IList)missionOb["exercises"];
					missionData.exercisesData = new List<ExerciseData>();
					if (exercisesList != null && exercisesList.Count > 0) {
						for (int j = 0; j < exercisesList.Count; j++){
							IDictionary exerciseOb = (IDictionary)exercisesList[j];
							ExerciseData ex = new ExerciseData();
							ex.id = System.Convert.ToInt32(exerciseOb["id"]);
							// The server type is replaced by its index in this table: 6 becomes 1,
							// 21 becomes 7, and a type not in the table becomes -1.
							ex.type = System.Array.IndexOf(new int[] { 1, 6, 10, 12, 15, -1, -1, 21, 22 }, System.Convert.ToInt32(exerciseOb["type"]));
							ex.status = System.Convert.ToInt32(exerciseOb["status"]);
							ex.title = (string)exerciseOb["title"];
							ex.audio = (string)exerciseOb["audio"];
							// Only the first entry of "data" is read. It takes the "options" list,
							// or the "rolls" list when options is null.
							IDictionary question = (IDictionary)((IList)exerciseOb["data"])[0];
							ex.data = (IList)(question["options"] ?? question["rolls"]);
							
							missionData.exercisesData.Add(ex);
						}
						
					}
					missionData.status = System.Convert.ToInt32(missionOb["status"]);
					
					PlayerPrefsSerializer.Save("Mission_"+missionData.id, missionData);
				}

				bool isLocked = true;
				// A mission is unlocked when its id is below the user's mission id, so a user id
				// of 3 unlocks missions 0, 1 and 2.
				if (User.GetMissionID() > missionData.id){
					isLocked = false;
				}

				// logCount counts the missions marked done, for the counter label.
				if (missionData.status == MissionData.MissionStatus.done){
					logCount++;
				}
				
				missionButton.Init(missionData, isLocked, this);
				if (i == 0){
					firstButton = missionButton;
				}
				starsTotal += missionData.TotalStars();
				
				
			}
			// Updates the number of stars with the value from missionList
			
			missionButtonsGrid.Reposition();
			// The part of the label before "/" is replaced and the rest kept, so "3/12" with five
			// done becomes "5/12".
			missionCount.text = string.Empty + logCount + missionCount.text.Substring(missionCount.text.IndexOf("/"));
			starsCount.text = string.Empty + starsTotal;
			// Selecting the first mission also fills the info panel, through ShowInfo.
			SetCurrentMission(firstButton);
			
			
		}
	}


	
	// Called whenever server fails to bring a list of available missions
	private void GetMissionsListFailed(int errorcode, string errors)       {
	}
	
	/// <summary>
	/// Handlers are attached only while the diary is enabled, so server results do not reach a
	/// disabled or destroyed diary.
	/// </summary>
	private void OnEnable(){
		Server.getMissionsListSuccess += GetMissionsListSuccess;
		Server.getMissionsListFailed += GetMissionsListFailed;
	}
	
	private void OnDisable(){
		Server.getMissionsListSuccess -= GetMissionsListSuccess;
		Server.getMissionsListFailed -= GetMissionsListFailed;
	}
	
	// Change the current button selection
	public void SetCurrentMission(MissionDiaryButton entry){
		// The old button is deselected before the new one is selected, so only one shows as
		// selected. entry must not be null.
		if (currentMissionButton != null){
			currentMissionButton.SetSelected(false);
		}
		currentMissionButton = entry;
		currentMissionButton.SetSelected(true);

		currentMissionData = entry.GetMissionData();
		ShowInfo();
	}
	
	public void TempResetCache()
	{
		// Clears cached data for mission ids 0 to 39, then rebuilds the buttons from the last
		// server list. Those missions are parsed and cached again from that list.
		for(int i = 0; i < 40; i ++){
				PlayerPrefsSerializer.Clear("Mission_"+i);
		}
		ShowMissionsList();
	}
}
