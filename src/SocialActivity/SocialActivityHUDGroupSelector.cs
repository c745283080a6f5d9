/*
 * Represents one lobby group as an NGUI entry with a collapsed view and an expanded view. The
 * lobby supplies parallel lists of player IDs and names, and index 0 of those lists is the owner.
 * Every membership change reapplies the icon, names and buttons together from those lists. Button
 * presses go to the lobby with the owner's ID, which identifies the group. The lobby deletes the
 * entry when its data is rejected or its last member leaves. Disable freezes membership once play
 * is starting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class SocialActivityHUDGroupSelector : MonoBehaviour {

	public GameObject openGroupButton;
	public UILabel openGroupName;
	public GameObject openGroupIcon;
	public GameObject openOwnGroupIcon;
	public GameObject closeGroupButton;
	public UILabel closeGroupName;
	public List<UILabel> closeUserLabelList;
	public GameObject closeGroupIcon;
	public GameObject closeOwnGroupIcon;
	public GameObject closeJoinButton;
	public GameObject closeExitButton;
	public GameObject closePlayButton;

	private SocialActivityHUDLobby lobby;
	private int playerID;
	private List<int> playerIDList;
	private List<string> playerNameList;
	private int minUserCount;
	private bool disabled;

	public void Initialize(SocialActivityHUDLobby lobby, int playerID, List<int> playerIDList, List<string> playerNameList, int minUserCount, int maxUserCount) {
		// Rejecting empty or mismatched lists before any field is set lets the other methods rely
		// on index 0 existing and on IDs and names sharing indices.
		if (playerIDList.Count == 0 || playerIDList.Count > closeUserLabelList.Count ||
		    playerIDList.Count != playerNameList.Count) {
			lobby.DeleteGroup(this);
			return;
		}

		disabled = false;

		this.lobby = lobby;
		this.playerID = playerID;
		this.playerIDList = playerIDList;
		this.playerNameList = playerNameList;
		this.minUserCount = Mathf.Max(minUserCount, 1);
		maxUserCount = Mathf.Max(this.minUserCount, maxUserCount);

		// Labels beyond the maximum are blanked and dropped, so closeUserLabelList.Count becomes
		// the group's capacity. With six labels and a maximum of four, indices 5 and 4 are
		// removed.
		for (int i = closeUserLabelList.Count - 1; i >= maxUserCount; i--) {
			closeUserLabelList[i].text = string.Empty;
			closeUserLabelList.RemoveAt(i);
		}

		SetIcon();
		SetPlayerNames();
		SetButtons();
	}

	public int GetOwner() {
		return playerIDList[0];
	}

	public bool IsPlayerInGroup(int playerID) {
		return playerIDList.Contains(playerID);
	}

	public void AddUser(int joinedPlayerID, string joinedPlayerName) {
		if (disabled) return;
		if (playerIDList.Contains(joinedPlayerID)) return;
		// Once members fill every remaining label, further joins are ignored.
		if (playerIDList.Count == closeUserLabelList.Count) return;

		playerIDList.Add(joinedPlayerID);
		playerNameList.Add(joinedPlayerName);
		SetIcon();
		SetPlayerNames();
		SetButtons();
	}

	public void RemoveUser(int joinedPlayerID) {
		int index = playerIDList.IndexOf(joinedPlayerID);
		if (disabled) return;
		if (index == -1) return;

		playerIDList.RemoveAt(index);
		playerNameList.RemoveAt(index);
		
		if (playerIDList.Count > 0) {
			SetIcon();
			SetPlayerNames();
			SetButtons();
		} else {
			lobby.DeleteGroup(this);
		}
	}

	public void Disable() {
		disabled = true;
		closeJoinButton.SetActive(false);
		closeExitButton.SetActive(false);
		closePlayButton.SetActive(false);
	}

	/// <summary>
	/// Each player becomes "id*name#", for example "5*Ann#7*Bo#". The lobby joins groups with '|'
	/// and SetGroupList parses the text back.
	/// </summary>
	public string GetSerializedData() {
		StringBuilder groupData = new StringBuilder();
		for(int i = 0; i < playerIDList.Count; i++) {
			groupData.Append(playerIDList[i] + "*" + playerNameList[i] + "#");
		}

		return groupData.ToString();
	}

	private void OnOpenPressed() {
		openGroupButton.SetActive(false);
		closeGroupButton.SetActive(true);
		// Switching between the two views changes this entry's layout, so the parent table, if
		// any, is asked to reposition its rows.
		if (transform.parent.GetComponent<UITable>() != null) {
			transform.parent.GetComponent<UITable>().Reposition();
		}
	}

	private void OnClosePressed() {
		closeGroupButton.SetActive(false);
		openGroupButton.SetActive(true);
		if (transform.parent.GetComponent<UITable>() != null) {
			transform.parent.GetComponent<UITable>().Reposition();
		}
	}

	private void OnJoinPressed() {
		lobby.RequestJoin(playerIDList[0]);
	}

	private void OnExitPressed() {
		lobby.RequestExit(playerIDList[0]);
	}

	private void OnPlayPressed() {
		lobby.RequestPlay(playerIDList[0]);
	}

	private void SetIcon() {
		if (playerIDList.Contains(playerID)) {
			openGroupIcon.SetActive(false);
			openOwnGroupIcon.SetActive(true);
			closeGroupIcon.SetActive(false);
			closeOwnGroupIcon.SetActive(true);
		} else {
			openGroupIcon.SetActive(true);
			openOwnGroupIcon.SetActive(false);
			closeGroupIcon.SetActive(true);
			closeOwnGroupIcon.SetActive(false);
		}
	}

	private void SetPlayerNames() {
		openGroupName.text = playerNameList[0];
		closeGroupName.text = playerNameList[0];
		// Filled slots get member names in one colour. The remaining slots up to capacity show the
		// localized waiting text in another colour.
		for (int i = 0; i < playerNameList.Count; i++) {
			closeUserLabelList[i].text = playerNameList[i];
			closeUserLabelList[i].color = new Color(0.42f, 0.41f, 0.34f);
		}
		for (int i = playerNameList.Count; i < closeUserLabelList.Count; i++) {
			closeUserLabelList[i].text = Localization.instance.Get("Social_Activity_Waiting_Player");
			closeUserLabelList[i].color = new Color(0.78f, 0.76f, 0.58f);
		}
	}

	private void SetButtons() {
		// Members see only Exit, and outsiders see Join only while a slot is free. Play is shown
		// only to the owner, and only once the minimum member count is reached.
		if (playerIDList.Contains(playerID)) {
			closeJoinButton.SetActive(false);
			closeExitButton.SetActive(true);
		} else if (playerIDList.Count < closeUserLabelList.Count) {
			closeJoinButton.SetActive(true);
			closeExitButton.SetActive(false);
		} else {
			closeJoinButton.SetActive(false);
			closeExitButton.SetActive(false);
		}
		if (playerIDList.Count >= minUserCount && playerIDList[0] == playerID) {
			closePlayButton.SetActive(true);
		} else {
			closePlayButton.SetActive(false);
		}
	}
}
