/*
 * Tutorial step that shows a centered info pop-up with the tokenized text of its first parameter,
 * hides the close sprite so only the "Siguiente" button remains, and finishes on that pop-up's yes
 * answer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialActionInfoPopUp : TutorialAction {
    public override void StartAction(IList parameters)
    {
        Debug.Log("<color=green>TutorialActionInfoPopUp Start Action</color>");

        string message = Utils.ParseTokenizedText((string)parameters[0]);

        GameObject popup = Utils.showPopUp(gameObject, "Panel", "InfoPopUp", "Información", message, false, string.Empty, false, string.Empty, true, false, "Siguiente", string.Empty, true, true, Utils.PopUpAlign.CENTER);
        GameObject close = GameObject.Find("sprite_close");
        close.SetActive(false);
    }
    
    public void onYes(string token)
	{
		// Matches the name the pop-up was created with.
		if(token == "InfoPopUp") 
			OnFinish();
	}
}
