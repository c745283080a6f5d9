/*
 * Runs the lobby where players form groups before the activity starts. Public methods such as
 * GroupCreated, GroupJoined and GroupExited apply membership changes to groupList, the selectors
 * shown in groupTable. Local presses and selector requests go out through the PUNLobbyCharacter
 * set by SetPUNLobbyCharacter. Starting play asks the server for a group ID. On either server
 * reply, the lobby tells that character to start the activity in a room named from the ID. The
 * whole group list can be written out as text and rebuilt from it.
 */
using MiniJSON;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class SocialActivityHUDLobby : MonoBehaviour {
	
	public SocialActivityManager socialActivityManager;
	public GameObject groupSelectorPrefab;
	public UILabel dateLabel;
	public UITable groupTable;
	public UIScrollBar groupScrollBar;
	public GameObject createButton;

	private PUNLobbyCharacter punLobbyCharacter;
	private List<SocialActivityHUDGroupSelector> groupList;
	private int minUserCount;
	private int maxUserCount;
	private int socialActivitygroupOwnerID;
	
	private void Awake () {
		groupList = new List<SocialActivityHUDGroupSelector>();
	}

	private void Start() {
		// The limits read here are passed to every selector created later. Without an activity,
		// both limits fall back to one player.
		ActivitySocial activitySocial = Singleton<ActivityManager>.Instance.GetFirstSocial(true);
		if (activitySocial != null) {
			dateLabel.text = Utils.GetDateFromStartToEnd(activitySocial.startTime, activitySocial.endTime);
			minUserCount = activitySocial.minUserCount;
			maxUserCount = activitySocial.maxUserCount;
		} else {
			dateLabel.text = string.Empty;
			minUserCount = 1;
			maxUserCount = 1;
		}
	}

	private void OnEnable() {
		Server.LTMGetSocialActivityGroupSuccess += OnGetSocalActivityGroupSuccess;
		Server.LTMGetSocialActivityGroupFailed += OnGetSocalActivityGroupFailed;
	}

	private void OnDisable() {
		Server.LTMGetSocialActivityGroupSuccess -= OnGetSocalActivityGroupSuccess;
		Server.LTMGetSocialActivityGroupFailed -= OnGetSocalActivityGroupFailed;

	}

	private void OnClosePressed() {
		Application.LoadLevel("House");
	}

	private void OnCreateGroupPressed() {
		punLobbyCharacter.CreateGroup();
	}

	public void RequestJoin(int groupOwnerID) {
		punLobbyCharacter.JoinGroup(groupOwnerID);
	}

	public void RequestExit(int groupOwnerID) {
		punLobbyCharacter.ExitGroup(groupOwnerID);
	}

	public void RequestPlay(int groupOwnerID) {
		// The owner ID is kept because the server reply handlers receive only the group data and
		// need to know which group to start.
		socialActivitygroupOwnerID = groupOwnerID;
		Server.LTMGetSocialActivityGroup(socialActivityManager.ActivitySocial.activityId);
		punLobbyCharacter.StartingActivity(groupOwnerID);
	}

	public void DeleteGroup(SocialActivityHUDGroupSelector groupSelector) {
		groupList.Remove(groupSelector);
		// Destroying immediately, rather than at frame end, lets the following Reposition lay out
		// the table without this entry.
		DestroyImmediate(groupSelector.gameObject);
		groupTable.Reposition();
	}

	public void SetPUNLobbyCharacter(PUNLobbyCharacter character) {
		punLobbyCharacter = character;
		createButton.SetActive(true);
	}

	public void RemoveUser(int userID, string userName) {
		for (int i = 0; i < groupList.Count; i++) {
			groupList[i].RemoveUser(userID);
		}
	}

	public void OnGetSocalActivityGroupSuccess(string result) {
		var dict = (Json.Deserialize(result) as IDictionary);
		// The reply's "group_social" value serves as both the group ID and the room suffix:
		// activity 3 with group 12 gives room "SocialActivity_3_12".
		int serverGroupID = Convert.ToInt32(dict["group_social"]);
		Debug.Log("GetSocalActivityGroup: " + serverGroupID);
		punLobbyCharacter.StartActivity(socialActivitygroupOwnerID, serverGroupID, 
		                                "SocialActivity_" + socialActivityManager.ActivitySocial.activityId + "_" + serverGroupID.ToString());
	}

	public void OnGetSocalActivityGroupFailed(int errorcode, string error) {
		Debug.Log("Group Social Activity Server error " + errorcode + ": " + error);
		// On failure, the local player's ID is used as the group ID and as the room suffix.
		int playerID = User.GetPlayerID();
		punLobbyCharacter.StartActivity(socialActivitygroupOwnerID, 
		                                playerID, "SocialActivity_" + socialActivityManager.ActivitySocial.activityId + "_" + playerID);
	}

	public void GroupCreated(string userName, int userID, int userPunID) {
		// The creator is first removed from any group they were in, and this can delete groups
		// left empty.
		for (int i = 0; i < groupList.Count; i++) {
			groupList[i].RemoveUser(userID);
		}

		GameObject groupObject = NGUITools.AddChild(groupTable.gameObject, groupSelectorPrefab);
		groupObject.name = userName;

		List<int> playerIDList = new List<int>();
		playerIDList.Add(userID);
		List<string> playerNameList = new List<string>();
		playerNameList.Add(userName);

		SocialActivityHUDGroupSelector newGroup = groupObject.GetComponent<SocialActivityHUDGroupSelector>();
		newGroup.Initialize(this, User.GetPlayerID(), playerIDList, playerNameList, minUserCount, maxUserCount);
		groupList.Add(newGroup);
		groupTable.Reposition();

		// For the first group, the scroll bar is set to 1 and then 0 so its value really changes
		// before ending at 0.
		if (groupList.Count == 1) {
			groupScrollBar.value = 1;
			groupScrollBar.value = 0;
		}
	}

	public void GroupJoined(string userName, int userID, int userPunID, int groupOwnerID) {
		// The loop walks backwards because RemoveUser can delete an emptied group and remove it
		// from groupList mid-loop. The user is added to the owner's group and removed from every
		// other group.
		for (int i = groupList.Count - 1; i >= 0; i--) {
			if (groupOwnerID == groupList[i].GetOwner()) {
				groupList[i].AddUser(userID, userName);
			} else {
				groupList[i].RemoveUser(userID);
			}
		}
	}

	public void GroupExited(int userID, int groupOwnerID) {
		SocialActivityHUDGroupSelector group = groupList.Find(x => groupOwnerID == x.GetOwner());
		if (group != null) {
			group.RemoveUser(userID);
		}
	}

	public void StartingActivity(int groupOwnerID) {
		SocialActivityHUDGroupSelector group = groupList.Find(x => groupOwnerID == x.GetOwner());
		if (group == null) return;

		// If the local player is in the starting group, every group is locked and creation is
		// hidden. Otherwise only that one group is locked.
		if (group.IsPlayerInGroup(User.GetPlayerID())) {
			for (int i = 0; i < groupList.Count; i++) {
				groupList[i].Disable();
			}
			createButton.SetActive(false);
		} else {
			group.Disable();
		}
	}

	public void StartActivity(int groupOwnerID, int serverGroupID, string roomName) {
		SocialActivityHUDGroupSelector group = groupList.Find(x => groupOwnerID == x.GetOwner());
		if (group == null) return;

		// Members move on to the activity room, while for everyone else the group just disappears
		// from the lobby.
		if (group.IsPlayerInGroup(User.GetPlayerID())) {
			socialActivityManager.ConnectToSocialActivity(serverGroupID, roomName);
		} else {
			DeleteGroup(group);
		}
	}

	public string GroupListRequested() {
		StringBuilder groupListData = new StringBuilder();
		for(int i = 0; i < groupList.Count; i++) {
			groupListData.Append(groupList[i].GetSerializedData() + "|");
		}

		return groupListData.ToString();
	}

	public void SetGroupList(string message) {
		if (groupList.Count != 0) {
			// Existing groups are deleted from the end because DeleteGroup shrinks groupList.
			for(int i = groupList.Count - 1; i >= 0; i--) {
				DeleteGroup(groupList[i]);
			}
		}
		string[] groupsStringList = message.Split('|');
		// Each group and each player ends with its separator, so the last split element is empty
		// and is skipped. For example, "5*Ann#7*Bo#|" yields one group with players 5 and 7.
		for(int i = 0; i < groupsStringList.Length - 1; i++) {
			string[] playerStringList = groupsStringList[i].Split('#');
			GameObject groupObject = NGUITools.AddChild(groupTable.gameObject, groupSelectorPrefab);

			List<int> playerIDList = new List<int>();
			List<string> playerNameList = new List<string>();
			for(int j = 0; j < playerStringList.Length - 1; j++) {
				string[] playerData = playerStringList[j].Split('*');
				playerIDList.Add(Convert.ToInt32(playerData[0]));
				playerNameList.Add(playerData[1]);
			}

			SocialActivityHUDGroupSelector newGroup = groupObject.GetComponent<SocialActivityHUDGroupSelector>();
			newGroup.Initialize(this, User.GetPlayerID(), playerIDList, playerNameList, minUserCount, maxUserCount);
			if (newGroup != null) // Initialize deletes a group whose entry it refuses
				groupList.Add(newGroup);
		}
		groupTable.Reposition();
		groupScrollBar.value = 1f;
		groupScrollBar.value = 0f;
	}
}
