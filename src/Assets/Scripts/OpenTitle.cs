using UnityEngine;

// The title card (Resources "Prefabs/OpenTitle"): shows an icon and a localized title for a while, then tells its
// listener OnFinish and closes.
public class OpenTitle : MonoBehaviour
{
	public UISprite icon;
	public UILabel titleLabel;
	public float showTime = 2.5f;

	private GameObject listener;

	public void Init(GameObject listener, string iconName, string title)
	{
		this.listener = listener;
		icon.spriteName = iconName;
		titleLabel.text = Localization.instance.Get(title);
		Invoke("Close", showTime);
	}

	void Close()
	{
		if (listener != null) listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
