/*
 * Start connects to Photon; on joining the lobby it tries a random room, creates an unnamed one if
 * that fails, and spawns a networked avatar and voice chat once in a room.
 */
using UnityEngine;

public class PhotonTest : MonoBehaviour {

	// Use this for initialization
	void Start () {

        PhotonNetwork.ConnectUsingSettings("1.0");

	}

    void OnJoinedLobby()
    {
        PhotonNetwork.JoinRandomRoom();
    }

    void OnPhotonRandomJoinFailed()
    {
        Debug.Log("Can't join random room!");
        PhotonNetwork.CreateRoom(null);
    }

    void OnJoinedRoom()
    {
        PhotonNetwork.Instantiate("PUN/PUNAvatar", Vector3.zero, Quaternion.identity, 0);
        PhotonNetwork.Instantiate("PUN/PUNVoiceChat", Vector3.zero, Quaternion.identity, 0);
    }
}
