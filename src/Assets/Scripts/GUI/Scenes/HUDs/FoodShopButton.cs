/*
 * Opens the food shop fridge when a left click hits this object's 2D collider first and no UI
 * element is hovered, after playing a button sound and hiding the coin counter HUD element.
 */
using UnityEngine;
using System.Collections.Generic;

public class FoodShopButton : MonoBehaviour {
	
	void Update() {
		if((UICamera.hoveredObject == null) && Input.GetMouseButtonDown(0)) 
		{
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Collider2D[] cols = Physics2D.OverlapPointAll(new Vector2(worldPos.x,worldPos.y));
			if(cols.Length>0 && cols[0].gameObject==this.gameObject)
			{				
				AudioManager.Instance.PlayFX("fx_button", 0.8f);
				HUDManager.Instance.ShowManagedHUDElements(false, new List<ShowHideHUD>{GameObject.Find("CoinsCount").GetComponentInChildren<ShowHideHUD>()});
				HUDManager.Instance.ShowFoodShopFridge();
			}
		}	
	}
}
