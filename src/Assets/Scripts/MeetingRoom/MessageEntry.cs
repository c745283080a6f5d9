/*
 * Renders one message in the messages list as a row that switches between a collapsed preview and
 * an expanded view, which is either a plain-text panel or a gift panel. MessagesTab calls
 * Initialize first, which fills the labels, icons, buttons and gift thumbnail from the Message.
 * The press handlers then expand or collapse the row, ask MessagesTab to lay out the table again,
 * and pass delete, reply, accept and reject back to MessagesTab. Expanding an unread message marks
 * it read locally, switches its labels to the read font and posts the read state to Server, whose
 * result events are only logged.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using MiniJSON;

public class MessageEntry : MonoBehaviour {

	public GameObject sentIcon;
	public GameObject receivedIcon;
	public GameObject giftIcon;

	public PortraitManager portraitManager;

	public GameObject closedMessage;
	public UILabel closedPlayerLabel;
	public UILabel closedMessageLabel;
	
	public GameObject openMessage;
	public UILabel openPlayerLabel;
	public UILabel openMessageLabel;
	
	public GameObject giftMessage;
	public UILabel giftPlayerLabel;
	public UILabel giftTitleLabel;
	public UILabel giftMessageLabel;
	public UI2DSprite giftSprite;

	public GameObject footer;
	public GameObject giftFooter;
  	public GameObject replyButton;
	public GameObject deleteButton;
	public GameObject giftDeleteButton;
	public GameObject rejectButton;
	public GameObject acceptButton;

	/// <summary>
	/// Font put on all seven labels once the message is read, both in Initialize and in
	/// MarkAsReaded.
	/// </summary>
	public Font readedFont;

	/// <summary>
	/// Set by Initialize; every press handler uses it, so Initialize must run before any button is
	/// pressed.
	/// </summary>
	MessagesTab messagesTab;

	Message message;
	public Message Message {
		get { return message; }
	}

	public void Initialize(MessagesTab messagesTab, Message message) {
		this.messagesTab = messagesTab;
		this.message = message;

		// Previews longer than 50 characters keep the first 48 and add an ellipsis: a 60-character
		// body becomes 51 characters, while a 50-character body is shown unchanged.
		if (message.body.Length > 50) {
			closedMessageLabel.text = message.body.Substring(0, 48) + "...";
		}
		else {
			closedMessageLabel.text = message.body;
		}
		openMessageLabel.text = message.body;
		giftMessageLabel.text = message.body;

		// For gifts the preview text is replaced by a localized sent or received line, so the
		// truncated body is kept only for ordinary messages.
		if (message.giftMessage) {
			receivedIcon.SetActive(false);
			sentIcon.SetActive(false);
			giftIcon.SetActive(true);
			closedMessageLabel.text = Localization.instance.Get("Mobile_Gift_Received");
			// A gift the local player sent names its first recipient, so destNameList needs at
			// least one entry; only the sender gets delete, and only the receiver gets accept and
			// reject.
			if (message.senderId == User.GetPlayerID()) {
				closedPlayerLabel.text = message.destNameList[0];
				giftPlayerLabel.text = message.destNameList[0];
				closedMessageLabel.text = Localization.instance.Get("Mobile_Gift_Sended");
				giftTitleLabel.text = Localization.instance.Get("Mobile_Gift_Sended");
				giftDeleteButton.SetActive(true);
				rejectButton.SetActive(false);
				acceptButton.SetActive(false);
			}
			else {
				closedPlayerLabel.text = message.senderName;
				giftPlayerLabel.text = message.senderName;
				giftTitleLabel.text = Localization.instance.Get("Mobile_Gift_Received");
				giftDeleteButton.SetActive(false);
				rejectButton.SetActive(true);
				acceptButton.SetActive(true);
			}
			
			// Unread gifts tint the preview with the gift title color; MarkAsReaded later sets it
			// to the open label color.
			if (!message.readed) {
				closedMessageLabel.color = giftTitleLabel.color;
			}
			
		 	Sprite thumbSprite = null;
			// Clothes gifts are looked up by giftId among the appearance sets; other categories
			// load giftSprite as a Resources path.
			if (message.category == "clothes") {
				CharacterAppareanceSet[] thumbnails = Resources.LoadAll<CharacterAppareanceSet>("CharacterAppareances");
				thumbSprite = GetThumbnailSprite(thumbnails, message.giftId);
			}
			else {
				thumbSprite = Resources.Load<Sprite>(message.giftSprite);
			}
			if (thumbSprite != null) {
				giftSprite.sprite2D = thumbSprite;
				giftSprite.MakePixelPerfect();
				// Both ratios are capped at 1, so the sprite only ever shrinks, and the smaller
				// ratio is applied to both sides to fit 250 by 190 while keeping the aspect ratio:
				// a 500 by 190 sprite gives 0.5 and 1, and becomes 250 by 95.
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
		else if (message.senderId == User.GetPlayerID()) {
			receivedIcon.SetActive(false);
			sentIcon.SetActive(true);
			giftIcon.SetActive(false);
			closedPlayerLabel.text = String.Join(", ", message.destNameList.ToArray());
			openPlayerLabel.text = String.Join(", ", message.destNameList.ToArray());
			replyButton.SetActive(false);
		}
		else {
			receivedIcon.SetActive(true);
			sentIcon.SetActive(false);
			giftIcon.SetActive(false);
			closedPlayerLabel.text = message.senderName;
			openPlayerLabel.text = message.senderName;
		}

		if (message.readed) {
			closedPlayerLabel.trueTypeFont = readedFont;
			closedMessageLabel.trueTypeFont = readedFont;
			openPlayerLabel.trueTypeFont = readedFont;
			openMessageLabel.trueTypeFont = readedFont;
			giftPlayerLabel.trueTypeFont = readedFont;
			giftTitleLabel.trueTypeFont = readedFont;
			giftMessageLabel.trueTypeFont = readedFont;
		}

		// The portrait always shows the sender's appearance, even for messages the player sent.
		portraitManager.SetAppareance(message.senderAppareance, message.senderGender, "Mask");
	}

	void OnOpenPressed () {
		// Each footer is placed just under the bottom of its label (label y minus label height),
		// so the buttons follow the full body text.
		Vector3 footerPosition = footer.transform.localPosition;
		footerPosition.y = openMessageLabel.transform.localPosition.y - openMessageLabel.height;
		footer.transform.localPosition = footerPosition;

		Vector3 giftFooterPosition = giftFooter.transform.localPosition;
		giftFooterPosition.y = giftMessageLabel.transform.localPosition.y - giftMessageLabel.height;
		giftFooter.transform.localPosition = giftFooterPosition;

		closedMessage.SetActive(false);
		if (message.giftMessage) {
			giftMessage.SetActive(true);
		} else {
			openMessage.SetActive(true);
		}
		
		// Called after the panels switch so the table lays the rows out again at their new
		// heights.
		messagesTab.RepositionTable();

		// The read state is posted only the first time an unread message is opened.
		if (!message.readed) {
			MarkAsReaded();
		}
	}

	void MarkAsReaded() {
		message.readed = true;
		closedPlayerLabel.trueTypeFont = readedFont;
		closedMessageLabel.trueTypeFont = readedFont;
		openPlayerLabel.trueTypeFont = readedFont;
		openMessageLabel.trueTypeFont = readedFont;
		giftPlayerLabel.trueTypeFont = readedFont;
		giftTitleLabel.trueTypeFont = readedFont;
		giftMessageLabel.trueTypeFont = readedFont;
		if (message.giftMessage) {
			this.closedMessageLabel.color = openMessageLabel.color;
		}

		// The reply arrives through Server's events, which this entry only logs.
		Server.postMessageRead(message.messageId);
	}

	void OnClosePressed () {
		openMessage.SetActive(false);
		giftMessage.SetActive(false);
		closedMessage.SetActive(true);

		messagesTab.RepositionTable();
	}

	void OnDeletePressed() {
		messagesTab.OnDeletePressed(this);
	}

	void OnReplyPressed () {
		messagesTab.OnReplyPressed(message);
	}

	void OnRejectPressed() {
		messagesTab.OnRejectGiftPressed(this);
	}

	void OnAcceptPressed() {
		messagesTab.OnAcceptGiftPressed(this);
	}

	void OnEnable() {
		// These events are shared, so every enabled entry logs each read result, not just its own;
		// unsubscribing on disable stops inactive or destroyed entries from receiving them.
		Server.postMessageReadSuccess += OnMessageReadSuccess;
		Server.postMessageReadFailed += OnMessageReadFailed;
	}
	
	void OnDisable() {
		Server.postMessageReadSuccess -= OnMessageReadSuccess;
		Server.postMessageReadFailed -= OnMessageReadFailed;
	}
	
	public void OnMessageReadSuccess(string result) {
		Debug.Log("MessageRead success");
	}
	
	public void OnMessageReadFailed(int errorCode, string result) {
		Debug.Log("MessageRead " + errorCode + " - " + result);
	}
	
	/// <summary>
	/// Returns the first set whose name starts with the id padded to at least four digits, so 7
	/// looks for "0007" and 12345 for "12345"; returns null when none matches, which leaves the
	/// gift sprite unchanged.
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
