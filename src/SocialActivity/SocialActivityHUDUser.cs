/*
 * Shows one user's name, portrait and talk icon on the HUD, with the icon hidden again 0.3 seconds
 * after the last SetTalking call.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocialActivityHUDUser : MonoBehaviour {

	public PortraitManager portraitManager;
	public UILabel userNameLabel;
	public UISprite talkIcon;

	void Awake() {
	
	}

	void Start () {
	}

	void Update () {
	}

	public void SetData(string userName, List<int> appearanceSet, Gender gender) {
		// A ten-letter name becomes its first six letters plus "...".
		if(userName.Length > 8) {
			userName = userName.Substring(0, 6) + "...";
		}
		userNameLabel.text = userName;

		portraitManager.SetAppareance(appearanceSet, gender, "HUD");
	}

	public void SetTalking() {
		// Cancels any pending hide, so repeated calls keep the icon shown.
		CancelInvoke();
		talkIcon.gameObject.SetActive(true);
		Invoke("SetNotTalking", 0.3f);
	}

	private void SetNotTalking() {
		talkIcon.gameObject.SetActive(false);
	}
}
