using UnityEngine;

public class MessageBoardScene : MonoBehaviour {

	public GameObject veil;

	MobileHUD m;

	void Start() {
		MessageManager.Instance.CheckMessages();

		var mobilePanel = HUDManager.Instance.ShowMobilePanel();
		m = mobilePanel.GetComponentInChildren<MobileHUD>();

		Invoke("HideTabs", 0.1f);
	}

	public void HideTabs() {
		m.generalTab.SetActive(false);
		m.messagesTab.gameObject.SetActive(true);
		m.newMessageTab.gameObject.SetActive(false);
		m.giftMessageTab.gameObject.SetActive(false);
		m.cameraTab.gameObject.SetActive(false);
		m.galleryTab.gameObject.SetActive(false);
		m.imageTab.gameObject.SetActive(false);
		veil.SetActive(false);
	}

	public void OnBackPressed()
	{
		Application.LoadLevel("House");
	}	
}
