/*
 * Report tab: SetInfo resets the prompt label, and the report button opens a pop-up named
 * ReportUser whose body ends with the typed message.
 */
using UnityEngine;

public class ProfileMultiplayerHUDReportTab : MonoBehaviour
{
    public UILabel messageLabel;
    public UIInput messageInput;

    public void SetInfo(int playerPunID)
    {
        messageLabel.text = Localization.instance.Get("Profile_Multiplayer_Write_Here");
    }

    public void OnReportPressed()
    {
        Utils.showPopUp(this.gameObject, "Panel", "ReportUser", Localization.instance.Get("Profile_Multiplayer_Report"), "COMING SOON" + "\n\n" + messageInput.value, false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
    }
}
