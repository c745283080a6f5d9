/*
 * Drives one session of the social activity scene, from loading through recording to upload. Start
 * requests the house layout. The success handler then builds the map, records the spawn cell,
 * shows the intro popup and connects to Photon. The first join goes to a shared lobby room. Once
 * the lobby hands over a group through ConnectToSocialActivity, roomName is set and later joins
 * use the group's room. After that, Update runs a ready countdown and then a play countdown.
 * Finishing waits for the recorder to report completion before posting results and returning to
 * the House scene.
 */
using UnityEngine;
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;

public class SocialActivityManager : MonoBehaviour {

	/// <summary>
	/// Update acts only on ONREADY and ONPLAY; the other states just leave the countdowns idle.
	/// </summary>
	public enum SocialActivityState: int {
		NONE = 0,
		ONLOBBY = 1,
		ONREADY = 2,
		ONPLAY = 3,
		ONEND = 4
	}
	
	public SocialActivityHUD socialActivityHUD;
	public SocialActivityHUDLobby socialActivityHUDLobby;
	public ChatHUD chatHUD;
	
	private string roomName;
	private List<int> userIdList;
	/// <summary>
	/// The upload completion handler sets this flag and Update polls it, so finishing happens
	/// inside Update. The flag is reset in Awake and again after finishing.
	/// </summary>
	public static bool readyToFinish;

	private int serverGroupID;
	private SocialActivityState socialActivityState;
	private ActivitySocial activitySocial;

	private float readyTime;
	private float headsUpTime;
	private bool headsUpShown;
	private float playTime;
	
	private Vector3 initialPosition;
	
	public ActivitySocial ActivitySocial {
		get { return activitySocial; }
	}

	public float PlayTime {
		// The clamp is needed because playTime can fall below zero by the last frame's delta
		// before the session ends.
		get { return Mathf.Max(playTime, 0); }
	}

	void Awake () {
		userIdList = new List<int>();
		readyToFinish = false;
		socialActivityState = SocialActivityState.NONE;
		serverGroupID = 0;
		// Without a social activity, the scene is left at once and Start does nothing.
		activitySocial = Singleton<ActivityManager>.Instance.GetFirstSocial(true);
		if(activitySocial == null) {
			Application.LoadLevel("House");
			return;
		}
		readyTime = 60;
		// A duration of 10 gives 600 seconds of play, counted down with Time.deltaTime.
		playTime = activitySocial.duration * 60;
		headsUpTime = readyTime - 5; //5 seconds before the beginning
		headsUpShown = false;
		roomName = null;
	}

	void Start () {
		if(activitySocial == null) return;
		Server.GetHouse(activitySocial.location);
	}

	void Update () {
		// Finishing takes priority over both countdowns and loads another scene.
		if(readyToFinish) {
			FinishSocialActivity();
			return;
		}
		switch(socialActivityState) {
		case SocialActivityState.ONREADY:
			headsUpTime -= Time.deltaTime;
			// headsUpTime starts 5 seconds below readyTime and counts down with it, so the notice
			// appears after 55 seconds. headsUpShown keeps the notice from repeating.
			if(headsUpTime <= 0 && !headsUpShown) {
				ShowStartActivityNotification();
			}
			readyTime -= Time.deltaTime;
			if(readyTime <= 0) {
				StartSocialActivity();
			}
			break;
		case SocialActivityState.ONPLAY:
			playTime -= Time.deltaTime;
			// EndSocialActivity moves the state to ONEND, so this branch fires only once.
			if(playTime <= 0) {
				EndSocialActivity();
			}
			break;
		}
	}

	private void OnEnable() {
		Server.getHouseSuccess += OnGetSceneSuccess;
		Server.getHouseFailed += OnGetSceneFailed;
		Server.LTMpostTincanStatementsSuccess += OnLTMpostTincanStatementsSuccess;
		Server.LTMpostTincanStatementsFailed += OnLTMpostTincanStatementsFailed;
	}

	private void OnDisable() {
		Server.getHouseSuccess -= OnGetSceneSuccess;
		Server.getHouseFailed -= OnGetSceneFailed;
		Server.LTMpostTincanStatementsSuccess -= OnLTMpostTincanStatementsSuccess;
		Server.LTMpostTincanStatementsFailed -= OnLTMpostTincanStatementsFailed;
	}

