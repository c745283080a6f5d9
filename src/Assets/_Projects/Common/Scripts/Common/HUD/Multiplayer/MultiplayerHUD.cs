/*
 * Shows a vertical list of user entries under userGrid, one per unique name. userList and
 * userEntryList are parallel, so index i holds a name and its entry; adds append to both and
 * removals drop the same index. Awake must run first, since it creates the lists and loads the
 * entry prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MultiplayerHUD : MonoBehaviour {
	public UIGrid userGrid;
	private List<string> userList;
	private List<MultiplayerHUDUser> userEntryList;

	private GameObject multiplayerHUDUser;

	void Awake() {
		userList = new List<string>();
		userEntryList = new List<MultiplayerHUDUser>();
		multiplayerHUDUser = Resources.Load<GameObject>("Prefabs/Multiplayer/MultiplayerHUDUser");
	}

	void Start() {
	
	}
	
	void Update() {
	
	}

	public void AddUser(string userName) {
		if(userList.Contains(userName))
			return;

		userList.Add(userName);
		MultiplayerHUDUser newUser = NGUITools.AddChild(userGrid.gameObject, multiplayerHUDUser).GetComponent<MultiplayerHUDUser>();
		newUser.SetData(userName);
		Vector3 locPos = newUser.transform.localPosition;
		// Each new entry is moved one cell below the previous one; for example, the third user
		// (Count 3) is moved down 2 cellHeights.
		locPos.y -= (userList.Count - 1) * userGrid.cellHeight;
		newUser.transform.localPosition = locPos;
		userEntryList.Add(newUser);
	}

	public void RemoveUser(string userName) {
		int index = userList.IndexOf(userName);
		if(index == -1)
			return;
		
		userList.RemoveAt(index);
		MultiplayerHUDUser removedUser = userEntryList[index];
		userEntryList.RemoveAt(index);
		NGUITools.Destroy(removedUser.gameObject);
		// Entries after the removed index move up one cell to close the gap.
		for(int i = index; i < userEntryList.Count; i++) {
			Vector3 locPos = userEntryList[i].transform.localPosition;
			locPos.y += userGrid.cellHeight;
			userEntryList[i].transform.localPosition = locPos;
		}
	}
	
	public void SetTalking(string userName) {
		int index = userList.IndexOf(userName);
		if(index == -1)
			return;

		userEntryList[index].SetTalking();
	}
}
