/*
 * One friend slot. Selecting it first resets all slots in the parent FriendHUD to their photos,
 * then swaps this slot's photo for its visit box. Other buttons open a friend list prefab or a
 * multiplayer profile under the scene object named Panel, or a coming-soon popup.
 */
using UnityEngine;

public class FriendHUDEntry : MonoBehaviour {
	public GameObject friendPanel;
	public GameObject friendPhoto;
	public GameObject visitBox;
	public GameObject AddFriendPanel;
	
	public void SelectMe() {
		// Clear must come first, so that only this slot ends up showing its visit box.
		Clear();
		ShowVisit();		
	}

	public void ShowVisit() {
		NGUITools.SetActive(this.friendPhoto, false);	
		NGUITools.SetActive(this.visitBox, true);
	}
	
	public void ShowPhoto() {
		NGUITools.SetActive(this.friendPhoto, true);
		NGUITools.SetActive(this.visitBox, false);
	}

	public void ShowAddFriendPanel() {		
		//		Load a prefab, instantiate it and prepare It		
		GameObject friendList = (GameObject)Instantiate(Resources.Load("Prefabs/Friend/FriendList"));
		// The list goes under the object named Panel, at its origin and unscaled.
		friendList.transform.parent = GameObject.Find("Panel").transform;
		friendList.transform.localPosition = Vector3.zero;
		friendList.transform.localScale = Vector3.one;				
	}

	public void ShowComingSoon() {
		Utils.showPopUp(this.gameObject, "Panel", "Soon", "Coming Soon", "Coming Soon", false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
	}
	
	public void ShowFriendProfile1()
	{
		ShowFriendProfile(2928,"Lumo", false);
	}
	
	public void ShowFriendProfile2()
	{
		ShowFriendProfile(2930,"Tavik", false);
	}
	
	private void ShowFriendProfile(int playerID, string playerName, bool self)
	{
		GameObject ParentPanel =  GameObject.Find("Panel");
		
		if (ParentPanel == null)
			{
				Debug.LogError("Parent Panel not found!!! ");
				return;
			}
		
		// A profile is created only when no object named ProfileMultiplayer exists, so repeated
		// presses don't stack copies.
		GameObject profile = GameObject.Find("ProfileMultiplayer");
		
		if(profile == null)
		{	
			profile= Instantiate(Resources.Load("Prefabs/Multiplayer/ProfileMultiplayer")) as GameObject;
			profile.transform.parent = ParentPanel.transform;
			profile.transform.localScale = new Vector3(1,1,1);
			profile.transform.localPosition = Vector3.zero;
			
			profile.GetComponentInChildren<ProfileMultiplayerHUD>().Initialize(null, null);
			
			// Raises the profile's widget depths by 50.
			NGUITools.AdjustDepth(profile, 50);
		}	
	}
	
	public void Clear() {
		this.friendPanel.GetComponent<FriendHUD>().Clear();
	}	
}
