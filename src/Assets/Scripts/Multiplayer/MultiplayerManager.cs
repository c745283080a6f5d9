/*
 * Runs the shared multiplayer scene. Start reads the scene key from PlayerPrefs and asks Server
 * for its layout. The success handler builds the tile map, reads a spawn cell and connects to
 * Photon, whose lobby and room callbacks pick a room name, spawn the local avatar and connect
 * chat. Once the player is in a room, remote friendship and minigame requests arrive through the
 * public methods here: incoming ones open a YES/NO popup, and onYes and onNo send the answer back
 * through punAvatar. requestPopUp and the two minigame fields together act as a busy state, and
 * the request* fields hold the sender until the popup is answered.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class MultiplayerManager : MonoBehaviour
{
	/// <summary>
	/// Passed as maxPlayers for every room this client creates or joins; a full room makes the join
	/// fail and the next room number is tried.
	/// </summary>
	public int maxUserPerRoom;
	public ChatHUD chatHUD;
	public GameObject ProfileMultiplayerHUDPrefab;
	public GameObject HangManGamePrefab;
	public GameObject GuessWhoGamePrefab;

	/// <summary>
	/// Folder handed to MiniGameGuessWho.GetRandomGuessWhoChallenge when this client accepts a
	/// GuessWho request; the chosen path is then sent to the requester.
	/// </summary>
	public string GuessWhoGameInfoBasePath = "Minigames/GuessWho/GameInfo";
	public string HangManGameInfoBasepath = "Minigames/Hangman";

	/// <summary>
	/// Created by ShowProfileHUD on first use and reused afterwards.
	/// </summary>
	private ProfileMultiplayerHUD profileMultiplayerHUD;
	/// <summary>
	/// Assigned only in OnJoinedRoom; every reply to a remote player goes through it, so the
	/// request handlers rely on the room having been joined first.
	/// </summary>
	private PUNAvatar punAvatar;
	/// <summary>
	/// Suffix of the room name, incremented before each join attempt, so the first room tried is
	/// number 1.
	/// </summary>
	private int roomId;
	/// <summary>
	/// Non-null while a YES/NO request popup is open; the Request methods treat it as busy, and
	/// onYes and onNo clear it.
	/// </summary>
	private GameObject requestPopUp;
	private string requestUserName;
	/// <summary>
	/// Identify the sender of the pending request so onYes and onNo can still reply after the popup
	/// is closed.
	/// </summary>
	private int requestUserID;
	private int requestUserPunID;
	/// <summary>
	/// Stored with a match request and handed to the minigame if the local player accepts.
	/// </summary>
	private List<int> remoteAppareanceSet = null;
	private Gender remoteGender;
	/// <summary>
	/// Spawn point for the local avatar; stays Vector3.zero from Awake when the scene data has no
	/// player_pos.
	/// </summary>
	private Vector3 initialPosition;
	/// <summary>
	/// Used both for the Server request and inside the room and chat channel names.
	/// </summary>
	private string multiplayerScene;
	/// <summary>
	/// Institution id as text, or empty; because it is part of the room name, players with
	/// different values never share a room.
	/// </summary>
	private string institution;
	/// <summary>
	/// Root of the profile HUD instance; it is destroyed when a match starts.
	/// </summary>
	private GameObject profileGO;

	private MiniGameHangMan minigameHangMan;
	private MiniGameGuessWho minigameGuessWho;
	/// <summary>
	/// Word and definition picked locally in onYes and sent to the requester so both players get
	/// the same challenge.
	/// </summary>
	private string hangmanWord;
	private string hangmanDefinition;

	public MiniGameHangMan MinigameHangMan {
		get {
			return minigameHangMan;
		}
		set {
			minigameHangMan = value;
		}
	}

	public MiniGameGuessWho MiniGameGuessWho {
		get {
			return minigameGuessWho;
		}
		set {
			minigameGuessWho = value;
		}
	}

	void Awake ()
	{
		roomId = 0;
		initialPosition = Vector3.zero;
	}
	
	void Start ()
	{
		// Default when no MultiplayerScene preference is saved; "lounge" also selects the "Lounge"
		// analytics screen, and any other value logs "Plaza".
		multiplayerScene = "lounge";

		if (PlayerPrefs.HasKey ("MultiplayerScene")) {
			multiplayerScene = PlayerPrefs.GetString ("MultiplayerScene");
		}

		institution = string.Empty;
		int institutionid = User.GetInstitutionID ();
		// The id enters room names only when it is non-negative and User.GetInteractions() is
		// false. For example, id 12 with interactions off gives rooms "MultiplayerHub12lounge1",
		// "MultiplayerHub12lounge2" and so on.
		if (institutionid >= 0 && !User.GetInteractions ()) {
			institution = (institutionid).ToString ();
		}

		//Send the tracking data for Google Analytics
		if (GoogleAnalytics.instance) {
			if (multiplayerScene == "lounge") {
				GoogleAnalytics.instance.LogScreen ("Lounge");
			} else {
				GoogleAnalytics.instance.LogScreen ("Plaza");
			}
		}

		// Starts the connection chain; the reply reaches OnGetSceneSuccess or OnGetSceneFailed,
		// which are subscribed only while this component is enabled.
		Server.GetHouse (multiplayerScene);
		User.AddExperience (10, true);
	}

	void Update ()
	{
	}

	void OnEnable ()
	{
		// Subscribing here and unsubscribing in OnDisable keeps the static Server events from
		// calling into a disabled or destroyed manager.
		Server.getHouseSuccess += OnGetSceneSuccess;
		Server.getHouseFailed += OnGetSceneFailed;
		Server.putAddFriendSuccess += OnAddFriendSuccess;
		Server.putAddFriendFailed += OnAddFriendFailed;
	}

	void OnDisable ()
	{
		Server.getHouseSuccess -= OnGetSceneSuccess;
		Server.getHouseFailed -= OnGetSceneFailed;
		Server.putAddFriendSuccess -= OnAddFriendSuccess;
		Server.putAddFriendFailed -= OnAddFriendFailed;
	}

	private void OnDestroy ()
	{
		// Leaving or destroying the scene ends the Photon session that OnGetSceneSuccess opened.
		PhotonNetwork.Disconnect ();
	}

	private void OnGetSceneSuccess (string result)
	{
		// SetTileMap receives the raw JSON; the same text is parsed again here only to read
		// player_pos.
		SceneManager.Instance.SetTileMap (result, false);

		IDictionary localObject = (IDictionary)Json.Deserialize (result);
		// player_pos is read as a two-element list of cell coordinates and converted to a world
		// position by Utils.IsoCellToWorldZ.
		IList playerPos = (IList)localObject ["player_pos"];
		if (playerPos != null)
			initialPosition = Utils.IsoCellToWorldZ (new int[]{Convert.ToInt32 (playerPos [0]), 
				Convert.ToInt32 (playerPos [1])}, 0);
		PhotonNetwork.playerName = User.GetPlayerName ();
		// Connecting only after the layout arrives means initialPosition is already set when
		// OnJoinedRoom spawns the avatar. The version string passed here also keeps clients with
		// different versions apart.
		PhotonNetwork.ConnectUsingSettings ("1.0");
	}
	
	private void OnGetSceneFailed (int errorcode, string error)
	{
		// Any failure to fetch the scene sends the player back to the House scene.
		Application.LoadLevel ("House");
	}

	/// <summary>
	/// Builds the profile HUD under "Panel" on first use; later calls only change which player it
	/// shows. Without a Panel it logs an error and shows nothing. Because Unity's null check is
	/// true for destroyed objects, the HUD is rebuilt after a match destroys profileGO.
	/// </summary>
	public void ShowProfileHUD (string playerName, int playerID, int playerPunID, bool self, List<int> appareanceSet, Gender gender)
	{
		GameObject panel = GameObject.Find ("Panel");
		if (panel == null) {
			Debug.LogError ("Parent Panel not found!!! ");
			return;
		}
		if (profileMultiplayerHUD == null) {
			profileGO = GameObject.Instantiate (ProfileMultiplayerHUDPrefab) as GameObject;
			profileGO.transform.parent = panel.transform;
			profileGO.transform.localScale = new Vector3 (1f, 1f, 1f);
			profileGO.transform.localPosition = Vector3.zero;

			profileMultiplayerHUD = profileGO.GetComponentInChildren<ProfileMultiplayerHUD> ();
			profileMultiplayerHUD.Initialize (this, punAvatar);;
		}
		profileMultiplayerHUD.SetPlayer (playerName, playerID, playerPunID, self, appareanceSet, gender);
	}

	/// <summary>
	/// The profile HUD removes the player by user id, while any running minigame receives the
	/// Photon id.
	/// </summary>
	public void OnUserDisconnected (int playerID, int playerPunID)
	{
		if (profileMultiplayerHUD != null) {
			profileMultiplayerHUD.RemoveUser (playerID);
		}
		if (minigameHangMan != null){
			MinigameHangMan.ShowErrorScreen(playerPunID);
		}
		if(minigameGuessWho != null){
			MiniGameGuessWho.ShowErrorScreen(playerPunID);
		}
	}

	public void VoteReceived (string remoteUserName)
	{
		Utils.showPopUp (gameObject, "Panel", "VoteReceived", Localization.instance.Get ("Profile_Multiplayer_Positive_Vote"), remoteUserName + " " + Localization.instance.Get ("Profile_Multiplayer_Positive_Vote_Received"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
	}

	/// <summary>
	/// Blocked senders are rejected without a popup, and a request that arrives while another popup
	/// is open is answered as busy. Otherwise the popup opens and the sender's name and ids are
	/// stored for onYes and onNo.
	/// </summary>
	public void RequestFriendship (string remoteUserName, int userID, string message, int remoteUserPunID)
	{
		if (User.GetBlockedList ().Contains (userID)) {
			punAvatar.RejectFriendship (remoteUserPunID);
			return;
		}
		if (requestPopUp != null) {
			punAvatar.BusyFriendship (remoteUserPunID);
			return;
		}
		string description = remoteUserName + " " + Localization.instance.Get ("Profile_Multiplayer_Friendship_Request_Description");
		// An empty message leaves the description as is; otherwise the message follows after a
		// blank line.
		if (message.Length > 0) {
			description += "\n\n" + message;
		}
		requestPopUp = Utils.showPopUp (gameObject, "Panel", "FriendshipRequest", Localization.instance.Get ("Profile_Multiplayer_Friendship_Request"), description, false, string.Empty, false, string.Empty, true, true, "YES", "NO", false, true, Utils.PopUpAlign.CENTER);
		requestUserName = remoteUserName;
		requestUserID = userID;
		requestUserPunID = remoteUserPunID;
	}

	public void FriendshipRequestAccepted (string remoteUserName, int remoteUserID)
	{
		// Updates only the local friend list; the Server.putAddFriend call happens on the
		// accepting side in onYes.
		User.GetFriendList ().Add (remoteUserID);
		Utils.showPopUp (gameObject, "Panel", "AcceptedFriendshipRequest", Localization.instance.Get ("Profile_Multiplayer_Friendship_Request"), remoteUserName + " " + Localization.instance.Get ("Profile_Multiplayer_Friendship_Request_Accepted"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
		if (profileMultiplayerHUD != null) {
			profileMultiplayerHUD.EnableRemoveFriendButton (remoteUserID);
		}
	}

	public void FriendshipRequestRejected (string remoteUserName)
	{
		Utils.showPopUp (gameObject, "Panel", "RejectedFriendshipRequest", Localization.instance.Get ("Profile_Multiplayer_Friendship_Request"), remoteUserName + " " + Localization.instance.Get ("Profile_Multiplayer_Friendship_Request_Rejected"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
	}

	public void FriendshipRequestBusy (string remoteUserName)
	{
		Utils.showPopUp (gameObject, "Panel", "RejectedFriendshipRequest", Localization.instance.Get ("Profile_Multiplayer_Friendship_Request"), remoteUserName + " " + Localization.instance.Get ("Profile_Multiplayer_Friendship_Request_Busy"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
	}

	public void FriendshipRemoved (string remoteUserName, int remoteUserID)
	{
		// Only the local friend list changes here, after which the HUD offers the add-friend
		// button again.
		User.GetFriendList ().Remove (remoteUserID);
		Utils.showPopUp (gameObject, "Panel", "FriendshipRemove", Localization.instance.Get ("Profile_Multiplayer_Friendship_Removed"), remoteUserName + " " + Localization.instance.Get ("Profile_Multiplayer_Friendship_Removed_Message"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
		if (profileMultiplayerHUD != null) {
			profileMultiplayerHUD.EnableFriendButton (remoteUserID);
		}
	}

	/// <summary>
	/// Same gating as RequestFriendship, but the request is also answered as busy while either
	/// minigame runs, so a player is in at most one match at a time.
	/// </summary>
	public void RequestHangManMatch (string remoteUserName, int userID, int remoteUserPunID, List<int> appareanceSet, Gender gender)
	{
		if (User.GetBlockedList ().Contains (userID)) {
			punAvatar.RejectHangManMatch (remoteUserPunID);
			return;
		}
		if (requestPopUp != null || minigameHangMan != null || minigameGuessWho != null) {
			punAvatar.BusyHangManMatch (remoteUserPunID);
			return;
		}
		string description = remoteUserName + " " + Localization.instance.Get ("Profile_Multiplayer_Play_Request");
		requestPopUp = Utils.showPopUp (gameObject, "Panel", "HangManMatchRequest", Localization.instance.Get ("Profile_Multiplayer_Play_HangMan"), description, false, string.Empty, false, string.Empty, true, true, "YES", "NO", false, true, Utils.PopUpAlign.CENTER);
		requestUserID = userID;
		requestUserPunID = remoteUserPunID;
		remoteAppareanceSet = appareanceSet;
		remoteGender = gender;
	}
	
	public void HangManMatchAccepted (string remoteUserName, int remoteUserID, List<int> appareanceSet, Gender gender, string word, string definition)
	{
		// Requester side: the game is built from the word and definition that the accepting side
		// chose. Both sides pass 6 as the last argument to Init, and the sixth argument is true
		// here but false in onYes.
		Debug.Log ("Partida aceptada al ahorcado");
		if(profileGO != null){
			Destroy(profileGO);
		}
		// Closes any popup that is still open before the game prefab appears.
		Utils.DestroyPopUp ();
		GameObject go = Instantiate (HangManGamePrefab) as GameObject;
		minigameHangMan = go.GetComponent<MiniGameHangMan> ();
		minigameHangMan.Init (word, definition, true, appareanceSet, gender, true, punAvatar , remoteUserID, 6);
	}
	
	public void HangManMatchRejected (string remoteUserName)
	{
		Utils.showPopUp (gameObject, "Panel", "RejectedHangManMatchRequest", Localization.instance.Get ("Profile_Multiplayer_Play_HangMan"), remoteUserName + " " + Localization.instance.Get ("Profile_Multiplayer_Play_Request_Rejected"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
	}
	
	public void HangManMatchBusy (string remoteUserName)
	{
		Utils.showPopUp (gameObject, "Panel", "RejectedHangManMatchRequest", Localization.instance.Get ("Profile_Multiplayer_Play_HangMan"), remoteUserName + " " + Localization.instance.Get ("Profile_Multiplayer_Play_Request_Busy"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
	}

	/// <summary>
	/// Same gating and stored state as RequestHangManMatch, for GuessWho.
	/// </summary>
	public void RequestGuessWhoMatch (string remoteUserName, int userID, int remoteUserPunID, List<int> appareanceSet, Gender gender)
	{
		if (User.GetBlockedList ().Contains (userID)) {
			punAvatar.RejectGuessWhoMatch (remoteUserPunID);
			return;
		}
		if (requestPopUp != null || minigameHangMan != null || minigameGuessWho != null) {
			punAvatar.BusyGuessWhoMatch (remoteUserPunID);
			return;
		}
		string description = remoteUserName + " " + Localization.instance.Get ("Profile_Multiplayer_Play_Request");
		requestPopUp = Utils.showPopUp (gameObject, "Panel", "GuessWhoMatchRequest", Localization.instance.Get ("Profile_Multiplayer_Play_GuessWho"), description, false, string.Empty, false, string.Empty, true, true, "YES", "NO", false, true, Utils.PopUpAlign.CENTER);
		requestUserID = userID;
		requestUserPunID = remoteUserPunID;
		remoteAppareanceSet = appareanceSet;
		remoteGender = gender;
	}

	public void GuessWhoMatchAccepted (string gameinfopath, string remoteUserName, int remoteUserID, List<int> appareanceSet, Gender gender)
	{
		// Requester side: loads the game info path chosen by the accepting side, so both players
		// use the same challenge.
		Debug.Log ("Partida aceptada al Quien es quien");
		if(profileGO != null){
			Destroy(profileGO);
		}
		Utils.DestroyPopUp ();
		GameObject go = Instantiate (GuessWhoGamePrefab) as GameObject;
		minigameGuessWho = go.GetComponent<MiniGameGuessWho> ();
		minigameGuessWho.SetMutiplayerGuessWhoGame(gameinfopath ,appareanceSet, gender, true, punAvatar, remoteUserID);
	}

	public void GuessWhoMatchRejected (string remoteUserName)
	{
		Utils.showPopUp (gameObject, "Panel", "RejectedGuessWhoMatchRequest", Localization.instance.Get ("Profile_Multiplayer_Play_GuessWho"), remoteUserName + " " + Localization.instance.Get ("Profile_Multiplayer_Play_Request_Rejected"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
	}
	
	public void GuessWhoMatchBusy (string remoteUserName)
	{
		Utils.showPopUp (gameObject, "Panel", "RejectedGuessWhoMatchRequest", Localization.instance.Get ("Profile_Multiplayer_Play_GuessWho"), remoteUserName + " " + Localization.instance.Get ("Profile_Multiplayer_Play_Request_Busy"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
	}

	/// <summary>
	/// The token is the popup name given to Utils.showPopUp, which tells which pending request is
	/// being answered. Tokens other than the three request names are ignored. Each branch clears
	/// requestPopUp, so new requests are accepted again.
	/// </summary>
	public void onYes (object token)
	{
		if (((string)token).Equals ("FriendshipRequest")) {
			requestPopUp = null;
			// Only the accepting side calls the server; the requester updates its list locally in
			// FriendshipRequestAccepted.
			Server.putAddFriend (requestUserID);
			User.GetFriendList ().Add (requestUserID);
			punAvatar.AcceptFriendship (requestUserID, requestUserPunID);
			if (profileMultiplayerHUD != null) {
				profileMultiplayerHUD.EnableRemoveFriendButton (requestUserID);
			}
			return;
		}
		if (((string)token).Equals ("HangManMatchRequest")) {
			if(profileGO != null){
				Destroy(profileGO);
			}
			requestPopUp = null;
			minigameHangMan = (GameObject.Instantiate (HangManGamePrefab) as GameObject).GetComponent<MiniGameHangMan> ();
			// The accepting side picks the word, starts its own game, and then sends the word and
			// definition through AcceptHangManMatch.
			MiniGameHangManWord word = minigameHangMan.GetChallengeMultiplayer();
			hangmanWord = word.word;
			hangmanDefinition = word.definition;
			minigameHangMan.Init (hangmanWord, hangmanDefinition, true, remoteAppareanceSet, remoteGender, false, punAvatar , requestUserPunID, 6);
			punAvatar.AcceptHangManMatch (requestUserID, requestUserPunID, hangmanWord, hangmanDefinition);
			return;
		}
		if (((string)token).Equals ("GuessWhoMatchRequest")) {
			if(profileGO != null){
				Destroy(profileGO);
			}
			requestPopUp = null;
			minigameGuessWho = (GameObject.Instantiate (GuessWhoGamePrefab) as GameObject).GetComponent<MiniGameGuessWho> ();
		    // A random challenge under GuessWhoGameInfoBasePath is picked here and sent with the
		    // acceptance, so both sides load the same path.
		    string gameinfopath = minigameGuessWho.GetRandomGuessWhoChallenge (GuessWhoGameInfoBasePath);
			minigameGuessWho.SetMutiplayerGuessWhoGame(gameinfopath, remoteAppareanceSet, remoteGender, false, punAvatar , requestUserPunID);
			punAvatar.AcceptGuessWhoMatch (requestUserID, requestUserPunID, gameinfopath);
			return;
		}
	}

	public void onNo (object token)
	{
		// Each branch clears the busy state and sends a rejection to the stored Photon id of the
		// requester.
		if (((string)token).Equals ("FriendshipRequest")) {
			requestPopUp = null;
			punAvatar.RejectFriendship (requestUserPunID);
			return;
		}
		if (((string)token).Equals ("HangManMatchRequest")) {
			requestPopUp = null;
			punAvatar.RejectHangManMatch (requestUserPunID);
			return;
		}
		if (((string)token).Equals ("GuessWhoMatchRequest")) {
			requestPopUp = null;
			punAvatar.RejectGuessWhoMatch (requestUserPunID);
			return;
		}
	}

	public void ClosePrivateChat (int remotePlayerID)
	{
		chatHUD.ClosePrivateChat (remotePlayerID);
	}

	private void OnAddFriendSuccess (string result)
	{
		Debug.Log("Add FriendSuccess " + result);
	}
	private void OnAddFriendFailed (int errorCode, string result)
	{
		Debug.Log("Add Friends failed: " + errorCode + " - " + result);
	}

	//////////////////////////////////
	// PUN functions
	//////////////////////////////////
	private void OnJoinedLobby ()
	{
		// Photon calls this after ConnectUsingSettings. With no institution and the default scene,
		// the first name tried is "MultiplayerHublounge1". Rooms are created with isVisible false,
		// so they are not listed in the lobby and are reached only by name.
		roomId++;
		RoomOptions roomOptions = new RoomOptions () {
			isVisible = false,
			isOpen = true,
			cleanupCacheOnLeave = PhotonNetwork.autoCleanUpPlayerObjects,
			maxPlayers = maxUserPerRoom
		};
		PhotonNetwork.JoinOrCreateRoom ("MultiplayerHub" + institution + multiplayerScene + roomId, roomOptions, TypedLobby.Default);
	}
	
	private void OnPhotonJoinRoomFailed ()
	{
		// The log assumes the room was full. The number goes up and the next name is tried, so
		// players fill rooms 1, 2, 3 in order.
		Debug.Log ("Not enought room to join.");
		roomId++;
		RoomOptions roomOptions = new RoomOptions () {
			isVisible = false,
			isOpen = true,
			cleanupCacheOnLeave = PhotonNetwork.autoCleanUpPlayerObjects,
			maxPlayers = maxUserPerRoom
		};
		PhotonNetwork.JoinOrCreateRoom ("MultiplayerHub" + institution + multiplayerScene + roomId, roomOptions, TypedLobby.Default);
	}
	
	private void OnJoinedRoom ()
	{
		Vector3 position = initialPosition;
		// The avatar prefab follows the local user's gender; any other value logs an error and
		// returns to House without spawning an avatar or connecting chat.
		switch (User.GetGender ()) {
		case Gender.FEMALE:
			punAvatar = PhotonNetwork.Instantiate ("Prefabs/Avatar/CharacterGirl", position, Quaternion.identity, 0).GetComponent<PUNAvatar> ();
			break;
		case Gender.MALE:
			punAvatar = PhotonNetwork.Instantiate ("Prefabs/Avatar/CharacterBoy", position, Quaternion.identity, 0).GetComponent<PUNAvatar> ();
			break;
		default:
			Debug.LogError ("That's not a valid gender - ONJOINEDROOM");
			Application.LoadLevel ("House");
			return;
		}
		// The chat channel uses the same name as the room, so chat is limited to the players in
		// this room.
		chatHUD.ConnectChat ("MultiplayerHub" + institution + multiplayerScene + roomId);
		chatHUD.SetAvatar (punAvatar);
	}
}
