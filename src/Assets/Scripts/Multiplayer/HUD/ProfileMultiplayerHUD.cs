/*
 * Profile panel for a player in a multiplayer room. SetPlayer builds it in one of three layouts:
 * self (profile tab only), host with playerID 0 (visit only), or any other player, whose buttons
 * follow the blocked, friend and voted lists in User and whether a PUNAvatar was passed to
 * Initialize. Most general-tab buttons either swap to a sub-tab, which OnBackPressed undoes, or
 * send a Server request, update the matching User list at once and redraw the affected buttons.
 * Removing a friend goes through a confirmation pop-up answered in onYes, and closing destroys the
 * panel's parent object.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProfileMultiplayerHUD : MonoBehaviour
{
    /// <summary>
    /// Parent under which SetPlayer places the cloned portrait, reset to local origin and unit
    /// scale.
    /// </summary>
    public Transform playerPortraitLocation;

    /// <summary>
    /// Fixed portrait object, shown only when the panel describes the host (playerID 0).
    /// </summary>
    public GameObject hostPortrait;
    /// <summary>
    /// Prefab cloned for the self and other-player layouts; the clone must carry a PortraitManager,
    /// which receives the appearance set.
    /// </summary>
    public GameObject playerMultiplayerPortrait;

    public UILabel playerNameLabel;

    public GameObject generalTab;
    public GameObject profileTab;
    public GameObject friendshipTab;
    public GameObject giftTab;
    public GameObject blockTab;
    public GameObject reportTab;
    public GameObject playTab;

    /// <summary>
    /// Each action has a live button and a matching Disabled object below; the layout code switches
    /// them in pairs, showing the live one, the disabled one or neither. Block and unblock have no
    /// disabled form and swap with each other instead.
    /// </summary>
    public GameObject profileButton;
    public GameObject friendshipButton;
    public GameObject removeFriendshipButton;
    public GameObject giftButton;
    public GameObject positiveVoteButton;
    public GameObject privateChatButton;
    public GameObject visitButton;
    public GameObject blockButton;
    public GameObject unlockButton;
    public GameObject reportButton;
    public GameObject playButton;

    /// <summary>
    /// Shown in place of the matching button when the action exists but is unavailable, for
    /// instance while the player is blocked.
    /// </summary>
    public GameObject profileDisabled;
    public GameObject friendshipDisabled;
    public GameObject removeFriendshipDisabled;
    public GameObject giftDisabled;
    public GameObject positiveVoteDisabled;
    public GameObject privateChatDisabled;
    public GameObject visitDisabled;
    public GameObject playDisabled;

    /// <summary>
    /// Optional; when set, blocking a player also closes the private chat with them.
    /// </summary>
    private MultiplayerManager multiplayerManager;
    /// <summary>
    /// Decides part of the other-player layout: when non-null, private chat and play are offered
    /// and visit is hidden; when null, visit is offered instead. Votes, chat, friendship removal
    /// and game requests are sent through it.
    /// </summary>
    private PUNAvatar punAvatar;

    /// <summary>
    /// Server user id of the shown player, used with Server and the User lists; 0 selects the host
    /// layout. selectedPlayerPunID is the id passed to PUNAvatar calls.
    /// </summary>
    private int selectedPlayerID = 0;
    private int selectedPlayerPunID = 0;

    /// <summary>
    /// Portrait clone currently on screen; SetPlayer destroys the previous one before building a
    /// new layout, and the gift menu hides it while open.
    /// </summary>
    private PortraitManager portraitManager;

    /// <summary>
    /// Kept from SetPlayer so the gift menu can be built with the same appearance.
    /// </summary>
    private List<int> appareanceSet = null;

    private Color skinColor;
    private Color lipsColor;
    private Gender gender;

    /// <summary>
    /// Call before SetPlayer: it hands this HUD and the avatar to the friendship tab, whose request
    /// button calls back OnBackPressed.
    /// </summary>
    public void Initialize(MultiplayerManager multiplayerManager, PUNAvatar punAvatar)
    {
        this.multiplayerManager = multiplayerManager;
        this.punAvatar = punAvatar;

        friendshipTab.GetComponent<ProfileMultiplayerHUDFriendshipTab>().Initialize(this, punAvatar);
    }

    /// <summary>
    /// Server result events are subscribed only while the panel is enabled and removed again in
    /// OnDisable, so a disabled or destroyed panel no longer receives them.
    /// </summary>
    void OnEnable()
    {
        Server.putDeleteFriendSuccess += OnDeleteFriendSuccess;
        Server.putDeleteFriendFailed += OnDeleteFriendFailed;

        Server.putBlockUserSuccess += OnBlockUserSuccess;
        Server.putBlockUserFailed += OnBlockUserFailed;

        Server.putUnblockUserSuccess += OnUnblockUserSuccess;
        Server.putUnblockUserFailed += OnUnblockUserFailed;
    }

    void OnDisable()
    {
        Server.putDeleteFriendSuccess -= OnDeleteFriendSuccess;
        Server.putDeleteFriendFailed -= OnDeleteFriendFailed;

        Server.putBlockUserSuccess -= OnBlockUserSuccess;
        Server.putBlockUserFailed -= OnBlockUserFailed;

        Server.putUnblockUserSuccess -= OnUnblockUserSuccess;
        Server.putUnblockUserFailed -= OnUnblockUserFailed;
    }

    /// <summary>
    /// Rebuilds the whole panel for one player, setting each tab explicitly in every branch so a
    /// call for a new player does not inherit the previous layout. Example: a non-self player with
    /// id 42 who is blocked but also a friend gets profile, gift and vote disabled, remove-friend
    /// shown disabled and unblock shown; with an avatar, chat and play appear disabled and visit is
    /// hidden.
    /// </summary>
    public void SetPlayer(string playerName, int playerID, int playerPunID, bool self, List<int> appareanceSet, Gender gender)
    {
        // Keeps at most one portrait clone under playerPortraitLocation.
        if (portraitManager != null)
        {
            Destroy(portraitManager.gameObject);
        }
        playerNameLabel.text = playerName;
        this.selectedPlayerID = playerID;
        this.selectedPlayerPunID = playerPunID;
        this.appareanceSet = appareanceSet;
        this.gender = gender;

        if (self)
        {
            hostPortrait.SetActive(false);

            GameObject portrait = Instantiate(playerMultiplayerPortrait) as GameObject;
            portrait.name = "PlayerMultiplayerPortrait";
            portrait.transform.parent = this.playerPortraitLocation;
            portrait.transform.localPosition = Vector3.zero;
            portrait.transform.localScale = new Vector3(1f, 1f, 1f);
            // Adds 50 to the depth of the clone's NGUI widgets so they sort in front of widgets
            // with lower depth.
            NGUITools.AdjustDepth(portrait, 50);

            portraitManager = portrait.GetComponent<PortraitManager>();
            portraitManager.SetAppareance(appareanceSet, gender, "HUD");

            // Self view: only the profile tab is visible, and the general-tab buttons are left as
            // they are.
            generalTab.SetActive(false);

            friendshipTab.SetActive(false);

            giftTab.SetActive(false);

            blockTab.SetActive(false);

            reportTab.SetActive(false);

            playTab.SetActive(false);

            profileTab.SetActive(true);

            // self true makes the tab hide its back button, which in other layouts returns to the
            // general tab.
            profileTab.GetComponent<ProfileMultiplayerHUDProfileTab>().SetInfo(playerID, playerPunID, true);
        }
        else
        { 
            if (playerID == 0) // Host
            {
                // The host keeps the fixed portrait and no clone is made; of all actions only
                // visit is shown.
                hostPortrait.SetActive(true);

                friendshipTab.SetActive(false);

                giftTab.SetActive(false);

                blockTab.SetActive(false);

                reportTab.SetActive(false);

                playTab.SetActive(false);

                profileTab.SetActive(false);

                generalTab.SetActive(true);

                privateChatButton.SetActive(false);
                privateChatDisabled.SetActive(false);
                visitButton.SetActive(true);
                visitDisabled.SetActive(false);
                profileButton.SetActive(false);
                profileDisabled.SetActive(false);
                friendshipButton.SetActive(false);
                friendshipDisabled.SetActive(false);
                removeFriendshipButton.SetActive(false);
                removeFriendshipDisabled.SetActive(false);
                giftButton.SetActive(false);
                giftDisabled.SetActive(false);
                positiveVoteButton.SetActive(false);
                positiveVoteDisabled.SetActive(false);
                blockButton.SetActive(false);
                unlockButton.SetActive(false);
                reportButton.SetActive(false);
                playButton.SetActive(false);
                playDisabled.SetActive(false);
            }
            else // Other Player
            {
                hostPortrait.SetActive(false);

                GameObject portrait = Instantiate(playerMultiplayerPortrait) as GameObject;
                portrait.name = "PlayerMultiplayerPortrait";
                portrait.transform.parent = this.playerPortraitLocation;
                portrait.transform.localPosition = Vector3.zero;
                portrait.transform.localScale = new Vector3(1f, 1f, 1f);
                NGUITools.AdjustDepth(portrait, 50);

                portraitManager = portrait.GetComponent<PortraitManager>();
                portraitManager.SetAppareance(appareanceSet, gender, "HUD");

                // Sub-tabs are deactivated before SetInfo, so the profile tab defers its server
                // request until it is opened; its OnEnable fetches once a playerID is set.
                profileTab.SetActive(false);
                profileTab.GetComponent<ProfileMultiplayerHUDProfileTab>().SetInfo(playerID, playerPunID, false);

                friendshipTab.SetActive(false);
                friendshipTab.GetComponent<ProfileMultiplayerHUDFriendshipTab>().SetInfo(playerPunID);

                giftTab.SetActive(false);

                blockTab.SetActive(false);

                reportTab.SetActive(false);
                reportTab.GetComponent<ProfileMultiplayerHUDReportTab>().SetInfo(playerPunID);

                playTab.SetActive(false);

                generalTab.SetActive(true);

                // Report is offered to every other non-host player, blocked or not.
                reportButton.SetActive(true);

                // Blocked player: every social action is shown disabled and unblock replaces
                // block. A friend gets a disabled remove-friend control, a non-friend a disabled
                // add-friend one.
                if (User.GetBlockedList().Contains(playerID))
                {
                    profileButton.SetActive(false);
                    profileDisabled.SetActive(true);

                    if (User.GetFriendList().Contains(playerID))
                    {
                        friendshipButton.SetActive(false);
                        friendshipDisabled.SetActive(false);
                        removeFriendshipButton.SetActive(false);
                        removeFriendshipDisabled.SetActive(true);
                    }
                    else
                    {
                        friendshipButton.SetActive(false);
                        friendshipDisabled.SetActive(true);
                        removeFriendshipButton.SetActive(false);
                        removeFriendshipDisabled.SetActive(false);
                    }

                    giftButton.SetActive(false);
                    giftDisabled.SetActive(true);

                    positiveVoteButton.SetActive(false);
                    positiveVoteDisabled.SetActive(true);

                    blockButton.SetActive(false);
                    unlockButton.SetActive(true);

                    // With an avatar, chat and play appear disabled and visit is hidden; without
                    // one, chat and play are hidden and visit appears disabled.
                    if (punAvatar != null) 
                    {
                        privateChatButton.SetActive(false);
                        privateChatDisabled.SetActive(true);

                        playButton.SetActive(false);
                        playDisabled.SetActive(true);

                        visitButton.SetActive(false);
                        visitDisabled.SetActive(false);
                    }
                    else
                    {
                        privateChatButton.SetActive(false);
                        privateChatDisabled.SetActive(false);

                        playButton.SetActive(false);
                        playDisabled.SetActive(false);

                        visitButton.SetActive(false);
                        visitDisabled.SetActive(true);
                    }                    
                }
                else
                {
                    // Not blocked: profile, gift and block are live, and the friendship control
                    // offers add or remove depending on the friend list.
                    playButton.SetActive(true);

                    profileButton.SetActive(true);
                    profileDisabled.SetActive(false);

                    if (User.GetFriendList().Contains(playerID))
                    {
                        friendshipButton.SetActive(false);
                        friendshipDisabled.SetActive(false);

                        removeFriendshipButton.SetActive(true);
                        removeFriendshipDisabled.SetActive(false);
                    }
                    else
                    {
                        friendshipButton.SetActive(true);
                        friendshipDisabled.SetActive(false);

                        removeFriendshipButton.SetActive(false);
                        removeFriendshipDisabled.SetActive(false);
                    }

                    giftButton.SetActive(true);
                    giftDisabled.SetActive(false);

                    // A player already in the voted list gets the disabled vote control, so they
                    // cannot be voted for twice from this panel.
                    if (User.GetVotedList().Contains(playerID))
                    {
                        positiveVoteButton.SetActive(false);
                        positiveVoteDisabled.SetActive(true);
                    }
                    else
                    {
                        positiveVoteButton.SetActive(true);
                        positiveVoteDisabled.SetActive(false);
                    }                    

                    blockButton.SetActive(true);
                    unlockButton.SetActive(false);

                    // Same avatar rule as the blocked branch, but with the live buttons.
                    if (punAvatar != null) 
                    {
                        privateChatButton.SetActive(true);
                        privateChatDisabled.SetActive(false);

                        playButton.SetActive(true);
                        playDisabled.SetActive(false);

                        visitButton.SetActive(false);
                        visitDisabled.SetActive(false);
                    }
                    else
                    {
                        privateChatButton.SetActive(false);
                        privateChatDisabled.SetActive(false);

                        playButton.SetActive(false);
                        playDisabled.SetActive(false);

                        visitButton.SetActive(true);
                        visitDisabled.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Closes this panel when the user who left is the one shown; other ids are ignored.
    /// </summary>
    public void RemoveUser(int userID)
    {
        if (selectedPlayerID == userID)
        {
            // The panel is destroyed through its parent, so the whole container goes with it.
            Destroy(this.transform.parent.gameObject);
        }
    }

    void OnClosePressed()
    {
        Destroy(this.transform.parent.gameObject);
    }

#region General
    /// <summary>
    /// Sub-tab buttons hide the general tab and show one sub-tab; OnBackPressed reverses this.
    /// </summary>
    void OnViewProfilePressed()
    {
        generalTab.SetActive(false);
        profileTab.SetActive(true);
    }

    void OnAskFriendshipPressed()
    {
        generalTab.SetActive(false);
        friendshipTab.SetActive(true);
    }

    /// <summary>
    /// Only asks for confirmation; the removal itself runs in onYes when the pop-up answers with
    /// the token RemoveFriendship. The player name in the message is read from playerNameLabel.
    /// </summary>
    void OnRemoveFriendshipPressed()
    {
        Utils.showPopUp(this.gameObject, "Panel", "RemoveFriendship", Localization.instance.Get("Profile_Multiplayer_Remove_Friendship"), Localization.instance.Get("Profile_Multiplayer_Remove_Friendship_Message1") + " " + playerNameLabel.text + " " + Localization.instance.Get("Profile_Multiplayer_Remove_Friendship_Message2"), false, string.Empty, false, string.Empty, true, true, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
    }

    /// <summary>
    /// Hides the portrait, then builds the gift menu from Prefabs/Multiplayer/GiftMenu under the
    /// scene object named Panel; if no Panel exists it logs an error and returns.
    /// </summary>
    void OnMakeGiftPressed()
    {
        if (portraitManager != null)
        {
            portraitManager.gameObject.SetActive(false);
        }

        GameObject Panel = GameObject.Find("Panel");
        if (Panel == null)
        {
            Debug.LogError("Parent Panel not found!!! ");
            return;
        }

        // Any object already named GiftMenu is destroyed before a new one is created.
        GameObject popUp = GameObject.Find("GiftMenu");
        if (popUp != null)
        {
            Destroy(popUp);
        }
        popUp = (GameObject)Instantiate(Resources.Load("Prefabs/Multiplayer/GiftMenu"));
        popUp.transform.parent = Panel.transform;
        popUp.transform.localScale = new Vector3(1f, 1f, 1f);
        popUp.transform.localPosition = Vector3.zero;
        // This HUD is passed in together with the player's name, id and appearance;
        // OnGiftMenuClossed is the public method that shows the portrait again.
        popUp.GetComponentInChildren<GiftMenuHUD>().Initialize(this, playerNameLabel.text, selectedPlayerID, appareanceSet, skinColor, lipsColor, gender);
        NGUITools.AdjustDepth(popUp, 50);
    }

    public void OnGiftMenuClossed()
    {
        if (portraitManager != null)
        {
            portraitManager.gameObject.SetActive(true);
        }
    }

    void OnClothesPressed()
    {
        Utils.showPopUp(this.gameObject, "Panel", "GiftClothes", Localization.instance.Get("Profile_Multiplayer_Clothes"), "COMING SOON", false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
    }

    void OnFourniturePressed()
    {
        Utils.showPopUp(this.gameObject, "Panel", "GiftFourniture", Localization.instance.Get("Profile_Multiplayer_Fourniture"), "COMING SOON", false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
    }

    void OnFoodPressed()
    {
        Utils.showPopUp(this.gameObject, "Panel", "GiftFood", Localization.instance.Get("Profile_Multiplayer_Food"), "COMING SOON", false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
    }

    /// <summary>
    /// Sends the vote to the server and records it in the local voted list at once, without waiting
    /// for a reply, so later layouts for this player show the vote as disabled. The avatar, when
    /// present, is told as well by PUN id, and each vote adds 100 experience to the local user.
    /// </summary>
    void OnPositiveVotePressed()
    {
        Server.putAddVote(selectedPlayerID);

        User.GetVotedList().Add(selectedPlayerID);

        Utils.showPopUp(this.gameObject, "Panel", "PositiveVote", Localization.instance.Get("Profile_Multiplayer_Positive_Vote"), Localization.instance.Get("Profile_Multiplayer_Positive_Vote_Sent") + " " + playerNameLabel.text, false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);

        if (punAvatar != null)
        {
            punAvatar.SendVote(selectedPlayerPunID);
        }

        positiveVoteButton.SetActive(false);
        positiveVoteDisabled.SetActive(true);

        User.AddExperience(100, true);
    }

    void OnPrivateChatPressed()
    {
        if (punAvatar != null)
        {
            punAvatar.RequestPrivateChat(selectedPlayerPunID);
        }
    }

    /// <summary>
    /// Stores the chosen user id in PlayerPrefs under VisitUser, which persists across the scene
    /// load, then loads the House scene by name.
    /// </summary>
    void OnVisitPressed()
    {
        PlayerPrefs.SetInt("VisitUser", selectedPlayerID);
        Application.LoadLevel("House");
    }

    /// <summary>
    /// Only opens the block tab; the block itself happens in OnBlockUserPressed.
    /// </summary>
    void OnBlockPressed()
    {
        generalTab.SetActive(false);
        blockTab.SetActive(true);
    }

    /// <summary>
    /// Sends the block to the server and adds the id to the local blocked list at once, returns to
    /// the general tab, then sets the buttons to the same blocked layout SetPlayer would build, and
    /// finally closes any private chat with the player.
    /// </summary>
    void OnBlockUserPressed()
    {
        Server.putBlockUser(selectedPlayerID);

        User.GetBlockedList().Add(selectedPlayerID);

        Utils.showPopUp(this.gameObject, "Panel", "BlockUser", Localization.instance.Get("Profile_Multiplayer_Block"), Localization.instance.Get("Profile_Multiplayer_Block_Message") + " " + playerNameLabel.text, false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);

        OnBackPressed();

        profileButton.SetActive(false);
        profileDisabled.SetActive(true);
        if (User.GetFriendList().Contains(selectedPlayerID))
        {
            friendshipButton.SetActive(false);
            friendshipDisabled.SetActive(false);
            removeFriendshipButton.SetActive(false);
            removeFriendshipDisabled.SetActive(true);
        }
        else
        {
            friendshipButton.SetActive(false);
            friendshipDisabled.SetActive(true);
            removeFriendshipButton.SetActive(false);
            removeFriendshipDisabled.SetActive(false);
        }
        giftButton.SetActive(false);
        giftDisabled.SetActive(true);
        positiveVoteButton.SetActive(false);
        positiveVoteDisabled.SetActive(true);
        blockButton.SetActive(false);
        unlockButton.SetActive(true);

        privateChatButton.SetActive(false);
        privateChatDisabled.SetActive(true);

        if (punAvatar != null)
        {
            privateChatButton.SetActive(false);
            privateChatDisabled.SetActive(true);

            playButton.SetActive(false);
            playDisabled.SetActive(true);

            visitButton.SetActive(false);
            visitDisabled.SetActive(false);
        }
        else
        {
            privateChatButton.SetActive(false);
            privateChatDisabled.SetActive(false);

            playButton.SetActive(false);
            playDisabled.SetActive(false);

            visitButton.SetActive(false);
            visitDisabled.SetActive(true);
        }

        if (multiplayerManager != null)
        {
            multiplayerManager.ClosePrivateChat(selectedPlayerID);
        }
    }

    /// <summary>
    /// Reverse of OnBlockUserPressed: removes the id from the local blocked list at once and
    /// restores the unblocked layout, rechecking the friend and voted lists.
    /// </summary>
    void OnUnlockPressed()
    {
        Server.putUnblockUser(selectedPlayerID);

        User.GetBlockedList().Remove(selectedPlayerID);

        profileButton.SetActive(true);
        profileDisabled.SetActive(false);
        if (User.GetFriendList().Contains(selectedPlayerID))
        {
            friendshipButton.SetActive(false);
            friendshipDisabled.SetActive(false);
            removeFriendshipButton.SetActive(true);
            removeFriendshipDisabled.SetActive(false);
        }
        else
        {
            friendshipButton.SetActive(true);
            friendshipDisabled.SetActive(false);
            removeFriendshipButton.SetActive(false);
            removeFriendshipDisabled.SetActive(false);
        }
        giftButton.SetActive(true);
        giftDisabled.SetActive(false);
        if (User.GetVotedList().Contains(selectedPlayerID))
        {
            positiveVoteButton.SetActive(false);
            positiveVoteDisabled.SetActive(true);
        }
        else
        {
            positiveVoteButton.SetActive(true);
            positiveVoteDisabled.SetActive(false);
        }
        blockButton.SetActive(true);
        unlockButton.SetActive(false);

        if (punAvatar != null)
        {
            privateChatButton.SetActive(true);
            privateChatDisabled.SetActive(false);

            playButton.SetActive(true);
            playDisabled.SetActive(false);

            visitButton.SetActive(false);
            visitDisabled.SetActive(false);
        }
        else
        {
            privateChatButton.SetActive(false);
            privateChatDisabled.SetActive(false);

            playButton.SetActive(false);
            playDisabled.SetActive(false);

            visitButton.SetActive(true);
            visitDisabled.SetActive(false);
        }
    }

    void OnReportPressed()
    {
        generalTab.SetActive(false);
        reportTab.SetActive(true);
    }

    void OnPlayPressed()
    {
        generalTab.SetActive(false);
        playTab.SetActive(true);
    }
#endregion

    /// <summary>
    /// Shared exit from every sub-tab: hides all six sub-tabs and shows the general tab. The
    /// friendship tab calls it after a request, and the block and game actions call it too.
    /// </summary>
    public void OnBackPressed()
    {
        profileTab.SetActive(false);
        friendshipTab.SetActive(false);
        giftTab.SetActive(false);
        blockTab.SetActive(false);
        reportTab.SetActive(false);
        playTab.SetActive(false);

        generalTab.SetActive(true);
    }

    /// <summary>
    /// Public hook for when the shown player becomes a friend; ids of other players are ignored, so
    /// a result for someone else leaves this panel alone. A blocked player gets the remove control
    /// in its disabled form.
    /// </summary>
    public void EnableRemoveFriendButton(int playerID)
    {
        if (selectedPlayerID != playerID)
        {
            return;
        }

        if (User.GetBlockedList().Contains(playerID))
        {
            friendshipButton.SetActive(false);
            friendshipDisabled.SetActive(false);
            removeFriendshipButton.SetActive(false);
            removeFriendshipDisabled.SetActive(true);
        }
        else
        {
            friendshipButton.SetActive(false);
            friendshipDisabled.SetActive(false);
            removeFriendshipButton.SetActive(true);
            removeFriendshipDisabled.SetActive(false);
        }
    }

    /// <summary>
    /// Counterpart for a friendship that ended; onYes calls it after a removal. A blocked player
    /// sees add-friend disabled.
    /// </summary>
    public void EnableFriendButton(int playerID)
    {
        if (selectedPlayerID != playerID)
        {
            return;
        }

        if (User.GetBlockedList().Contains(playerID))
        {
            friendshipButton.SetActive(false);
            friendshipDisabled.SetActive(true);
            removeFriendshipButton.SetActive(false);
            removeFriendshipDisabled.SetActive(false);
        }
        else
        {
            friendshipButton.SetActive(true);
            friendshipDisabled.SetActive(false);
            removeFriendshipButton.SetActive(false);
            removeFriendshipDisabled.SetActive(false);
        }
    }

#region Play
    /// <summary>
    /// Sends a hang-man match request by PUN id, returns to the general tab and shows a pop-up
    /// naming the player.
    /// </summary>
    public void OnHangManPressed()
    {
        punAvatar.RequestHangManMatch(selectedPlayerPunID);
        OnBackPressed();
        Utils.showPopUp(this.gameObject, "Panel", "HangManRequest", Localization.instance.Get("Profile_Multiplayer_Play_HangMan"), Localization.instance.Get("Profile_Multiplayer_Play_Requested_Match") + " " + playerNameLabel.text, false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, false, Utils.PopUpAlign.CENTER);
    }

    /// <summary>
    /// Same as OnHangManPressed but for a guess-who match; here the pop-up opens before the tab
    /// switch.
    /// </summary>
    public void OnGuessWhoPressed()
    {
        punAvatar.RequestGuessWhoMatch(selectedPlayerPunID);
        Utils.showPopUp(this.gameObject, "Panel", "GuessWhoRequest", Localization.instance.Get("Profile_Multiplayer_Play_GuessWho"), Localization.instance.Get("Profile_Multiplayer_Play_Requested_Match") + " " + playerNameLabel.text, false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, false, Utils.PopUpAlign.CENTER);
        OnBackPressed();
    }
#endregion

#region PopUp
    /// <summary>
    /// Pop-up answer handler. token is cast to string, so a non-string token throws
    /// InvalidCastException and a null one a NullReferenceException. For RemoveFriendship it
    /// deletes the friend on the server, drops the id from the local friend list, tells the avatar
    /// and redraws the friendship buttons.
    /// </summary>
    public void onYes(object token)
    {
        if (((string)token).Equals("RemoveFriendship"))
        {
            Server.putDeleteFriend(selectedPlayerID);

            User.GetFriendList().Remove(selectedPlayerID);

            if (punAvatar != null)
            {
                punAvatar.RemoveFriendship(selectedPlayerPunID);
            }

            EnableFriendButton(selectedPlayerID);
        }
    }

    public void onNo(object token)
    {
        if (((string)token).Equals("RemoveFriendship"))
        {
        }
    }
#endregion

#region Events
    /// <summary>
    /// Server result handlers; the User lists were already updated when each request was sent. Only
    /// the unblock pair writes anything, to the Unity log.
    /// </summary>
    private void OnDeleteFriendSuccess(string result)
    {
    }

    private void OnDeleteFriendFailed(int errorCode, string result)
    {
    }

    private void OnBlockUserSuccess(string result)
    {
    }

    private void OnBlockUserFailed(int errorCode, string result)
    {
    }

    private void OnUnblockUserSuccess(string result)
    {
        Debug.Log("UnblockSuccess: " + result);
    }

    private void OnUnblockUserFailed(int errorCode, string result)
    {
        Debug.Log("UnblockFailed: " + errorCode + " - " + result);
    }
#endregion
}
