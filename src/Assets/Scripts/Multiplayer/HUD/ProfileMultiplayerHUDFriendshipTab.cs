/*
 * Friendship request tab. SetInfo stores the target PUN id and resets the prompt label, and the
 * request button sends the typed message through the avatar before returning the HUD to its
 * general tab. Initialize must run first so the HUD reference is set.
 */
using UnityEngine;

public class ProfileMultiplayerHUDFriendshipTab : MonoBehaviour
{
    public UILabel messageLabel;
    public UIInput messageInput;

    private ProfileMultiplayerHUD profileMultiplayerHUD;
    private PUNAvatar punAvatar;
    private int selectedPlayerPunID;

    public void Initialize(ProfileMultiplayerHUD profileMultiplayerHUD, PUNAvatar punAvatar)
    {
        this.profileMultiplayerHUD = profileMultiplayerHUD;
        this.punAvatar = punAvatar;
    }

    public void SetInfo(int playerPunID)
    {
        selectedPlayerPunID = playerPunID;
        messageLabel.text = Localization.instance.Get("Profile_Multiplayer_Write_Here");
    }

    /// <summary>
    /// Returns to the general tab whether or not a request went out; with no avatar nothing is
    /// sent.
    /// </summary>
    public void OnRequestPressed()
    {
        if (punAvatar != null)
        {
            punAvatar.RequestFriendship(selectedPlayerPunID, messageInput.value);
        }
        else
        {
        }        
        profileMultiplayerHUD.OnBackPressed();
    }
}
