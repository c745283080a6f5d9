/*
 * Popup list of Facebook and game friends with select-all, send and close buttons. Init plays a
 * sound and can store a listener and relabel both action buttons.
 */
using UnityEngine;

public class FriendList : MonoBehaviour {
	public GameObject[] facebook_friends;
	public GameObject[] game_friends;
	public UILabel facebook_button_label;
	public UILabel game_button_label;
	
	GameObject listener;

	
//	Prepare panel parameters

	public void Init(GameObject listener = null, string buttonLabel = null) {
		AudioManager.Instance.PlayFX("fx_drag", 0.8f); 	
		
		// Null arguments keep the current listener and button labels.
		if(listener != null) {
			this.listener = listener;
		}

		if(buttonLabel != null) {
			facebook_button_label.text = buttonLabel;
			game_button_label.text = buttonLabel;
		}		
	}
	
//	Button methods
//	Select all profiles of the list	
    public void SelectAll_facebook() {
		AudioManager.Instance.PlayFX("fx_button", 0.8f); 	
        foreach(GameObject friend in facebook_friends) {			
			// Select, not SwitchSelection, so entries that are already selected stay selected.
			friend.GetComponent<FriendListEntry>().Select();			
        }
    }
    public void SelectAll_game() {
		AudioManager.Instance.PlayFX("fx_button", 0.8f); 	
        foreach(GameObject friend in game_friends) {			
			friend.GetComponent<FriendListEntry>().Select();			
        }
    }
	
	public void Send() {
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		// Sending only shows a coming-soon popup.
		Utils.showPopUp(this.gameObject, "Panel", "Send", "Send Invitation", "Coming Soon", false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
	}

	public void Close() {
		AudioManager.Instance.PlayFX("fx_drag", 0.8f); 	
		// Destroys the whole list object at once.
		DestroyImmediate(this.gameObject);
	}
}
