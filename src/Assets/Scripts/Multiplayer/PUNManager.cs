using UnityEngine;

public class PUNManager : MonoBehaviour
{
    public bool debug = true;

    // Use this for initialization
    void Start()
    {
        // Only clients using the same game version string are matched together.
        PhotonNetwork.ConnectUsingSettings("1.0");
        if (debug)
        {
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnGUI()
    {
        if (debug)
        {
            GUI.color = Color.black;
            GUILayout.Label(PhotonNetwork.connectionStateDetailed.ToString());
        }
    }

    void OnJoinedLobby()
    {
        // A failed random join leads to OnPhotonRandomJoinFailed, which creates a room.
        PhotonNetwork.JoinRandomRoom();
    }

    // we don't have a name for the room, this client is in no room, no random room could be found -> create a new room.
    void OnPhotonRandomJoinFailed()
    {
        Debug.Log("Can't join random room!");
        // A null room name lets the server assign one.
        PhotonNetwork.CreateRoom(null);
    }
}
