/*
 * Tracks one player's lobby character over Photon for social activity groups. The owner sets its
 * name and id in Start, and OnPhotonSerializeView carries them to the other copies, each of which
 * registers with SocialActivityManager once. Group actions are broadcast to every client by RPC
 * and handled by SocialActivityHUDLobby. A non-master client fetches the current group list from
 * the master client, which replies to that player alone.
 */
using System;
using UnityEngine;
using Photon;

public class PUNLobbyCharacter : Photon.MonoBehaviour
{
    SocialActivityManager socialActivityManager;

    SocialActivityHUDLobby socialActivityHUDLobby;
    ChatHUD chatHUD;

    string avatarName;
    public string AvatarName { get { return avatarName; } }

    int avatarID;

    void Awake()
    {
        this.socialActivityHUDLobby = FindObjectOfType<SocialActivityHUDLobby>();
        this.socialActivityManager = FindObjectOfType<SocialActivityManager>();

        // An empty name and -1 mark an unregistered character; SetAvatarID accepts only the first
        // valid pair.
        this.avatarName = string.Empty;
        this.avatarID = -1;
    }

    void Start()
    {
        if (photonView.isMine)
        {
            SetAvatarID(User.GetPlayerName(), User.GetPlayerID());
        }
    }

    void OnDestroy()
    {
        if (this.socialActivityManager != null)
        {
            // Passes whatever was registered, or the empty name and -1 if registration never
            // happened.
            this.socialActivityManager.RemoveUser(this.avatarID, this.avatarName);
        }

    }

    public int GetPhotonID() 
    {
        return this.photonView.owner.ID;
    }

    private void SetAvatarID(string avatarName, int avatarID)
    {
        // Fires once: the stored values must still be the initial ones, the incoming name must be
        // non-empty and the id must not be -1. Example: a read of an empty name with -1 is
        // ignored, a later name with 7 registers, and any values after that, even changed ones,
        // are ignored.
        if (this.avatarName.Equals(string.Empty) && (!string.IsNullOrEmpty(avatarName) && this.avatarID == -1) && avatarID!=-1)
        {
            this.avatarName = avatarName;
            this.avatarID = avatarID;

            if (this.socialActivityManager != null) // SocialActivity
            {
                this.socialActivityManager.AddUser(avatarID, avatarName);
            }
        }
    }

    public void UpdateGroupList()
    {
        // The master client answers from its own list, so it never asks itself.
        if (!PhotonNetwork.isMasterClient)
        {
            photonView.RPC("RequestGroupListRPC", PhotonTargets.MasterClient, this.photonView.owner.ID);
        }
    }
    public void CreateGroup() 
    {
        photonView.RPC("CreateGroupRPC", PhotonTargets.All);
    }

    public void JoinGroup(int groupOwnerID)
    {
        photonView.RPC("JoinGroupRPC", PhotonTargets.All, groupOwnerID);
    }

    public void ExitGroup(int groupOwnerID)
    {
        photonView.RPC("ExitGroupRPC", PhotonTargets.All, groupOwnerID);
    }

    public void StartingActivity(int groupOwnerID) 
    {
        photonView.RPC("StartingActivityRPC", PhotonTargets.All, groupOwnerID);
    }

    public void StartActivity(int groupOwnerID, int serverGroupID, string roomName) 
    {
        photonView.RPC("StartActivityRPC", PhotonTargets.All, groupOwnerID, serverGroupID, roomName);
    }

    [RPC]
    private void CreateGroupRPC() 
    {
        // Each handler runs on this character's copy on every client, so the name, id and view id
        // are those of the player who called the matching method.
        this.socialActivityHUDLobby.GroupCreated(this.avatarName, this.avatarID, this.photonView.viewID);
    }

    [RPC]
    private void JoinGroupRPC(int groupOwnerID) 
    {
        this.socialActivityHUDLobby.GroupJoined(this.avatarName, this.avatarID, this.photonView.viewID, groupOwnerID);
    }

    [RPC]
    private void ExitGroupRPC(int groupOwnerID) 
    {
        this.socialActivityHUDLobby.GroupExited(this.avatarID, groupOwnerID);
    }

    [RPC]
    private void StartingActivityRPC(int groupOwnerID) 
    {
        this.socialActivityHUDLobby.StartingActivity(groupOwnerID);
    }

    [RPC]
    private void StartActivityRPC(int groupOwnerID, int serverGroupID, string roomName) 
    {
        this.socialActivityHUDLobby.StartActivity(groupOwnerID, serverGroupID, roomName);
    }

    [RPC]
    private void RequestGroupListRPC(int userPunID) 
    {
        // Runs on the master client; the reply goes only to the requesting player, or nowhere if
        // that player has left.
        PhotonPlayer remotePlayer = PhotonPlayer.Find(userPunID);
        if (remotePlayer != null)
        {
            string groupList = this.socialActivityHUDLobby.GroupListRequested();
            photonView.RPC("GroupListRPC", remotePlayer, groupList);
        }
    }

    [RPC]
    private void GroupListRPC(string groupList) 
    {
        this.socialActivityHUDLobby.SetGroupList(groupList);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {                
            stream.SendNext(this.avatarName);
            stream.SendNext(this.avatarID);
        }
        else
        {                   
            string avatarName = (string)stream.ReceiveNext();
            int avatarID = (int)stream.ReceiveNext();

            this.SetAvatarID(avatarName, avatarID);
        }
    }    
}
