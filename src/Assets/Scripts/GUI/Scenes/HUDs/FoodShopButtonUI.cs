/*
 * Clicking plays a button sound and has the HUD manager instantiate the food menu prefab.
 */
using UnityEngine;

public class FoodShopButtonUI : MonoBehaviour {
	
	public GameObject foodMenuPrefab;
		
	void OnClick()
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		HUDManager.Instance.InstantiateHUDPrefab(foodMenuPrefab, "FoodMenu");
	}
}
