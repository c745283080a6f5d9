/*
 * A selectable friend row. Each press flips between the selected and unselected looks, changing
 * the icon, button colour and label colour together, and SetSelected forces one state or the
 * other.
 */
using UnityEngine;

public class MobileFriendEntry : MonoBehaviour {

    public PortraitManager portrait;

    public UILabel playerLabel;

    public UIButtonColor buttonColor;

    public GameObject selectedIcon;

    /// <summary>
    /// PlayerId is set from outside and never read here; it identifies whom the row stands for.
    /// </summary>
    private int playerId;

    public Color selectedColor;
    public Color selectedLabelColor;

    private Color unselectedColor;
    private Color unselectedLabelColor;
    
    private bool selected;

    public int PlayerId
    {
        get { return playerId; }
        set { playerId = value; }
    }

    public bool Selected
    {
        get { return selected; }
    }

    // Use this for initialization
    public void Awake ()
    {
	    // Initial
        unselectedColor = buttonColor.defaultColor;
        // The unselected colours are whatever the button and label show at Awake, so the prefab
        // must start unselected or the "unselected" look would be the selected one.
        unselectedLabelColor = playerLabel.color;
	}

    void OnPlayerPressed()
    {
        // This toggles the same four values that SetSelected sets, keeping the flag and the
        // visuals in step.
        if (selected)
        {
            selected = false;
            selectedIcon.SetActive(false);
            buttonColor.defaultColor = unselectedColor;
            playerLabel.color = unselectedLabelColor;
        }
        else
        {
            selected = true;
            selectedIcon.SetActive(true);
            buttonColor.defaultColor = selectedColor;
            playerLabel.color = selectedLabelColor;
        }
    }

    public void SetSelected(bool selected)
    {
        if (selected)
        {
            this.selected = true;
            selectedIcon.SetActive(true);
            buttonColor.defaultColor = selectedColor;
            playerLabel.color = selectedLabelColor;
        }
        else
        {
            this.selected = false;
            selectedIcon.SetActive(false);
            buttonColor.defaultColor = unselectedColor;
            playerLabel.color = unselectedLabelColor;
        }
    }
}
