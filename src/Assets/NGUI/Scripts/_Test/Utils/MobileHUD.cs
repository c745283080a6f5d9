/*
 * Switches between the HUD's tabs: messages, gallery, ranking and camera, plus the new-message and
 * gift panels inside messages. Pressing an open tab's button closes it and shows the managed HUD
 * elements again. Otherwise the managed HUD and the competing tabs are hidden first. The camera
 * hides the whole general tab and the coin counter, which CloseCameraTab and ShowAlbum bring back.
 * messagesTable is toggled apart from messagesTab, so a sub-panel can replace the list while the
 * messages tab stays open.
 */
using UnityEngine;

public class MobileHUD : MonoBehaviour 
{
    public UITable messagesTable;

    public GameObject generalTab;

    public MessagesTab messagesTab;

    public NewMessageTab newMessageTab;

    public GiftMessageTab giftMessageTab;

    public CameraTab cameraTab;

    public GalleryTab galleryTab;

    public ImageTab imageTab;

    public RankingTab rankingTab;

    private ShowHideHUD coinsCount;

	// Use this for initialization
	void Start () {
        // The coin counter is found by name. If it is absent, coinsCount stays null and every Show
        // or Hide on it is skipped.
        GameObject goCoinsCount = GameObject.Find("CoinsCount");
        if (goCoinsCount != null)
        {
            coinsCount = goCoinsCount.GetComponent<ShowHideHUD>();
        }
	}

    void OnClosePressed()
    {
        HUDManager.Instance.ShowManagedHUDElements(true);

        // Destroy self HUD
        Destroy(transform.parent.parent.gameObject);
    }

    void OnCameraPressed()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);

        HUDManager.Instance.ShowManagedHUDElements(false);
        if (coinsCount != null) coinsCount.Hide();

        generalTab.SetActive(false);

        messagesTab.gameObject.SetActive(false);
        rankingTab.gameObject.SetActive(false);
        newMessageTab.gameObject.SetActive(false);

        galleryTab.gameObject.SetActive(false);
        
        imageTab.gameObject.SetActive(false);
        cameraTab.gameObject.SetActive(true);
    }

    void OnGalleryPressed()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);

        if (galleryTab.gameObject.GetActive())
        {
            galleryTab.gameObject.SetActive(false);

            HUDManager.Instance.ShowManagedHUDElements(true);

            // The image tab is closed along with the gallery.
            if (imageTab.gameObject.GetActive())
            {
                imageTab.gameObject.SetActive(false);
            }
        }
        else
        {
            HUDManager.Instance.ShowManagedHUDElements(false);

            messagesTab.gameObject.SetActive(false);
            newMessageTab.gameObject.SetActive(false);
            rankingTab.gameObject.SetActive(false);

            galleryTab.gameObject.SetActive(true);
        }
    }

    void OnMessagesPressed()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);

        if (messagesTab.gameObject.GetActive())
        {
            messagesTab.gameObject.SetActive(false);

            HUDManager.Instance.ShowManagedHUDElements(true);

            if (newMessageTab.gameObject.GetActive())
            {
                // The draft is cleared before hiding, so reopening starts with an empty message.
                newMessageTab.ClearTab();
                newMessageTab.gameObject.SetActive(false);
            }
        }
        else
        {
            HUDManager.Instance.ShowManagedHUDElements(false);

            galleryTab.gameObject.SetActive(false);

            imageTab.gameObject.SetActive(false);

            rankingTab.gameObject.SetActive(false);

            messagesTab.gameObject.SetActive(true);
            // The table is shown again because SendGift or the ranking tab may have left it
            // hidden.
            messagesTable.gameObject.SetActive(true);
        }
    }

    void OnRankingPressed()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);

        if (rankingTab.gameObject.GetActive())
        {
            rankingTab.gameObject.SetActive(false);
            HUDManager.Instance.ShowManagedHUDElements(true);
        }
        else
        {
            HUDManager.Instance.ShowManagedHUDElements(false);

            galleryTab.gameObject.SetActive(false);
            imageTab.gameObject.SetActive(false);
            messagesTab.gameObject.SetActive(false);

            // The table is hidden as well; opening messages shows it again.
            messagesTable.gameObject.SetActive(false);

            rankingTab.gameObject.SetActive(true);
        }
    }

    public void CloseCameraTab()
    {
        cameraTab.gameObject.SetActive(false);

        if (coinsCount != null) coinsCount.Show();

        generalTab.SetActive(true);

        HUDManager.Instance.ShowManagedHUDElements(true);
    }

    public void ShowAlbum(int startingNumber)
    {
        cameraTab.gameObject.SetActive(false);

        if (coinsCount != null) coinsCount.Show();

        generalTab.SetActive(true);

        galleryTab.gameObject.SetActive(true);

        // Returns from the camera straight into the gallery view.
        galleryTab.ShowGalleryEntry(null);
    }

    public void CloseNewMessageTab()
    {
        newMessageTab.gameObject.SetActive(false);
        messagesTable.gameObject.SetActive(true);
    }

    public void CloseGiftMessageTab()
    {
        giftMessageTab.gameObject.SetActive(false);
        messagesTable.gameObject.SetActive(true);
        // The refresh comes after the table is active, since RefreshMessagesList does nothing
        // while it is hidden.
        messagesTab.RefreshMessagesList();
    }

    /// <summary>
    /// Opens the messages tab with its list hidden and the gift panel in its place, set up for the
    /// given user and asset. Any open draft is cleared first.
    /// </summary>
    public void SendGift(int userID, string userName, int assetID, string category, string assetSprite)
    {
        galleryTab.gameObject.SetActive(false);
        imageTab.gameObject.SetActive(false);

        if (newMessageTab.gameObject.GetActive())
        {
            newMessageTab.ClearTab();
            newMessageTab.gameObject.SetActive(false);
        }

        messagesTab.gameObject.SetActive(true);
        messagesTable.gameObject.SetActive(false);

        giftMessageTab.gameObject.SetActive(true);

        giftMessageTab.Initialize(userID, userName, assetID, category, assetSprite);
    }

}
