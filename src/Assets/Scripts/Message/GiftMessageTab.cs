/*
 * Runs the compose screen for sending a gift with a note to one player. Initialize must run first:
 * it stores the recipient and gift, shows the name, and fits the gift thumbnail into 250 by 190
 * without enlarging it, in the same way MessageEntry does. Sending builds a Message from the
 * stored values and the typed text, passes it to MessageManager, clears the input and closes the
 * tab through MobileHUD. Going back clears and closes the tab without sending.
 */
using UnityEngine;

public class GiftMessageTab : MonoBehaviour {

	public MobileHUD mobileHUD;

	public UILabel toLabel;
	public UIInput messageInput;
	public UILabel messageLabel;

	public UI2DSprite giftSprite;


	int userID;
	string userName;

	int assetID;
	string category;
	string assetSprite;

	public void Initialize(int userID, string userName, int assetID, string category, string assetSprite) {
		this.userID = userID;
		this.userName = userName;
		
		this.assetID = assetID;
		this.category = category;
		this.assetSprite = assetSprite;

		toLabel.text = userName;
		Sprite thumbSprite = null;
		// Clothes are found by assetID among the appearance sets; anything else loads assetSprite
		// as a Resources path.
		if (category == "clothes") {
			CharacterAppareanceSet[] thumbnails = Resources.LoadAll<CharacterAppareanceSet>("CharacterAppareances");
			thumbSprite = GetThumbnailSprite(thumbnails, assetID);
		}
		else {
			thumbSprite = Resources.Load<Sprite>(assetSprite);
		}
		if (thumbSprite != null) {
			giftSprite.sprite2D = thumbSprite;
			giftSprite.MakePixelPerfect();
			float maxRatioX = Mathf.Min(250f / giftSprite.width, 1f);
			float maxRatioY = Mathf.Min(190f / giftSprite.height, 1f);
			
			if (maxRatioX < maxRatioY) {
				giftSprite.width = Mathf.RoundToInt(giftSprite.width * maxRatioX);
				giftSprite.height = Mathf.RoundToInt(giftSprite.height * maxRatioX);
			}
			else {
				giftSprite.width = Mathf.RoundToInt(giftSprite.width * maxRatioY);
				giftSprite.height = Mathf.RoundToInt(giftSprite.height * maxRatioY);
			}
		}
	}

	void Awake() {
		messageLabel.text = Localization.instance.Get("Mobile_Write_Here");
	}

	void OnDisable() {

	}

	void OnBackPressed() {
		messageInput.value = string.Empty;
		
		mobileHUD.CloseGiftMessageTab();
	}

	void OnSendPressed() {
		// Empty text sends nothing and leaves the tab open.
		if (messageInput.value.Length < 1) {
			return;
		}

		Message message = new Message();
		message.senderId = User.GetPlayerID();
		message.senderName = User.GetPlayerName();
		message.destIdList.Add(userID);
		message.destNameList.Add(userName);
		message.body = messageInput.value;
		message.category = category;
		message.giftId = assetID;
		message.giftSprite = assetSprite;
		
		MessageManager.Instance.SendMessage(message);

		messageInput.value = string.Empty;
		
		mobileHUD.CloseGiftMessageTab();
	}

	public void ClearTab() {
		messageInput.value = string.Empty;
	}

	/// <summary>
	/// Same padded-prefix lookup as in MessageEntry: id 42 matches the first set whose name starts
	/// with "0042", and no match gives null.
	/// </summary>
	Sprite GetThumbnailSprite(CharacterAppareanceSet[] appareanceData, int id) {
		for (int i = 0; i < appareanceData.Length; i++) {
			if (appareanceData[i].name.StartsWith(id.ToString("0000"))) {
				return appareanceData[i].thumbnail;
			}
		}
		
		return null;
	}
}
