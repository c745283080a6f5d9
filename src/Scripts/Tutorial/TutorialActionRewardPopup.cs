/*
 * Sets previous stars to 3, shows the reward popup and hides its close sprite when one is found.
 * The step finishes when onYes receives the "Reward" token.
 */
using UnityEngine;
using System.Collections;

public class TutorialActionRewardPopup : TutorialAction
{
    public override void StartAction(IList parameters)
    {
        Debug.Log("<color=green>TutorialActionRewardPopup Start Action</color>");

		User.SetPreviousStars(3);
        
		Utils.showRewardPopUp(gameObject, "Panel", "Reward", "Regalos", "¡Enhorabuena! acabas de conseguir:", "Sprites/Avatar/Thumbs/Torso/tshirt_thumb_skull");
        GameObject close = GameObject.Find("sprite_close");
        // Skipped when no active sprite_close object exists.
        if(close != null) 
		{
        	close.SetActive(false);
		}
    }
	
	public void onYes(string token)
	{
		if(token == "Reward") 
			OnFinish();
	}
}
