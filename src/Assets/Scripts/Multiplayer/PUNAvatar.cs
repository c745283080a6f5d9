/*
 * Networks one player avatar through Photon in two kinds of scene. In a social activity it also
 * carries voice chat; in the lobby it can be clicked to open a profile and used for private chat,
 * friendship and two-player minigame requests. Awake picks the mode from which managers exist in
 * the scene. Start then splits the owning copy, which pushes the local user's identity and starts
 * recording, from remote copies, which drop path finding. OnPhotonSerializeView streams identity,
 * transform, movement and appearance from the owner to its copies; there SetAvatarID registers the
 * avatar with the HUDs when the values change, and Update interpolates the transform. The public
 * request methods send an RPC to one player, where it runs on the sender's avatar copy and is
 * forwarded to the chat HUD or MultiplayerManager.
 */
using Photon;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PUNAvatar : Photon.MonoBehaviour
{
    /// <summary>
    /// Set in Start; Update and PlayExpressionRPC call into it, so remote copies also need this
    /// component on the same object.
    /// </summary>
    CharacterAnimatorMecanim characterAnimator;

    /// <summary>
    /// Owner-side displacement since the previous serialize write; remote copies only check whether
    /// it is zero to choose the walk animation.
    /// </summary>
    Vector3 newSpeed = Vector3.zero;
    Vector3 lastPosition = Vector3.zero;

    /// <summary>
    /// Latest transform state received from the owner; Update eases position toward
    /// correctPlayerPos and copies rotation and scale directly.
    /// </summary>
    Vector3 correctPlayerPos;
    Quaternion correctPlayerRot;
    Vector3 correctPlayerScale;
    Vector3 correctNewSpeed; 

    /// <summary>
    /// Null after Awake, so the first name received or set always differs and triggers registration
    /// in SetAvatarID.
    /// </summary>
    string avatarName;
    public string AvatarName { get { return this.avatarName; } }

    /// <summary>
    /// Set to -1 in Awake; SetAvatarID registers the avatar with the activity manager or chat HUD
    /// whenever a different id arrives.
    /// </summary>
    private int avatarID;
    /// <summary>
    /// Photon player number of this view's owner, read in Start; it stays 0 for portraits, which
    /// return before reading it, and the RPC handlers compare incoming ids against it.
    /// </summary>
    private int photonID; 

    /// <summary>
    /// Awake resets it to false, so it must be set through IsPortrait after Awake and before Start,
    /// which returns early for portraits.
    /// </summary>
    bool isPortrait; 
    public bool IsPortrait { get { return this.isPortrait; } set { this.isPortrait = value; } }

    // Avatar in social activity group: the username is shown
    SocialActivityHUD socialActivityHUD;

    // Avatar in lobby: the username is shown and chat with remote players
    ChatHUD chatHUD;

    // View and control multiplayer activities
    MultiplayerManager multiplayerManager;

    // Avatar appearance and gender info
    List<int> appearanceSet;
    Gender gender;

    // called first
    void Awake()
    {
        this.isPortrait = false;

        // SocialActivity Chat: Add VoiceChat components
        if (FindObjectOfType<SocialActivityManager>() != null)
        {
            // Voice components go on every copy, owner and remote; the Speex preset matches the
            // Speex compression that VoiceChatRPC stamps on received packets.
            this.gameObject.AddComponent<VoiceChatSettings>().Preset = VoiceChatPreset.Speex_8K;
            this.gameObject.AddComponent<VoiceChatPlayer>().PlaybackDelay = 0;
        }
        else if (FindObjectOfType<MultiplayerManager>() == null)
        {
            // With neither a social activity nor a MultiplayerManager in the scene, the PhotonView
            // and this script are removed, leaving a purely local character. The return skips the
            // HUD lookups, so OnDestroy later finds all three references null and does nothing.
            Component.Destroy(base.gameObject.GetComponent<PhotonView>());
            Component.Destroy(this);
            return;
        }      

        this.avatarName = null;
        this.avatarID = -1;
        // Any of these may be null; later code chooses social activity or lobby behavior by which
        // one is present.
        this.socialActivityHUD = FindObjectOfType<SocialActivityHUD>();
        this.chatHUD = FindObjectOfType<ChatHUD>();
        this.multiplayerManager = FindObjectOfType<MultiplayerManager>();

        // Avatar in Lobby: Allow local players to chat with remote players
        if (chatHUD != null)
        {
            // Add Collider
            BoxCollider collider = this.gameObject.AddComponent<BoxCollider>();
            // A trigger box 1.8 by 5.5 by 1 units, centered 2.3 up, gives mouse events such as
            // OnMouseUpAsButton something to hit without blocking other colliders.
            collider.size = new Vector3(1.8f, 5.5f, 1f);
            collider.center = new Vector3(0.0f, 2.3f, 0.0f);
            collider.isTrigger = true;
        }

    }

    // call after Awake method
    void Start()
    {
        // Get CharacterAnimatorMecanim
        this.characterAnimator = base.GetComponent<CharacterAnimatorMecanim>();

        // Portraits stop here, so they never register with HUDs, start voice or add Player, and
        // OnDestroy skips its cleanup for them.
        if(this.isPortrait)
        {
            return;
        }

        // The owner's Photon ID is the same on every client, so it identifies this avatar in RPC
        // arguments and voice packets.
        this.photonID = this.photonView.owner.ID;

        // Control avatar by local player
        if (photonView.isMine)
        {
            // The owner registers itself directly from local profile data; remote copies get the
            // same values through OnPhotonSerializeView.
            SetAvatarID(User.GetPlayerName(), User.GetPlayerID(), User.GetAppareanceSet(), User.GetGender());
            
            // SocialActivity Chat: Talk
            if (FindObjectOfType<SocialActivityManager>() != null)
            {
                this.gameObject.AddComponent<VoiceChatRecorder>();
                // Packets carry the owner's photonID, and receiving copies accept only samples
                // whose id matches their own owner in VoiceChatRPC.
                VoiceChatRecorder.Instance.NetworkId = photonID;
                VoiceChatRecorder.Instance.PushToTalkKey = KeyCode.None;        // The key used to talk
                VoiceChatRecorder.Instance.ToggleToTalkKey = KeyCode.None;      // The key used to toggle mute state
                VoiceChatRecorder.Instance.Device = null;
                VoiceChatRecorder.Instance.NewSample += NewSampleEncoded;       // The pipeline of calls is: VoiceChatRecorder.Instance.NewSample() + VoiceChatRecorder.NewSampleEncoded() + VoiceChatPlayer.NewSample()
                VoiceChatRecorder.Instance.StartRecording();
                // No talk keys are set and Transmitting is switched on, so in a social activity
                // the local microphone sends continuously once recording starts.
                VoiceChatRecorder.Instance.Transmitting = true;
            }

            this.gameObject.AddComponent<Player>();
        }
        else
        {
            // Remote copies lose PathFinder; their movement comes only from the interpolation in
            // Update.
            Component.Destroy(this.gameObject.GetComponent<PathFinder>());
        }
    }

    public void OnMouseUpAsButton()
    {
        // isMine tells the profile HUD whether the clicked avatar is the local player's own;
        // appearanceSet and gender are the last values SetAvatarID stored.
        this.multiplayerManager.ShowProfileHUD(avatarName, avatarID, photonID, photonView.isMine, appearanceSet, gender);
    }

    public int GetPhotonID()
    {
        return this.photonID;
    }

    private void SetAvatarID(string avatarName, int avatarID, List<int> appearanceSet, Gender gender)
    {
        // Appearance and gender are overwritten on every call, which for remote copies means every
        // serialize read; the HUD registrations below run only when the name or id changes.
        this.appearanceSet = appearanceSet;
        this.gender = gender;

        // In SocialActivity
        if (this.socialActivityHUD != null)
        {
            // Example: the first read brings a name while avatarName is still null, so the user is
            // added to the activity HUD and the appearance is applied; later reads with the same
            // name skip this block.
            if (this.avatarName != avatarName)
            {
                this.avatarName = avatarName;
                this.socialActivityHUD.AddUser(avatarName, appearanceSet, gender);

                if (appearanceSet != null)               // Change appareance
                {
                    // Requires a CharacterAppareance on this object or one of its children.
                    CharacterAppareance characterAppareance = base.GetComponentInChildren<CharacterAppareance>();
                    characterAppareance.SetPlayerAppareance(appearanceSet);
                }
            }

            // avatarID starts at -1, so the first real id registers the user with the
            // SocialActivityManager if one exists.
            if (this.avatarID != avatarID)
            {
                this.avatarID = avatarID;
                SocialActivityManager socialActivityManager = FindObjectOfType<SocialActivityManager>();
                if (socialActivityManager != null)
                {
                    socialActivityManager.AddUser(avatarID);
                }
            }
        }
        else if (this.chatHUD != null) // In Lobby User List
        {
            // The lobby branch applies appearance on a name change but adds the user to the chat
            // HUD only on an id change.
            if (this.avatarName != avatarName)
            {
                this.avatarName = avatarName;
                if (appearanceSet != null)               // Change appareance
                {
                    CharacterAppareance characterAppareance = base.GetComponentInChildren<CharacterAppareance>();
                    characterAppareance.SetPlayerAppareance(appearanceSet);
                }
            }

            if (this.avatarID != avatarID)
            {
                this.avatarID = avatarID;
                this.chatHUD.AddUser(avatarName, avatarID);
            }
        }
    }

    /// <summary>
    /// Only remote copies follow received state. Position eases toward the target: at 60 frames per
    /// second Time.deltaTime * 5 is about 0.083, so the avatar closes roughly 8 percent of the
    /// remaining gap each frame. Rotation and scale snap to the received values.
    /// </summary>
    void Update()
    {
        // Update remote lobbysocial chatcharacters
        if (!photonView.isMine)
        {
            // Update position with remote player
            this.transform.position = Vector3.Lerp(this.transform.position, correctPlayerPos, Time.deltaTime * 5);
            this.transform.rotation = correctPlayerRot;
            this.transform.localScale = correctPlayerScale;
            // Any nonzero displacement between the owner's two latest sends counts as walking; an
            // owner standing still between sends yields zero and stops the walk animation.
            if (correctNewSpeed != Vector3.zero)
            {
                this.characterAnimator.SetAnimationState(AnimationStateMachineMec.WALK);
            }
            else
            {
                this.characterAnimator.SetAnimationState(AnimationStateMachineMec.STOP_WALKING);
            }                       
        }               
    }

    /// <summary>
    /// Removes the avatar from whichever HUDs Awake found and tells MultiplayerManager which avatar
    /// and Photon player went away.
    /// </summary>
    void OnDestroy()
    {
        if (this.isPortrait)
        {
            return;
        }

        if (this.socialActivityHUD != null)
        {
            this.socialActivityHUD.RemoveUser(this.avatarName);
        }

        if (this.chatHUD != null)
        {
            this.chatHUD.RemoveUser(avatarName);
        }

        if (this.multiplayerManager != null)
        {
            this.multiplayerManager.OnUserDisconnected(avatarID, photonID);
        }
    }

    /// <summary>
    /// Subscribed only by the owner in Start. Each encoded microphone sample goes to all other
    /// clients, where it runs VoiceChatRPC on this avatar's copy, and the local HUD marks this user
    /// as talking; nothing is sent without a SocialActivityHUD.
    /// </summary>
    private void NewSampleEncoded(VoiceChatPacket voiceChatPacket)
    {            
        if (this.socialActivityHUD != null)
        {
            photonView.RPC("VoiceChatRPC", PhotonTargets.Others, voiceChatPacket.Data, voiceChatPacket.Length, voiceChatPacket.NetworkId);
            this.socialActivityHUD.SetTalking(this.avatarName);
        }
    }    

    public void PlayExpression(ExpresionsStatemachine expressionState)
    {
        // PhotonTargets.All includes the sender, so the local avatar plays the expression too. The
        // state travels as a byte, so expression values must fit in 0 to 255, and the on-fire flag
        // is true while the user has fire time left.
        photonView.RPC("PlayExpressionRPC", PhotonTargets.All, (byte)expressionState, User.GetRemainingOnFireSeconds() > 0, photonID);
    }

    // Request chat with remote user
    public void RequestPrivateChat(int remotePlayerPunID)
    {
        // Cancel private chat request of another user, if any
        if (!this.chatHUD.selectorPrivateDisabled.GetActive())
        {
            // While the disabled selector is hidden, the id is handed to CloseChatAndRequest and
            // nothing is sent from here.
            chatHUD.CloseChatAndRequest(remotePlayerPunID);
            return;
        }

        // PhotonPlayer.Find returns null for a player no longer in the room, and then nothing is
        // sent; every request method below follows this pattern, and the RPC runs on the receiving
        // client's copy of this avatar.
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            // Name, avatar id and Photon id let the receiver show who is asking and reply to this
            // player.
            photonView.RPC("RequestPrivateChatRPC", remotePlayer, this.avatarName, this.avatarID, photonID);
        }
    }

    // Accept request of chat with remote user
    public void AcceptPrivateChat(int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("AcceptPrivateChatRPC", remotePlayer, this.avatarName, photonID);
        }
    }

    // Reject request of chat with remote user
    public void RejectPrivateChat(int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("RejectPrivateChatRPC", remotePlayer, this.avatarName);
        }
    }

    // Request close chat with remote user
    public void ClosePrivateChat(int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("ClosePrivateChatRPC", remotePlayer, this.avatarName, photonID);
        }
    }

    // Request send vote to remote user
    public void SendVote(int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("ReciveVoteRPC", remotePlayer, this.avatarName);
        }
    }

    public void RequestFriendship(int remotePlayerPunID, string message)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            // The requester gets 500 experience as soon as the request goes out, before any answer
            // arrives.
            photonView.RPC("RequestFriendshipRPC", remotePlayer, this.avatarName, this.avatarID, message, photonID);

            // Once any friendship is recorded you earn 500xp.
            User.AddExperience(500, true);
        }
    }

    public void AcceptFriendship(int remotePlayerID, int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("AcceptFriendshipRequestRPC", remotePlayer, this.avatarName, this.avatarID);
            // The accepting player also gets 500 experience.
            User.AddExperience(500, true);
        }
    }

    public void RejectFriendship(int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("RejectFriendshipRequestRPC", remotePlayer, this.avatarName);
        }
    }

    public void BusyFriendship(int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("BusyFriendshipRequestRPC", remotePlayer, this.avatarName);
        }
    }

    public void RemoveFriendship(int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("RemoveFriendshipRPC", remotePlayer, this.avatarName, this.avatarID);
        }
    }

    public void RequestHangManMatch(int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("RequestHangManMatchRPC", remotePlayer, this.avatarName, this.avatarID, photonID);
        }
    }

    public void AcceptHangManMatch(int remotePlayerID, int remotePlayerPunID, string word, string definition)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            // The word and definition go out with the acceptance and reach HangManMatchAccepted on
            // the requester's client.
            photonView.RPC("AcceptHangManMatchRPC", remotePlayer, this.avatarName, photonID, word, definition);
        }
    }

    public void RejectHangManMatch(int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("RejectHangManMatchRPC", remotePlayer, this.avatarName);
        }
    }

    public void BusyHangManMatch(int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("BusyHangManMatchRPC", remotePlayer, this.avatarName);
        }
    }

    public void ChangeTurnHangMan(int remotePlayerPunID, int lives) 
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            // This player's own Photon id goes with the lives so the receiving minigame knows
            // which player the turn change comes from.
            photonView.RPC("ChangeTurnHangManRPC", remotePlayer, this.photonID, lives);
        }
    }

    public void MessageHangMan(int remotePlayerPunID, string messageKey, object messageValue)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            // messageValue is handed to Photon as is, so it must be a type Photon can serialize.
            photonView.RPC("MessageHangManRPC", remotePlayer, this.photonID, messageKey, messageValue);
        }
    }

    public void ExitHangMan(int remotePlayerPunID) 
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("ExitHangManRPC", remotePlayer, this.photonID);
        }
    }

    public void RequestGuessWhoMatch(int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("RequestGuessWhoMatchRPC", remotePlayer, this.avatarName, this.avatarID, photonID);
        }
    }

    public void AcceptGuessWhoMatch(int remotePlayerID, int remotePlayerPunID, string gameinfopath)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            // gameinfopath is passed through to GuessWhoMatchAccepted on the requester's client.
            photonView.RPC("AcceptGuessWhoMatchRPC", remotePlayer, this.avatarName, photonID, gameinfopath);
        }
    }

    public void RejectGuessWhoMatch(int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("RejectGuessWhoMatchRPC", remotePlayer, this.avatarName);
        }
    }

    public void BusyGuessWhoMatch(int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("BusyGuessWhoMatchRPC", remotePlayer, this.avatarName);
        }
    }

    public void ChangeTurnGuessWho(int remotePlayerPunID, int lives)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("ChangeTurnGuessWhoRPC", remotePlayer, this.photonID, lives);
        }
    }

    public void SetSelectedCharacterGuessWho(int remotePlayerPunID, int selectedCharacter)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("SetSelectedCharacterGuessWhoRPC", remotePlayer, this.photonID, selectedCharacter);
        }
    }

    public void MessageGuessWho(int remotePlayerPunID, string messageKey, object messageValue)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("MessageGuessWhoRPC", remotePlayer, this.photonID, messageKey, messageValue);
        }
    }

    public void ExitGuessWho(int remotePlayerPunID)
    {
        PhotonPlayer remotePlayer = PhotonPlayer.Find(remotePlayerPunID);
        if (remotePlayer != null)
        {
            photonView.RPC("ExitGuessWhoRPC", remotePlayer, this.photonID);
        }
    }

    [RPC]
    private void VoiceChatRPC(byte[] data, int length, int networkId)
    {
        // Packets whose NetworkId is not this copy's owner are dropped; the sender set that id on
        // its recorder in Start.
        if (this.photonID != networkId)
        {
            return;
        }            

        // The packet is rebuilt as Speex to match the preset from Awake; a VoiceChatPlayer exists
        // only where Awake found a SocialActivityManager.
        VoiceChatPacket voiceChatPacket = new VoiceChatPacket();
        voiceChatPacket.Compression = VoiceChatCompression.Speex;
        voiceChatPacket.Data = data;
        voiceChatPacket.Length = length;
        voiceChatPacket.NetworkId = networkId;

        GetComponent<VoiceChatPlayer>().OnNewSample(voiceChatPacket);

        if (this.socialActivityHUD != null)
        {
            this.socialActivityHUD.SetTalking(this.avatarName);
        }
    }

    [RPC]
    private void PlayExpressionRPC(byte expressionState, bool isOnFire, int networkId)
    {
        // Calls whose id is not this avatar's owner are ignored.
        if (this.photonID != networkId)
        {
            return;
        }

        this.characterAnimator.SetExpresionState((ExpresionsStatemachine)expressionState, isOnFire);

        // Only the owner's copy still has PathFinder, so an expression halts the local player's
        // walk.
        PathFinder pathFinder = GetComponent<PathFinder>();
        if (pathFinder != null)
        {
            Debug.Log("SRM: Stopping movement");
            pathFinder.StopNow();
        }
    }

    [RPC]
    private void RequestPrivateChatRPC(string userName, int userID, int userPunID)
    {
        // On the receiving client this runs on the requester's avatar copy, so the arguments
        // identify the requester for any reply.
        this.chatHUD.PrivateChatRequested(userName, userID, userPunID);
    }

    [RPC]
    private void AcceptPrivateChatRPC(string userName, int userPunID)
    {
        this.chatHUD.PrivateChatAccepted(userName, userPunID);
    }

    [RPC]
    private void RejectPrivateChatRPC(string userName)
    {
        this.chatHUD.PrivateChatRejected(userName);
    }

    [RPC]
    private void ClosePrivateChatRPC(string userName, int userPunID)
    {
        this.chatHUD.PrivateChatClosed();
    }

    [RPC]
    private void ReciveVoteRPC(string userName)
    {
        this.multiplayerManager.VoteReceived(userName);
    }

    [RPC]
    private void RequestFriendshipRPC(string userName, int userID, string message, int userPunID)
    {
        this.multiplayerManager.RequestFriendship(userName, userID, message, userPunID);
    }

    [RPC]
    private void AcceptFriendshipRequestRPC(string userName, int userID)
    {
        this.multiplayerManager.FriendshipRequestAccepted(userName, userID);
    }

    [RPC]
    private void RejectFriendshipRequestRPC(string userName)
    {
        this.multiplayerManager.FriendshipRequestRejected(userName);
    }

    [RPC]
    private void BusyFriendshipRequestRPC(string userName)
    {
        this.multiplayerManager.FriendshipRequestBusy(userName);
    }

    [RPC]
    private void RemoveFriendshipRPC(string userName, int userID)
    {
        this.multiplayerManager.FriendshipRemoved(userName, userID);
    }

    [RPC]
    private void RequestHangManMatchRPC(string userName, int userId, int userPunID) 
    {
        // Runs on the requester's avatar copy, so this.appearanceSet and this.gender are the
        // requester's values from the last serialize read.
        this.multiplayerManager.RequestHangManMatch(userName, userId, userPunID, this.appearanceSet, this.gender);
    }

    [RPC]
    private void AcceptHangManMatchRPC(string userName, int userID, string word, string definition)
    {
        // Here this.appearanceSet and this.gender belong to the accepting player, whose avatar
        // copy received the call.
        this.multiplayerManager.HangManMatchAccepted(userName, userID, this.appearanceSet, this.gender, word, definition);
    }

    [RPC]
    private void RejectHangManMatchRPC(string userName)
    {
        this.multiplayerManager.HangManMatchRejected(userName);
    }

    [RPC]
    private void BusyHangManMatchRPC(string userName)
    {
        this.multiplayerManager.HangManMatchBusy(userName);
    }

    [RPC]
    private void MessageHangManRPC(int userPunID, string messageKey, object messageValue)
    {
        // Messages for a Hangman game that is not open are dropped; the turn and exit handlers
        // below do the same.
        if (this.multiplayerManager.MinigameHangMan != null)
        {
            this.multiplayerManager.MinigameHangMan.Message(userPunID, messageKey, messageValue);
        }
    }

    [RPC]
    private void ChangeTurnHangManRPC(int userPunID, int userPunLives) 
    {
        if (this.multiplayerManager.MinigameHangMan != null)
        {
            this.multiplayerManager.MinigameHangMan.SendChangeTurn(userPunID, userPunLives);
        }
    }

    [RPC]
    private void ExitHangManRPC(int userPunID)
    {
        if (this.multiplayerManager.MinigameHangMan != null)
        {
            this.multiplayerManager.MinigameHangMan.ShowErrorScreen(userPunID);
        }
    }

    [RPC]
    private void RequestGuessWhoMatchRPC(string userName, int userId, int userPunID)
    {
        // Passes the requester's appearance and gender, as in the Hangman request.
        this.multiplayerManager.RequestGuessWhoMatch(userName, userId, userPunID, this.appearanceSet, this.gender);
    }

    [RPC]
    private void AcceptGuessWhoMatchRPC(string userName, int userID, string gameinfopath)
    {
        this.multiplayerManager.GuessWhoMatchAccepted(gameinfopath, userName, userID, this.appearanceSet, this.gender);
    }

    [RPC]
    private void RejectGuessWhoMatchRPC(string userName)
    {
        this.multiplayerManager.GuessWhoMatchRejected(userName);
    }

    [RPC]
    private void BusyGuessWhoMatchRPC(string userName)
    {
        this.multiplayerManager.GuessWhoMatchBusy(userName);
    }

    [RPC]
    private void ChangeTurnGuessWhoRPC(int userPunID, int userPunLives)
    {
        if (this.multiplayerManager.MiniGameGuessWho != null)
        {
            this.multiplayerManager.MiniGameGuessWho.SendChangeTurn(userPunID, userPunLives);
        }
    }

    [RPC]
    private void SetSelectedCharacterGuessWhoRPC(int userPunID, int selectedCharacter)
    {
        if (this.multiplayerManager.MiniGameGuessWho != null)
        {
            this.multiplayerManager.MiniGameGuessWho.SetSelectedCharacter(userPunID, selectedCharacter);
        }
    }

    [RPC]
    private void MessageGuessWhoRPC(int userPunID, string messageKey, object messageValue)
    {
        if (this.multiplayerManager.MiniGameGuessWho != null)
        {
        }
    }

    [RPC]
    private void ExitGuessWhoRPC(int userPunID)
    {
        if (this.multiplayerManager.MiniGameGuessWho != null)
        {
            this.multiplayerManager.MiniGameGuessWho.ShowErrorScreen(userPunID);
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Only the owner writes, and the read branch must take values in exactly the write order:
        // name, id, position, rotation, scale, displacement, appearance array, gender.
        if (stream.isWriting)
        {
            stream.SendNext(this.avatarName); 
            stream.SendNext(this.avatarID);
            stream.SendNext(this.transform.position);
            stream.SendNext(this.transform.rotation);
            stream.SendNext(this.transform.localScale);
            // lastPosition starts at zero, so the first write sends the whole position as
            // displacement; for example, moving from (2,0,0) to (3,0,0) sends (1,0,0) and remote
            // copies walk.
            this.newSpeed = this.transform.position - this.lastPosition;
            stream.SendNext(this.newSpeed);
            // Appearance goes out as an int array and is turned back into a list on read.
            stream.SendNext(User.GetAppareanceSet().ToArray());
            stream.SendNext(User.GetGender());
            this.lastPosition = this.transform.position;
        }
        else
        {
            string avatarName = (string)stream.ReceiveNext();
            int avatarID = (int)stream.ReceiveNext();
            this.correctPlayerPos = (Vector3)stream.ReceiveNext();
            this.correctPlayerRot = (Quaternion)stream.ReceiveNext();
            this.correctPlayerScale = (Vector3)stream.ReceiveNext();
            this.correctNewSpeed = (Vector3)stream.ReceiveNext();
            int[] appareanceSet = (int[])stream.ReceiveNext();
            // Gender is unboxed as an int before the enum cast, so the sent value must arrive as
            // an int.
            Gender gender = (Gender)(int)stream.ReceiveNext();
            // Runs on every read; SetAvatarID itself ignores repeats of the same name and id.
            this.SetAvatarID(avatarName, avatarID, appareanceSet.ToList(), gender);
        }
    }

}
