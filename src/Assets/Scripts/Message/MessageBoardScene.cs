/*
 * Opens the message board: it fetches messages, shows the mobile panel and, shortly after, leaves
 * only the messages tab visible and hides the veil.
 */
using UnityEngine;

public class MessageBoardScene : MonoBehaviour {

	public GameObject veil;

	MobileHUD mobileHUD;

	void Start() {
		MessageManager.Instance.CheckMessages();

		var mobilePanel = HUDManager.Instance.ShowMobilePanel();
		mobileHUD = mobilePanel.GetComponentInChildren<MobileHUD>();

		// Invoke calls HideTabs by name after 0.1 s, so renaming that method breaks this call.
		Invoke("HideTabs", 0.1f);
	}

	public void HideTabs() {
		mobileHUD.generalTab.SetActive(false);
		mobileHUD.messagesTab.gameObject.SetActive(true);
		mobileHUD.newMessageTab.gameObject.SetActive(false);
		mobileHUD.giftMessageTab.gameObject.SetActive(false);
		mobileHUD.cameraTab.gameObject.SetActive(false);
		mobileHUD.galleryTab.gameObject.SetActive(false);
		mobileHUD.imageTab.gameObject.SetActive(false);
		veil.SetActive(false);
	}

	public void OnBackPressed()
	{
		Application.LoadLevel("House");
	}	
}
