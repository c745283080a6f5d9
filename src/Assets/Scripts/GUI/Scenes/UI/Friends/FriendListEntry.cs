/*
 * A selectable row in the friend list; selecting or unselecting it changes the background
 * visibility and the label colour together.
 */
using UnityEngine;

public class FriendListEntry : MonoBehaviour {
	public UISprite gameUser_icon;
	public UISprite background;
	public UILabel name_label;	
	/// <summary>
	/// Changed only by Select and Unselect; SwitchSelection relies on it.
	/// </summary>
	bool selected = false;	
	
	public void Init(int userType, int userIndex) {		
		// The icon cycles through four sprites: user index 6 gives 6 % 4 = 2, so
		// "hud_player_fake_02".
		int spriteIndex = userIndex % 4;
		if(userType==0)	//	Game User
		{
			gameUser_icon.spriteName = "hud_player_fake_0"+spriteIndex;
		}
		else if(userType==1) //	Facebook User
		{
			gameUser_icon.spriteName = "hud_facebookplayer_fake_0"+spriteIndex;
		}
		else
		{
			Debug.Log("INVALID USER");
		}
		this.name_label.text = "Usuario "+userIndex;		
	}

	public void SwitchSelection() {
		if(selected) {
			Unselect();
		} else {
			Select();
		}
	}

	public void Select() {
		NGUITools.SetActive(this.background.gameObject, true);
		this.name_label.color = new Color32(255, 255, 255, 255);
		selected = true;
	}
	
	public void Unselect() {
		NGUITools.SetActive(this.background.gameObject, false);
		this.name_label.color = new Color32(102, 102, 75, 255);
		selected = false;
	}
}
