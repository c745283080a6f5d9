using UnityEngine;
using System;
using System.Collections.Generic;

// A house of the furniture shop's houses tab: shows its price, or that it is the current home. Clicking another house
// starts the move to it (house_to_move, moving_due_time) and opens the MoveIn panel with its clock.
public class HouseShopEntry : MonoBehaviour
{
	public string houseName;
	public UILabel priceLabel;
	public GameObject currentHouseIcon;
	public GameObject moveInPrefab;
	public float movingTime = 3600f;

	private FurnitureShop fShop;
	private bool isCurrentHouse;
	private int price;

	public string GetName() { return houseName; }

	public void Init(FurnitureShop fShop, bool isCurrentHouse, int price)
	{
		this.fShop = fShop;
		this.isCurrentHouse = isCurrentHouse;
		this.price = price;
		priceLabel.text = isCurrentHouse ? string.Empty : string.Empty + price;
		NGUITools.SetActive(currentHouseIcon, isCurrentHouse);
	}

	void OnClick()
	{
		if (isCurrentHouse) return;
		AudioManager.Instance.PlayFX("fx_button", 0.8f);

		DateTime dueTime = DateTime.Now.AddSeconds(movingTime).ToUniversalTime();
		User.SetHouseToMove(houseName);
		User.SetMovingDueTime(dueTime);
		Dictionary<string, object> post = new Dictionary<string, object>();
		post.Add("house_to_move", houseName);
		post.Add("moving_due_time", dueTime);
		Server.PutUser(post);

		GameObject panel = NGUITools.AddChild(GameObject.Find("Panel"), moveInPrefab);
		panel.GetComponent<MoveIn>().Init(price, movingTime, fShop, houseName);
	}
}
