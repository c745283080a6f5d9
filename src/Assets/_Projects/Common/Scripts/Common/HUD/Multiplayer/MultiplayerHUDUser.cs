/*
 * Shows one user's name label and handles a talking call.
 */
using UnityEngine;

public class MultiplayerHUDUser : MonoBehaviour {
    public UILabel userNameLabel;
    public UISprite talkIcon;

	
	void Awake() {
	
	}

	void Start() {
	
	}
	
	void Update() {
	
	}

	public void SetData(string userName) {
		// Names over 8 characters become their first 6 plus "...".
		if(userName.Length > 8)
			userName = userName.Substring(0, 6) + "...";
		userNameLabel.text = userName;
	}

	public void SetTalking() {
		// Each call restarts the 0.3-second delay before SetNotTalking runs.
		CancelInvoke();
		Invoke("SetNotTalking", 0.3f);
    }

    void SetNotTalking() {
    }
}
