/*
 * Lays out a map label once at start. It shows the localized text, colours the border, widens
 * background and border to the label width plus 50, and shifts the tag by half the growth. An
 * optional icon and a mirrored layout adjust positions further.
 */
using UnityEngine;

public class MapTag : MonoBehaviour {

    public string configText;
    public Color configColor;
    public bool configReversed;
    public GameObject configIcon;

    public UISprite background;
    public UISprite border;
    public UILabel label;
    public UISprite iconBackground;

	// Use this for initialization
	void Start () {

        label.text = Localization.instance.Get(configText);

        border.color = configColor;

        int originalWidth = background.width;
        background.width = label.width + 50;
        border.width = label.width + 50;

        // For example, an original width of 100 and a label width of 120 give a width of 170 and a
        // shift of 35 to the right.
        transform.localPosition = transform.localPosition +  new Vector3(0.5f * ( background.width - originalWidth), 0, 0);

        if (configIcon != null)
        {
            iconBackground.color = configColor;
            // Moving the icon back by the same amount cancels the parent's shift for it.
            iconBackground.transform.localPosition = iconBackground.transform.localPosition - new Vector3(0.5f * (background.width - originalWidth), 0, 0);

            iconBackground.gameObject.SetActive(true);
            configIcon.SetActive(true);

        }

        if (configReversed) {
            background.transform.localScale = new Vector3(-1, 1, 1);
            border.transform.localScale = new Vector3(-1, 1, 1);

            transform.localPosition = transform.localPosition - new Vector3(background.width - 12, 0, 0);
        }
	}
}
