/*
 * Init, called by Utils.showPopUp, stores the listener and the token and shows or hides each part.
 * Every answer goes through Answer, which messages the listener and then destroys the popup.
 */
using UnityEngine;

// The popup made by Utils.showPopUp: its buttons send onYes(token) / onNo(token) to the listener, then it closes;
// one shown with no button closes, as its close button does, when its background is clicked.
public class PopUp : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UISprite icon;
	public UI2DSprite image;
	public GameObject background;
	public GameObject closeButton;
	public GameObject yesButton;
	public GameObject noButton;
	public UILabel yesLabel;
	public UILabel noLabel;

	private GameObject listener;
	private string token;

	public void Init(GameObject listener, string token, string title, string message, bool showIcon, string iconSprite, bool showImage, string imagePath,
		bool showYes, bool showNo, string yesText, string noText, bool showClose, bool showBackground, Utils.PopUpAlign align)
	{
		this.listener = listener;
		this.token = token;

		titleLabel.text = title;
		messageLabel.text = message;
		// Any alignment other than LEFT or RIGHT centres the message.
		messageLabel.pivot = align == Utils.PopUpAlign.LEFT ? UIWidget.Pivot.Left : (align == Utils.PopUpAlign.RIGHT ? UIWidget.Pivot.Right : UIWidget.Pivot.Center);

		icon.gameObject.SetActive(showIcon);
		if (showIcon) icon.spriteName = iconSprite;
		image.gameObject.SetActive(showImage);
		if (showImage) image.sprite2D = Resources.Load<Sprite>(imagePath);

		yesButton.SetActive(showYes);
		// An empty or null button text falls back to the localized "Popup_Accept" or
		// "Popup_Cancel".
		yesLabel.text = string.IsNullOrEmpty(yesText) ? Localization.instance.Get("Popup_Accept") : yesText;
		noButton.SetActive(showNo);
		noLabel.text = string.IsNullOrEmpty(noText) ? Localization.instance.Get("Popup_Cancel") : noText;
		closeButton.SetActive(showClose);
		background.SetActive(showBackground);
	}

	public void OnYes()
	{
		Answer("onYes");
	}

	public void OnNo()
	{
		Answer("onNo");
	}

	public void OnBackground()
	{
		// A background click counts as "no" only when no button is shown at all; otherwise it is
		// ignored.
		if (!yesButton.activeSelf && !noButton.activeSelf && !closeButton.activeSelf) OnNo();
	}

	private void Answer(string message)
	{
		// The token lets one listener tell its popups apart; with a null listener the popup still
		// closes.
		if (listener != null) listener.SendMessage(message, token, SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