	private void OnDestroy() {
		PhotonNetwork.Disconnect();
	}

	private void OnGetSceneSuccess(string result) {
		SceneManager.Instance.SetTileMap(result, false);

		var dict = (Json.Deserialize(result) as IDictionary);
		var positionPlayer = dict["player_pos"] as IList;
		if(positionPlayer != null) {
			// The player_pos cell is turned into the world position later used to spawn the
			// avatar. Without player_pos, the position stays at zero.
			initialPosition = Utils.IsoCellToWorldZ(new int[] { Convert.ToInt32(positionPlayer[0]), Convert.ToInt32(positionPlayer[1]) }, 0);
		}
		StartSocialActivityLobby();
		PhotonNetwork.ConnectUsingSettings("1.0");
	}

	private void OnGetSceneFailed(int errorcode, string error) {
		Application.LoadLevel("House");
	}

	public void StartSocialActivityLobby() {
		Utils.showPopUp(gameObject, "Panel", "SocialActivity", activitySocial.name, activitySocial.description, false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
	}

	private void ShowStartWaitingTimeNotification() {
		if(Utils.popupInstance != null) {
			DestroyImmediate(Utils.popupInstance);
		}
		string description = Localization.instance.Get("Social_Activity_Start_Time") + " " + Mathf.RoundToInt(readyTime)
			+ " " + Localization.instance.Get("Social_Activity_Time_Seconds");
		Utils.showPopUp(gameObject, "Panel", "SocialActivity", Localization.instance.Get("Social_Activity"), 
		                description, false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
	}

	private void ShowStartActivityNotification() {
		headsUpShown = true;
		if(Utils.popupInstance != null) {
			DestroyImmediate(Utils.popupInstance);
		}
		Utils.showPopUp(gameObject, "Panel", "SocialActivity", Localization.instance.Get("Social_Activity"), 
		                Localization.instance.Get("Social_Activity_Record_Time"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
	}

	public void StartSocialActivity() {
		if(Utils.popupInstance != null) {
			Destroy(Utils.popupInstance);
		}
		// Entering ONPLAY stops the ready countdown and starts the play countdown that the HUD
		// timer displays.
		socialActivityState = SocialActivityState.ONPLAY;
		socialActivityHUD.StartTimer();
		VoiceChatRecorder.Instance.StartSavingAudio();
		AudioManager.Instance.StartRecording();

		Server.LTMpostTincanStatements(activitySocial.activityId, Server.TIN_CAN_STATEMENT_TYPE.SPOKE, Server.TIN_CAN_VERB_TYPE.ATTEMPTED);
		Server.LTMpostTincanStatements(activitySocial.activityId, Server.TIN_CAN_STATEMENT_TYPE.SPOKE, Server.TIN_CAN_VERB_TYPE.ACTION);
	}

	public void EndSocialActivity() {
		if (VoiceChatRecorder.Instance != null) {
			VoiceChatRecorder.Instance.Transmitting = false;
		}
		socialActivityState = SocialActivityState.ONEND;
		activitySocial.completed = true;
		Utils.showPopUp(gameObject, "Panel", "SocialActivity", Localization.instance.Get("Social_Activity"), 
		                Localization.instance.Get("Social_Activity_Save_Files"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);

		AudioManager.Instance.PlayAll();

		// The completion handler only raises readyToFinish, and Update then calls
		// FinishSocialActivity on its next frame.
		VoiceChatRecorder.Instance.TaskCompleted += (sender, e) => {
			Debug.Log ("AMAZON: TaskCompleted, exiting");
			readyToFinish = true;
		};
		VoiceChatRecorder.Instance.StopRecordingAndUpload(activitySocial.activityId, serverGroupID, User.GetPlayerID());
	}

	private void FinishSocialActivity() {
		Server.LTMpostSocialActivity(activitySocial.activityId, serverGroupID, User.GetPlayerID());
		Server.LTMpostTincanStatements(activitySocial.activityId, Server.TIN_CAN_STATEMENT_TYPE.SPOKE, Server.TIN_CAN_VERB_TYPE.TERMINATED);
		Application.LoadLevel("House");
		// The flag is cleared so that the static value does not immediately trigger another
		// finish.
		readyToFinish = false;
	}

	public void AddUser(int userID) {
		userIdList.Add(userID);
	}

	public void AddUser(int userID, string userName) {
		chatHUD.AddUser(userName, userID);
	}

	public void RemoveUser(int userID, string userName) {
		if (chatHUD != null) {
			chatHUD.RemoveUser(userName);
		}
		if (socialActivityHUDLobby != null) {
			socialActivityHUDLobby.RemoveUser(userID, userName);
		}
	}
	
	private void OnLTMpostTincanStatementsSuccess(string result) {
	}
	
	private void OnLTMpostTincanStatementsFailed(int errorCode, string error) {
	}
	
	public void ConnectToSocialActivity(int serverGroupID, string roomName) {
		// Setting roomName here changes the branch that OnJoinedLobby and OnJoinedRoom take on the
		// next connection. The chat and lobby HUD are torn down before the lobby room is left.
		this.serverGroupID = serverGroupID;
		this.roomName = roomName;
		chatHUD.DisconnectChat();
		Destroy(socialActivityHUDLobby.gameObject);
		PhotonNetwork.LeaveRoom();
	}
	
	private void OnJoinedLobby() {
		// Both branches use a hidden, open room with no player limit and differ only in name: the
		// shared lobby room for this activity, or the group's own room.
		if (roomName == null) {
			string lobbyName =  "SocialActivityLobby" + activitySocial.activityId;
			RoomOptions roomOptions = new RoomOptions() { isVisible = false, isOpen = true, cleanupCacheOnLeave = PhotonNetwork.autoCleanUpPlayerObjects, maxPlayers = 0 };
			PhotonNetwork.JoinOrCreateRoom(lobbyName, roomOptions, TypedLobby.Default);
		} else {
			RoomOptions roomOptions = new RoomOptions() { isVisible = false, isOpen = true, cleanupCacheOnLeave = PhotonNetwork.autoCleanUpPlayerObjects, maxPlayers = 0 };
			PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, TypedLobby.Default);
		}
	}
	
	private void OnPhotonRandomJoinFailed() {
		Debug.Log("Room " + serverGroupID + " is full. Trying to join next room");
	}
	
	private void OnJoinedRoom() {
		// A null roomName means this is the lobby room. A networked lobby player is spawned,
		// UpdateGroupList is called on it, and it is handed to the lobby HUD.
		if (roomName == null) {
			socialActivityState = SocialActivityState.ONLOBBY;
			GameObject lobbyCharacter = PhotonNetwork.Instantiate("Prefabs/PUN/PUNLobbyPlayer", Vector3.zero, Quaternion.identity, 0);
			PUNLobbyCharacter playerLobby = lobbyCharacter.GetComponent<PUNLobbyCharacter>();
			playerLobby.UpdateGroupList();
			
			socialActivityHUDLobby.SetPUNLobbyCharacter(playerLobby);
			chatHUD.ConnectChat("SocialActivityLobby" + activitySocial.activityId);
		} else {
			// Otherwise this is the group room. The ready countdown begins, and an avatar matching
			// the user's gender is spawned at the recorded position.
			socialActivityState = SocialActivityState.ONREADY;
			socialActivityHUD.gameObject.SetActive(true);
			switch(User.GetGender()) {
			case Gender.FEMALE:
				PhotonNetwork.Instantiate("Prefabs/Avatar/CharacterGirl", initialPosition, Quaternion.identity, 0);
				break;
			case Gender.MALE:
				PhotonNetwork.Instantiate("Prefabs/Avatar/CharacterBoy", initialPosition, Quaternion.identity, 0);
				break;
			default:
				Debug.LogError("That's not a valid gender - ONJOINEDROOM");
				Application.LoadLevel("House");
				return;
			}
			
			AudioManager.Instance.StopAll();
			
			// The waiting popup shows the remaining ready time rounded, which is 60 seconds at
			// this point.
			ShowStartWaitingTimeNotification();
		}
	}
}
