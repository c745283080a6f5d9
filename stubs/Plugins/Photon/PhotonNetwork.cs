// Stand-in for Photon PUN classic 1.x (PhotonNetwork): an offline loopback with one local client; callbacks reach the game's objects on later frames. Host-side, not PUN's API: AddRemotePlayer, RemoveRemotePlayer, InstantiateRemote, SentRpcs, Reset (also done when the engine resets).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered }

public enum PeerState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnecting, Disconnected }

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	public int maxPlayers;
	public bool cleanupCacheOnLeave = PhotonNetwork.autoCleanUpPlayerObjects;
}

public class Room
{
	public string name { get; internal set; }
	public bool open;
	public int maxPlayers;
	internal bool autoCleanUp;
}

public class PhotonPlayer
{
	public int ID { get; internal set; }
	public string name;
	public bool isLocal { get; internal set; }

	internal PhotonPlayer(bool isLocal, int id, string name) { this.isLocal = isLocal; ID = id; this.name = name; }

	public static PhotonPlayer Find(int ID)
	{
		return PhotonNetwork.playerList.FirstOrDefault(p => p.ID == ID);
	}

	public override string ToString() { return "#" + ID.ToString("00") + " '" + name + "'"; }
}

// PUN's Extensions class: the GameObject.GetActive() that the game calls.
public static class Extensions
{
	public static bool GetActive(this GameObject target) { return target.activeInHierarchy; }
}

