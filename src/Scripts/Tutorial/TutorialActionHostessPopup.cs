/*
 * Shows a centered hostess popup with token-substituted text from parameters[0] and hides its
 * close sprite. The step finishes only when onYes receives the "HostessPopUp" token.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialActionHostessPopup : TutorialAction
{
	public override void StartAction(IList parameters)
	{
		Debug.Log("<color=green>TutorialActionHostessPopup Start Action</color>");
		
		string message = Utils.ParseTokenizedText((string)parameters[0]);
		
		GameObject popup = Utils.showPopUp(gameObject, "Panel", "HostessPopUp", "Anfitriona", message, false, string.Empty, true, "Sprites/PopUpImages/popup_anfitriona", true, false, "Siguiente", string.Empty, true, true, Utils.PopUpAlign.CENTER);
		GameObject close = GameObject.Find("sprite_close");
		close.SetActive(false);
	}
	
	public void onYes(string token)
	{
		// Tokens from other popups are ignored.
		if(token == "HostessPopUp")
			OnFinish();
	}
}
