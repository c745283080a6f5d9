/*
 * Shows the play-time countdown and a vertical list of users during the activity. Update reads the
 * remaining time from the scene's SocialActivityManager every frame. AddUser and RemoveUser keep
 * userList and userEntryList in step by index, and SetTalking finds a user's entry through that
 * same index.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocialActivityHUD : MonoBehaviour {

	public GameObject inactiveWatch;
	public GameObject activeWatch;
	public List<UILabel> timeLabelList;
	public UIGrid userGrid;

	private SocialActivityManager socialActivityManager;
	private List<string> userList;
	private List<SocialActivityHUDUser> userEntryList;
	private GameObject socialActivityHUDUser;

	void Awake() {
		socialActivityManager = FindObjectOfType<SocialActivityManager>();
		userList = new List<string>();
		userEntryList = new List<SocialActivityHUDUser>();
		socialActivityHUDUser = Resources.Load<GameObject>("Prefabs/SocialActivity/SocialActivityHUDUser");
	}

	void Start () {
	}

	void Update () {
		// PlayTime is already clamped at zero by the manager. Only minutes and seconds are
		// formatted, so hours are dropped: 125 s gives "0205", and the two labels show "02" and
		// "05".
		System.TimeSpan ts = System.TimeSpan.FromSeconds(socialActivityManager.PlayTime);
		string timeBuffer = string.Format("{0:00}{1:00}", ts.Minutes, ts.Seconds);
		timeLabelList[0].text = "" + timeBuffer[0] + timeBuffer[1];
		timeLabelList[1].text = "" + timeBuffer[2] + timeBuffer[3];
	}

	public void StartTimer() {
		activeWatch.SetActive(true);
		inactiveWatch.SetActive(false);
		timeLabelList[0].color = new Color(0.41f, 0.4f, 0.33f);
		timeLabelList[1].color = timeLabelList[0].color;
	}

	public void AddUser(string userName, List<int> appearanceSet, Gender gender) {
		if(userList.Contains(userName)) return;
		userList.Add(userName);
		SocialActivityHUDUser socialUser = NGUITools.AddChild(userGrid.gameObject, socialActivityHUDUser).GetComponent<SocialActivityHUDUser>();
		socialUser.SetData(userName, appearanceSet, gender);
		Vector3 position = socialUser.transform.localPosition;
		// Each new row is pushed down one cell per earlier user, so the third user sits two cell
		// heights below the grid origin.
		position.y -= (userList.Count - 1) * userGrid.cellHeight;
		socialUser.transform.localPosition = position;
		userEntryList.Add(socialUser);
	}

	public void RemoveUser(string userName) {
		int index = userList.IndexOf(userName);
		if(index == -1) return;
		userList.RemoveAt(index);
		SocialActivityHUDUser userToDestroy = userEntryList[index];
		userEntryList.RemoveAt(index);
		NGUITools.Destroy(userToDestroy.gameObject);
		// Rows after the removed one move up a cell to close the gap, so row position keeps
		// matching list index.
		for(int i = index; i < userEntryList.Count; i++) {
			Vector3 position = userEntryList[i].transform.localPosition;
			position.y += userGrid.cellHeight;
			userEntryList[i].transform.localPosition = position;
		}
	}

	public void SetTalking(string userName) {
		int index = userList.IndexOf(userName);
		if(index == -1) return;
		userEntryList[index].SetTalking();
	}
}
