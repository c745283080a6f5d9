/*
 * Fills the mission briefing panel. Init stores the mission data and listener, sets the title,
 * rebuilds the description and lights the star sprites. Its buttons then do one of three things:
 * pass the action id back to the listener, load the "Mission" scene, or close the panel. Closing
 * inside the mission diary returns to "House".
 */
using UnityEngine;

public class MissionBriefing : MonoBehaviour {

	public UILabel missionNameLabel;
	public UITable missionDescriptionTable;
	

	public UISprite[] missionStarsSprites;
	private int missionStars;

	private GameObject listener;
	private int actionID;
	private MissionData missionData;
	
	public void Init(MissionData missionData, GameObject listener)
	{
		this.missionData = missionData;
		this.actionID = missionData.actionID;
		this.listener = listener;
		
		missionNameLabel.text = missionData.missionName;
		FillDescription(missionData.missionDescription);
		
		//Missinon stars	
		missionStars = 0;
		// Stars light only in the "MissionDiary" scene, for missions at least two ids below the
		// user's mission id. With a user id of 5, missions 0 to 3 show three stars; everywhere
		// else all stars stay off.
		if(Application.loadedLevelName == "MissionDiary" && missionData.id < User.GetMissionID() - 1){
			missionStars = 3;
		}

		// The count is capped at the number of star sprites, so a panel with two sprites lights
		// both.
		if(missionStarsSprites.Length < missionStars){
			missionStars = missionStarsSprites.Length;
		}
		for(int i = 0; i < missionStarsSprites.Length; i++){
			if(i < missionStars){
				missionStarsSprites[i].spriteName = missionStarsSprites[i].spriteName.Replace("_off","_on");
			}
			else{
				missionStarsSprites[i].spriteName = missionStarsSprites[i].spriteName.Replace("_on","_off");
			}
			
			missionStarsSprites[i].MakePixelPerfect();
		}
	}
	
	// Fills the description box of the task
	private void FillDescription(string descriptionString)
	{
		// DestroyImmediate removes each child at once, so the count drops to zero before new
		// sections are added.
		while (missionDescriptionTable.transform.childCount > 0){
			for (int i = (missionDescriptionTable.transform.childCount - 1); i >= 0;  i--){
				DestroyImmediate(missionDescriptionTable.transform.GetChild(i).gameObject);
			}
		}

		string sectionText = string.Empty;
		int firstHeaderPosition = 0;
		int lastHeaderPosition = 0;
		int descriptionItems = 0;
		
		// Example: "[h]Goal[-]Find it" finds "[-]" at 7 and takes 7 - 3 = 4 characters from index
		// 3. That gives header "Goal", then plain text "Find it". The loop stops once one
		// character or fewer remains.
		while(descriptionString.Length > 1){
			firstHeaderPosition = descriptionString.IndexOf("[h]");
			if (firstHeaderPosition == 0){
				lastHeaderPosition = descriptionString.IndexOf("[-]");
				sectionText = descriptionString.Substring(firstHeaderPosition + 3, lastHeaderPosition - 3);
				descriptionString = descriptionString.Substring(lastHeaderPosition + 3);
				AddDescriptionHeader(sectionText, descriptionItems);
			}
			else if (firstHeaderPosition > 0){
				sectionText = descriptionString.Substring(0, firstHeaderPosition);
				descriptionString = descriptionString.Substring(firstHeaderPosition);
				AddDescriptionText(sectionText, descriptionItems);
			}
			else {
				sectionText = descriptionString;
				descriptionString = string.Empty;
				AddDescriptionText(sectionText, descriptionItems);
			}
			// The running index prefixes each child's name, such as "0_Header" and "1_Text", so
			// every section gets a distinct name in creation order.
			descriptionItems++;	
			
		}
		
		missionDescriptionTable.Reposition ();
	}
	
	//Adds a header to the desctiption
	private void AddDescriptionHeader(string text, int index)
	{
		GameObject go = Object.Instantiate(Resources.Load("Prefabs/Mission/MissionBriefingDescriptionHeader")) as GameObject;
		go.name = string.Empty + index + "_Header";
		go.transform.parent = missionDescriptionTable.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.transform.Find("Label").GetComponent<UILabel>().text = text;
	}
	
	//Adds plain text to the description
	private void AddDescriptionText(string text, int index)
	{
		GameObject go = Object.Instantiate(Resources.Load("Prefabs/Mission/MissionBriefingDescriptionText")) as GameObject;
		go.name = string.Empty + index + "_Text";
		go.transform.parent = missionDescriptionTable.transform;
	    go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.transform.Find("Label").GetComponent<UILabel>().text = text;
	}
	
	void Start () {
	}

	void Update () {
	}

	
	// Sends a message so the mission goes on to the next action
	public void NextAction(){
		if(listener != null){	
			// The stored action id is passed with the message so the listener knows which action
			// to continue from.
			listener.SendMessage("NextAction", actionID, SendMessageOptions.DontRequireReceiver);
		}	
	}
	
	// Starts the mission
	public void StartMission(){
		AudioManager.Instance.PlayFX("fx_button",0.8f);
		// Stores the id after this mission's (mission 4 stores 5) before loading the "Mission"
		// scene.
		User.SetReviewMissionID(missionData.id + 1);
		Application.LoadLevel("Mission");
	}
	
	// Close the briefing
	public void Close(){
		AudioManager.Instance.PlayFX("fx_drag",0.8f);
		// Inside the diary the briefing is part of the scene, so closing leaves for "House"
		// instead of destroying the panel.
		if (Application.loadedLevelName == "MissionDiary"){
			Utils.setLoading (true);
			Application.LoadLevel("House");
		}
		else{
			HUDManager.Instance.ShowManagedHUDElements(true);
			DestroyImmediate(gameObject);
		}

	}
}