public static class PhotonNetwork
{
	public const int MAX_VIEW_IDS = 1000;
	public static bool autoJoinLobby = true;
	public static bool autoCleanUpPlayerObjects = true;
	public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, -1, string.Empty);
	public static PhotonPlayer masterClient { get; private set; }
	public static Room room { get; private set; }
	public static PeerState connectionStateDetailed { get; private set; } = PeerState.PeerCreated;
	public static bool inRoom { get { return room != null; } }
	public static bool isMasterClient { get { return inRoom && masterClient == player; } }
	public static string playerName { get { return player.name; } set { player.name = value; } }
	public static PhotonPlayer[] playerList { get { return players.OrderBy(p => p.ID).ToArray(); } }

	/// <summary>Host side: every RPC that went out to the server (to others), in order.</summary>
	public static readonly List<SentRpc> SentRpcs = new List<SentRpc>();
	public class SentRpc
	{
		public string method; public PhotonPlayer targetPlayer; public object[] args;
	}

	static readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	static readonly List<GameObject> instantiated = new List<GameObject>();
	static readonly Dictionary<int, int> lastViewId = new Dictionary<int, int>();
	static List<Action> pending = new List<Action>();
	static int generation;
	static float nextSerialize;

	/// <summary>Host side: forgets connection, room, players, views and recorded RPCs (also done when the engine resets).</summary>
	public static void Reset()
	{
		generation++;
		pending.Clear(); players.Clear(); views.Clear(); instantiated.Clear(); lastViewId.Clear(); SentRpcs.Clear();
		room = null; masterClient = null; nextSerialize = 0;
		player = new PhotonPlayer(true, -1, string.Empty);
		connectionStateDetailed = PeerState.PeerCreated;
		autoJoinLobby = true; autoCleanUpPlayerObjects = true;
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connectionStateDetailed != PeerState.PeerCreated && connectionStateDetailed != PeerState.Disconnected) {
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + connectionStateDetailed);
			return false;
		}
		connectionStateDetailed = PeerState.ConnectingToMasterserver;
		Later(() => {
			SendMonoMessage("OnConnectedToPhoton");
			ToMaster();
		});
		return true;
	}

	// After connecting or leaving a room: back on the master server, and into the lobby when autoJoinLobby.
	static void ToMaster()
	{
		connectionStateDetailed = autoJoinLobby ? PeerState.JoinedLobby : PeerState.ConnectedToMaster;
		SendMonoMessage(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
	}

	static bool ReadyForOperation(string op)
	{
		if (connectionStateDetailed == PeerState.JoinedLobby || connectionStateDetailed == PeerState.ConnectedToMaster) return true;
		Debug.LogError(op + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster. State: " + connectionStateDetailed);
		return false;
	}

	public static bool JoinRandomRoom()
	{
		if (!ReadyForOperation("JoinRandomRoom")) return false;
		// The loopback server holds no room that the client is not in.
		Later(() => SendMonoMessage("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" }));
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null)
	{
		return Enter("CreateRoom", roomName ?? Guid.NewGuid().ToString(), roomOptions);
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinOrCreateRoom failed. A roomname is required."); return false; }
		return Enter("JoinOrCreateRoom", roomName, roomOptions);
	}

	static bool Enter(string op, string roomName, RoomOptions options)
	{
		if (!ReadyForOperation(op)) return false;
		options = options ?? new RoomOptions();
		connectionStateDetailed = PeerState.Joining;
		Later(() => {
			room = new Room { name = roomName, open = options.isOpen, maxPlayers = options.maxPlayers, autoCleanUp = options.cleanupCacheOnLeave };
			player.ID = 1;
			players.Clear(); players.Add(player);
			masterClient = player;
			connectionStateDetailed = PeerState.Joined;
			SendMonoMessage("OnCreatedRoom");
			SendMonoMessage("OnJoinedRoom");
		});
		return true;
	}

	public static bool LeaveRoom()
	{
		if (!inRoom) { Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one."); return false; }
		connectionStateDetailed = PeerState.Leaving;
		Later(() => {
			LeftRoomCleanup();
			Later(ToMaster);
		});
		return true;
	}

	public static void Disconnect()
	{
		if (connectionStateDetailed == PeerState.PeerCreated || connectionStateDetailed == PeerState.Disconnected) return;
		generation++;
		pending.Clear();
		connectionStateDetailed = PeerState.Disconnecting;
		Later(() => {
			LeftRoomCleanup();
			connectionStateDetailed = PeerState.Disconnected;
			SendMonoMessage("OnDisconnectedFromPhoton");
		});
	}

	static void LeftRoomCleanup()
	{
		bool wasInRoom = room != null;
		bool cleanUp = wasInRoom ? room.autoCleanUp : autoCleanUpPlayerObjects;
		room = null; masterClient = null;
		players.Clear();
		player.ID = -1;
		if (cleanUp) {
			foreach (GameObject go in instantiated) if (go != null) UnityEngine.Object.Destroy(go);
			instantiated.Clear(); views.Clear(); lastViewId.Clear();
		}
		if (wasInRoom) SendMonoMessage("OnLeftRoom");
	}

	/// <summary>
	/// The group argument is ignored, and data is never stored on the new views. PUN instead sets
	/// each view's group and instantiationData.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data = null)
	{
		if (!inRoom) {
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
			return null;
		}
		return DoInstantiate(player, prefabName, position, rotation, data);
	}

	/// <summary>Host side: another player's PhotonNetwork.Instantiate arriving here (a copy owned by that player).</summary>
	public static GameObject InstantiateRemote(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data = null)
	{
		if (owner == null || owner.isLocal || !players.Contains(owner)) throw new ArgumentException("owner must be a remote player in the room");
		return DoInstantiate(owner, prefabName, position, rotation, data);
	}

	static GameObject DoInstantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
	{
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null) {
			Debug.LogError("PhotonNetwork error: Could not Instantiate the prefab [" + prefabName + "]. Please verify you have this gameobject in a Resources folder.");
			return null;
		}
		PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
		int[] ids = new int[prefabViews.Length];
		for (int i = 0; i < ids.Length; i++) {
			// Here each owner's ids only count up from 1, and freed ids are never reused. PUN
			// instead looks for a free id below MAX_VIEW_IDS and throws once all of an owner's ids
			// are taken.
			int last;
			lastViewId.TryGetValue(owner.ID, out last);
			lastViewId[owner.ID] = ++last;
			ids[i] = owner.ID * MAX_VIEW_IDS + last;
		}
		// As PUN does: ids go on the prefab's views before cloning, so Awake already sees them.
		for (int i = 0; i < ids.Length; i++) prefabViews[i].Setup(ids[i], owner.ID);
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		for (int i = 0; i < ids.Length; i++) prefabViews[i].Setup(0, 0);
		PhotonView[] goViews = go.GetComponentsInChildren<PhotonView>(true);
		for (int i = 0; i < goViews.Length && i < ids.Length; i++) {
			goViews[i].Setup(ids[i], owner.ID);
			views[ids[i]] = goViews[i];
		}
		// PUN also sends OnPhotonInstantiate to the new object, but this stub sends no such
		// message.
		instantiated.Add(go);
		return go;
	}

	/// <summary>Host side: another player joins the local client's room; OnPhotonPlayerConnected is sent.</summary>
	public static PhotonPlayer AddRemotePlayer(string name, int id)
	{
		if (!inRoom) throw new InvalidOperationException("the local client is not in a room");
		if (id <= 0 || PhotonPlayer.Find(id) != null) throw new ArgumentException("player id " + id + " is not free");
		if (!room.open || (room.maxPlayers > 0 && players.Count >= room.maxPlayers)) throw new InvalidOperationException("the room is closed or full");
		PhotonPlayer p = new PhotonPlayer(false, id, name);
		players.Add(p);
		SendMonoMessage("OnPhotonPlayerConnected", p);
		return p;
	}

	/// <summary>Host side: a remote player leaves; its objects are destroyed (room cleanup), OnPhotonPlayerDisconnected is sent.</summary>
	public static void RemoveRemotePlayer(int id)
	{
		PhotonPlayer p = PhotonPlayer.Find(id);
		if (p == null || p.isLocal) throw new ArgumentException("no remote player " + id);
		if (room.autoCleanUp) {
			foreach (GameObject go in instantiated.ToArray()) {
				PhotonView v = go == null ? null : go.GetComponent<PhotonView>();
				if (v != null && v.ownerId == id) { UnityEngine.Object.Destroy(go); instantiated.Remove(go); }
			}
			foreach (int viewId in views.Keys.Where(k => k / MAX_VIEW_IDS == id).ToArray()) views.Remove(viewId);
		}
		players.Remove(p);
		SendMonoMessage("OnPhotonPlayerDisconnected", p);
	}

	// PUN's SendMonoMessage: the message goes to every GameObject with an active MonoBehaviour.
	internal static void SendMonoMessage(string method, object arg = null)
	{
		HashSet<GameObject> targets = new HashSet<GameObject>();
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
			targets.Add(((MonoBehaviour)o).gameObject);
		foreach (GameObject go in targets) {
			if (go == null) continue;
			if (arg == null) go.SendMessage(method, SendMessageOptions.DontRequireReceiver);
			else go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Operation results arrive on a later frame, dispatched by the PhotonMono object as PUN's PhotonHandler does.
	static void Later(Action action)
	{
		PhotonHandler.Ensure();
		int gen = generation;
		pending.Add(() => { if (gen == generation) action(); });
	}

	internal static void Dispatch()
	{
		List<Action> now = pending;
		pending = new List<Action>();
		foreach (Action a in now) a();
		if (inRoom && players.Count > 1 && Time.time >= nextSerialize) {
			nextSerialize = Time.time + 0.1f;   // PUN's default: 10 a second
			foreach (PhotonView v in views.Values.ToArray()) if (v != null && v.isMine) v.Serialize();
		}
	}

	internal static void Sent(string method, PhotonPlayer targetPlayer, object[] args)
	{
		SentRpcs.Add(new SentRpc { method = method, targetPlayer = targetPlayer, args = args });
	}
}

// PUN's "PhotonMono" object: dispatches on every frame. It is destroyed only when the engine resets, and then the
// loopback (PUN and Chat) starts over too.
public class PhotonHandler : MonoBehaviour
{
	static PhotonHandler instance;

	internal static void Ensure()
	{
		if (instance != null) return;
		GameObject go = new GameObject("PhotonMono");
		DontDestroyOnLoad(go);
		instance = go.AddComponent<PhotonHandler>();
	}

	void Update() { PhotonNetwork.Dispatch(); }

	void OnDestroy()
	{
		if (instance != this) return;
		instance = null;
		PhotonNetwork.Reset();
		ExitGames.Client.Photon.Chat.ChatClient.Reset();
	}
}
