/*
 * Removes its own object when either popup answer arrives, and after a scene load shows a moving
 * achievement popup followed by a completion popup.
 */
using UnityEngine;

public class MoveInTransition : MonoBehaviour {

	// Use this for initialization
	void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void onYes() {
        DestroyImmediate (gameObject);
    }

    public void onNo() {
        DestroyImmediate (gameObject);
    }

    /// <summary>
    /// Unity sends this message after a scene finishes loading.
    /// </summary>
    void OnLevelWasLoaded()
    {
		Utils.ShowAchievementPopup("Achievement_Title", "Achievement_Subtitle_Moving", string.Empty);

		Utils.showPopUp (this.gameObject, "Panel", string.Empty, Localization.instance.Get ("MoveIn_CompletedTitle"), Localization.instance.Get ("MoveIn_CompletedText"), false, string.Empty, false, string.Empty, true, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
    }
}
