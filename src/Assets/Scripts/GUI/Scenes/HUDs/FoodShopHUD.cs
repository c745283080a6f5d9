/*
 * Runs the food shop panel, which has six shop tabs and a "fridge" tab. On Start it hides the coin
 * counter HUD, asks the server for the food catalogue and draws the coin and power counters from
 * the locally held user data. The catalogue callback groups the items by subcategory and fills the
 * grid with the start category. Tab buttons swap the button art and rebuild the grid. Buying waits
 * on a coins request whose callbacks update the inventory and the grid. Eating spends a bought
 * item's saciety on the on-fire charge. Catalogue and on-fire handlers are attached only while
 * enabled; coin and experience handlers are attached per request and removed by their own
 * callbacks.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FoodShopHUD : MonoBehaviour {
		
	/// <summary>
	/// Each category has a normal and a selected button object; the press handlers keep exactly one
	/// of each pair active.
	/// </summary>
	public GameObject meatButton;
	public GameObject meatButtonSelected;
	public GameObject fishButton;
	public GameObject fishButtonSelected;
	public GameObject vegetableButton;
	public GameObject vegetableButtonSelected;
	public GameObject fruitButton;
	public GameObject fruitButtonSelected;
	public GameObject cookedButton;
	public GameObject cookedButtonSelected;
	public GameObject drinkButton;
	public GameObject drinkButtonSelected;
	public GameObject fridgeButton;
	public GameObject fridgeButtonSelected;
	/// <summary>
	/// The coin counter is visible on shop tabs and the power counter on the fridge tab; the tab
	/// press handlers switch them.
	/// </summary>
	public GameObject coinCounter;
	/// <summary>
	/// Six labels, one digit each, most significant first; SetCoinCounter writes nothing if the
	/// list has any other length.
	/// </summary>
	public List<UILabel> coinLabelList;
	public GameObject powerCounter;
	/// <summary>
	/// Segments lit in proportion to the on-fire charge by SetPowerCounter.
	/// </summary>
	public List<UISprite> powerSpriteList;
	public GameObject powerIconDisabled;
	public GameObject powerIconEnabled;	
	public GameObject itemHUDPrefab;
	/// <summary>
	/// Category shown when the catalogue first arrives; it goes to ShowShopItems, so it must be
	/// "fridge" or one of the six subcategory keys.
	/// </summary>
	public string startCategory;
	public UIGrid itemsGrid;
	
	/// <summary>
	/// Null until GetFoodItemsSuccess runs; afterwards maps each subcategory key to its list of
	/// item dictionaries.
	/// </summary>
	private IDictionary shopItems;
	private HUDButtonFood hudButtonFood;
	/// <summary>
	/// Item whose purchase request is in flight; read by both coin callbacks to update and remove
	/// its grid entry.
	/// </summary>
	private ItemHUD currentSelectedItem;
	
	/// <summary>
	/// Paired with OnDisable so the server events don't call into a disabled or destroyed panel.
	/// </summary>
	void OnEnable() {
		Server.getFoodItemsSuccess += GetFoodItemsSuccess;
		Server.getFoodItemsFailed  += GetFoodItemsFailed;
		
		Server.putUserOnFireDueTimeSuccess += PutUserOnFireDueTimeSuccess;
		Server.putUserOnFireDueTimeFailed  += PutUserOnFireDueTimeFailed;		
	}
	
	void OnDisable() {
		Server.getFoodItemsSuccess -= GetFoodItemsSuccess;
		Server.getFoodItemsFailed  -= GetFoodItemsFailed;				
		
		Server.putUserOnFireDueTimeSuccess -= PutUserOnFireDueTimeSuccess;
		Server.putUserOnFireDueTimeFailed  -= PutUserOnFireDueTimeFailed;
		
	}
	
	public void Start()
	{
		this.hudButtonFood = FindObjectOfType<HUDButtonFood>();
		HUDManager.Instance.ShowManagedHUDElements(false, new List<ShowHideHUD>{GameObject.Find("CoinsCount").GetComponentInChildren<ShowHideHUD>()});		
		// The catalogue request is asynchronous; the grid stays empty until GetFoodItemsSuccess,
		// while the counters below are drawn at once.
		Server.GetFoodItems();
		
		SetCoinCounter();
		SetPowerCounter();		
	}
	
	/// <summary>
	/// Shows the lowest six digits of the wallet: 1234 becomes "001234", and 1234567 becomes
	/// "1234567", which Substring cuts to "234567".
	/// </summary>
	private void SetCoinCounter()
	{
		string userWallet = User.GetWallet()[0].ToString("000000");
		userWallet  = userWallet.Substring(userWallet.Length - 6);
		if(coinLabelList.Count==6)
		{
			for(int i = 0; i < 6; ++i)
			{
				coinLabelList[i].text = userWallet[i].ToString();
			}
		}
	}
	
	/// <summary>
	/// While the user is on fire the charge counts as 100. Example: 10 sprites and a charge of 45
	/// give floor(4.5) = 4, so the first four turn amber and the rest grey.
	/// </summary>
	private void SetPowerCounter()
	{
		float charge =  (User.GetRemainingOnFireSeconds()>0)?100:User.GetOnFireCharge();
		int sprite2Draw = Mathf.FloorToInt((float)powerSpriteList.Count * charge / 100.0f);
		
		for(int i = 0; i < powerSpriteList.Count; ++i)
		{						
			powerSpriteList[i].color = (i + 1<=sprite2Draw)? new Color(1f,0.75f,0f): new Color(0.42f,0.41f,0.34f);
		}		
		
		// The enabled icon appears only when the charge is 100 or more.
		if(charge<100)
		{
			powerIconDisabled.SetActive(true);		
			powerIconEnabled.SetActive(false);					
		}
		else
		{
			powerIconDisabled.SetActive(false);		
			powerIconEnabled.SetActive(true);			
		}
	}
	
	
	#region FOOD
    private void GetFoodItemsSuccess(string result)
    {
		
		// Expects a JSON array of item objects; any other top-level value makes the cast fail.
		IList items = (IList)MiniJSON.Json.Deserialize(result);
		this.shopItems = ConvertData(items);
		ShowShopItems(startCategory);
    }

    private void GetFoodItemsFailed(int errorcode, string errors)
    {
        Debug.LogError(this + " " + errorcode + " " + errors);   
    }
	
	#endregion FOOD
	
	#region ON_FIRE
	
	private void PutUserOnFireDueTimeSuccess(string result)
    {
        Debug.Log(this + " " + result);
    }

    private void PutUserOnFireDueTimeFailed(int errorcode, string errors)
    {
        Debug.LogError(this + " " + errorcode + " " + errors);   
    }
	
	#endregion ON_FIRE
 	
	#region XP

	/// <summary>
	/// The experience handlers are one-shot: each detaches both, so only one result is logged per
	/// purchase.
	/// </summary>
	private void PutExperienceSuccess(string result)
    {
        Debug.Log("PUT experience SUCCESS ");
		Server.putUserSuccess -= PutExperienceSuccess;
   		Server.putUserFailed -= PutExperienceFailed;
    }

    private void PutExperienceFailed(int errorcode, string message)
    {
        Debug.Log("PUT experience FAILED: " + errorcode + "->" + message);        
		Server.putUserSuccess -= PutExperienceSuccess;
   		Server.putUserFailed  -= PutExperienceFailed;
    }
	#endregion XP
	
	#region COINS
	
	private void PutCoinsSuccess(string result) {
		// Detached first so that each coin request is handled once, whatever the outcome.
		Server.addOrSubstractCoinsSuccess -= PutCoinsSuccess;
		Server.addOrSubstractCoinsFailed -= PutCoinsFailed;
		
        Debug.Log("PUT coins SUCCESS: " + result);
		IDictionary resultDict = (IDictionary) MiniJSON.Json.Deserialize(result);            	
		
		Utils.setLoading(false);
		// The response must carry a "coins" field; its value replaces the local coin total before
		// both counters are redrawn.
		User.SetCoins(Convert.ToInt32(resultDict["coins"]));
		SetCoinCounter();
		
		CoinsCount cc = HUDManager.Instance.GetCoinsCount();
		if(cc != null)
		{
			cc.UpdateCount();
		}
		
		// The item joins the local bought list before the server copy is updated, so it moves from
		// its shop tab to the fridge.
		List<int> boughtItems = User.GetBoughtItems();
		boughtItems.Add(currentSelectedItem.ItemID);
		User.SetBoughtItems(boughtItems);
		Server.PutUserInventory(boughtItems);
		DestroyImmediate(currentSelectedItem.gameObject);
		itemsGrid.hideInactive = false;
		itemsGrid.Reposition();
		itemsGrid.GetComponent<PageScrollView>().RefreshMe();
		
		// Attached just before AddExperience so that the next putUser result is logged by the
		// handlers above.
		Server.putUserSuccess += PutExperienceSuccess;
   		Server.putUserFailed += PutExperienceFailed;

		User.AddExperience(500,true);
    }

    /// <summary>
    /// The grid entry is removed even though the purchase failed. The item was never added to the
    /// bought list, so it shows again the next time its tab is rebuilt.
    /// </summary>
    private void PutCoinsFailed(int errorcode, string message) {
		Server.addOrSubstractCoinsSuccess -= PutCoinsSuccess;
		Server.addOrSubstractCoinsFailed -= PutCoinsFailed;
		
        Debug.Log("PUT coins FAILED: " + errorcode + "->" + message);         
		Utils.setLoading(false);
		DestroyImmediate(currentSelectedItem.gameObject);
		itemsGrid.hideInactive = false;
		itemsGrid.Reposition();
		itemsGrid.GetComponent<PageScrollView>().RefreshMe();
    }
	#endregion COINS
	#region SHOP
	/// <summary>
	/// Buckets items by their "subcategory" value. All six keys are always present, possibly with
	/// empty lists, and items with any other subcategory are dropped.
	/// </summary>
	private IDictionary ConvertData(IList data)
	{
		IDictionary dict = new Dictionary<string, List<IDictionary>>();
		List<IDictionary> meatList = new List<IDictionary>();
		List<IDictionary> fishList = new List<IDictionary>();
		List<IDictionary> fruitList = new List<IDictionary>();
		List<IDictionary> vegetableList  = new List<IDictionary>();
		List<IDictionary> cookedList  = new List<IDictionary>();
		List<IDictionary> drinkList  = new List<IDictionary>();
		
		for(int i = 0; i < data.Count; i++)
		{
			IDictionary item = (IDictionary)data[i];
			string itemType = (string)item["subcategory"];
			switch(itemType)
			{
				case "meat":
					meatList.Add(item);
					break;
				case "fish":
					fishList.Add(item);
					break;
				case "fruit":
					fruitList.Add(item);
					break;
				case "vegetable":
					vegetableList.Add(item);
					break;
				case "cooked":
					cookedList.Add(item);
					break;
				case "drink":
					drinkList.Add(item);
					break;
				default:
					break;
			}
		}
		dict.Add("meat",meatList);
		dict.Add("fish",fishList);
		dict.Add("fruit",fruitList);
		dict.Add("vegetable",vegetableList);
		dict.Add("cooked",cookedList);
		dict.Add("drink",drinkList);
		return dict;
	}
	
	/// <summary>
	/// Rebuilds the grid for one category, or for all categories when given "fridge". It returns
	/// without change before the catalogue has arrived.
	/// </summary>
	public void ShowShopItems(string itemsCategory)
	{
		if(shopItems==null)
		{
			return;
		}
		
		// Destroying children while enumerating the transform can skip some, so the outer loop
		// repeats until none are left.
		while(itemsGrid.transform.childCount>0)
		{
			foreach(Transform child in itemsGrid.transform)
			{
				DestroyImmediate(child.gameObject);
			}
		}
		
		List<string> categories = new List<string>();
		
		if(itemsCategory.Equals("fridge"))
		{
			foreach(string key in shopItems.Keys)
			{
				categories.Add(key);
			}
		}
		else
		{
			categories.Add(itemsCategory);
		}
		// Shop tabs list only unbought items and the fridge lists only bought ones; an item is
		// never in both.
		List<int> boughtItems = User.GetBoughtItems();
		
		foreach(string cat in categories)
		{
			// An unknown category key gives null from the dictionary and is skipped.
			IList categoryList = (IList)shopItems[cat];
			if(categoryList==null)
			{
				continue;
			}
			foreach(IDictionary item in categoryList)
			{			
				int assetID = Convert.ToInt32(item["asset_id"]);
				int itemID = Convert.ToInt32(item["item_id"]);
				string name = (string)item["name"];
				int price = Convert.ToInt32(item["price"]);
				// Only the first entry of "properties" is read, so each item needs at least one.
				IDictionary itemProperties = (IDictionary)((IList)item["properties"])[0];
				int saciety = Convert.ToInt32(itemProperties["saciety"]);
				string itemSubcategory = (string)item["subcategory"];
				
				if(itemsCategory.Equals("fridge") && !boughtItems.Contains(itemID))
				{
					continue;	
				}
				
				if(!itemsCategory.Equals("fridge") && boughtItems.Contains(itemID))
				{
					continue;	
				}
				
				GameObject itemHUD = Instantiate(itemHUDPrefab) as GameObject;
				itemHUD.name = "Item" + name;
				itemHUD.transform.parent = itemsGrid.transform;
				// For example, subcategory "fish" and asset 12 give
				// "Sprites/Food/Thumbs/fish/fish_12".
				string thumbsPath = "Sprites/Food/Thumbs/" + itemSubcategory + "/" + itemSubcategory + "_" + assetID;
				// The last argument tells the entry whether it is shown in the fridge.
				itemHUD.GetComponent<ItemHUD>().Initialize(assetID, itemID, name, thumbsPath, cat, this, price, saciety, itemsCategory.Equals("fridge"));
				itemHUD.transform.localScale = new Vector3(1, 1, 1);
				// Raises the entry's widget depths by 60.
				NGUITools.AdjustDepth(itemHUD, 60);
			}
		}
		// Repositions the grid and refreshes the page scroll after the rebuild so that they match
		// the new children.
		itemsGrid.hideInactive = false;
		itemsGrid.Reposition();
		itemsGrid.GetComponent<PageScrollView>().RefreshMe();
	}
	#endregion SHOP
	
	#region BUTTONS
	
	/// <summary>
	/// Restores every managed HUD element and destroys the parent object, taking the whole panel
	/// with it.
	/// </summary>
	private void OnClosePressed()
	{
		HUDManager.Instance.ShowManagedHUDElements(true);
		Destroy(transform.parent.gameObject);
	}
	
	/// <summary>
	/// Each shop tab shows the coin counter, marks only its own button as selected and rebuilds the
	/// grid for its subcategory key.
	/// </summary>
	private void OnMeatPressed()
	{	
		this.coinCounter.SetActive(true);
		this.powerCounter.SetActive(false);
		
		this.meatButton.SetActive(false);
		this.meatButtonSelected.SetActive(true);
		
		this.fishButton.SetActive(true);
		this.fishButtonSelected.SetActive(false);
		this.vegetableButton.SetActive(true);
		this.vegetableButtonSelected.SetActive(false);
		this.fruitButton.SetActive(true);
		this.fruitButtonSelected.SetActive(false);
		this.cookedButton.SetActive(true);
		this.cookedButtonSelected.SetActive(false);
		this.drinkButton.SetActive(true);
		this.drinkButtonSelected.SetActive(false);
		this.fridgeButton.SetActive(true);
		this.fridgeButtonSelected.SetActive(false);
		
		ShowShopItems("meat");
	}
	
	private void OnFishPressed()
	{
		this.coinCounter.SetActive(true);
		this.powerCounter.SetActive(false);
		
		this.meatButton.SetActive(true);
		this.meatButtonSelected.SetActive(false);

		this.fishButton.SetActive(false);
		this.fishButtonSelected.SetActive(true);
		this.vegetableButton.SetActive(true);
		this.vegetableButtonSelected.SetActive(false);
		this.fruitButton.SetActive(true);
		this.fruitButtonSelected.SetActive(false);
		this.cookedButton.SetActive(true);
		this.cookedButtonSelected.SetActive(false);
		this.drinkButton.SetActive(true);
		this.drinkButtonSelected.SetActive(false);
		this.fridgeButton.SetActive(true);
		this.fridgeButtonSelected.SetActive(false);
		
		ShowShopItems("fish");
	}
	
	private void OnVegetablePressed()
	{
		this.coinCounter.SetActive(true);
		this.powerCounter.SetActive(false);
		
		this.meatButton.SetActive(true);
		this.meatButtonSelected.SetActive(false);
		this.fishButton.SetActive(true);
		this.fishButtonSelected.SetActive(false);

		this.vegetableButton.SetActive(false);
		this.vegetableButtonSelected.SetActive(true);
		this.fruitButton.SetActive(true);
		this.fruitButtonSelected.SetActive(false);
		this.cookedButton.SetActive(true);
		this.cookedButtonSelected.SetActive(false);
		this.drinkButton.SetActive(true);
		this.drinkButtonSelected.SetActive(false);
		this.fridgeButton.SetActive(true);
		this.fridgeButtonSelected.SetActive(false);
		
		ShowShopItems("vegetable");
	}
	
	private void OnFruitPressed()
	{
		this.coinCounter.SetActive(true);
		this.powerCounter.SetActive(false);
		
		this.meatButton.SetActive(true);
		this.meatButtonSelected.SetActive(false);
		this.fishButton.SetActive(true);
		this.fishButtonSelected.SetActive(false);
		this.vegetableButton.SetActive(true);
		this.vegetableButtonSelected.SetActive(false);
		
		this.fruitButton.SetActive(false);
		this.fruitButtonSelected.SetActive(true);
		this.cookedButton.SetActive(true);
		this.cookedButtonSelected.SetActive(false);
		this.drinkButton.SetActive(true);
		this.drinkButtonSelected.SetActive(false);
		this.fridgeButton.SetActive(true);
		this.fridgeButtonSelected.SetActive(false);
		
		ShowShopItems("fruit");
	}
	
	private void OnCookedPressed()
	{
		this.coinCounter.SetActive(true);
		this.powerCounter.SetActive(false);
		
		this.meatButton.SetActive(true);
		this.meatButtonSelected.SetActive(false);
		this.fishButton.SetActive(true);
		this.fishButtonSelected.SetActive(false);
		this.vegetableButton.SetActive(true);
		this.vegetableButtonSelected.SetActive(false);
		this.fruitButton.SetActive(true);
		this.fruitButtonSelected.SetActive(false);
		
		this.cookedButton.SetActive(false);
		this.cookedButtonSelected.SetActive(true);
		this.drinkButton.SetActive(true);
		this.drinkButtonSelected.SetActive(false);
		this.fridgeButton.SetActive(true);
		this.fridgeButtonSelected.SetActive(false);
		
		ShowShopItems("cooked");
	}
	
	private void OnDrinkPressed()
	{
		this.coinCounter.SetActive(true);
		this.powerCounter.SetActive(false);
		
		this.meatButton.SetActive(true);
		this.meatButtonSelected.SetActive(false);
		this.fishButton.SetActive(true);
		this.fishButtonSelected.SetActive(false);
		this.vegetableButton.SetActive(true);
		this.vegetableButtonSelected.SetActive(false);
		this.fruitButton.SetActive(true);
		this.fruitButtonSelected.SetActive(false);
		this.cookedButton.SetActive(true);
		this.cookedButtonSelected.SetActive(false);
		
		this.drinkButton.SetActive(false);
		this.drinkButtonSelected.SetActive(true);
		this.fridgeButton.SetActive(true);
		this.fridgeButtonSelected.SetActive(false);
		
		ShowShopItems("drink");
	}
	
	/// <summary>
	/// The fridge tab swaps the coin counter for the power counter and lists bought items from
	/// every category.
	/// </summary>
	private void OnFridgePressed()
	{
		this.coinCounter.SetActive(false);
		this.powerCounter.SetActive(true);
		
		this.meatButton.SetActive(true);
		this.meatButtonSelected.SetActive(false);
		this.fishButton.SetActive(true);
		this.fishButtonSelected.SetActive(false);
		this.vegetableButton.SetActive(true);
		this.vegetableButtonSelected.SetActive(false);
		this.fruitButton.SetActive(true);
		this.fruitButtonSelected.SetActive(false);
		this.cookedButton.SetActive(true);
		this.cookedButtonSelected.SetActive(false);
		this.drinkButton.SetActive(true);
		this.drinkButtonSelected.SetActive(false);
		
		this.fridgeButton.SetActive(false);
		this.fridgeButtonSelected.SetActive(true);
		
		ShowShopItems("fridge");
	}
	
	#endregion BUTTONS
	
	#region BUSINESS_LOGIC
	/// <summary>
	/// Compares the price with the first wallet entry. A too-expensive item only gets a popup. An
	/// item not yet owned starts a coin request for minus its price, so 150 becomes
	/// AddOrSubstractCoins(-150), and shows the loading state until a coin callback clears it.
	/// </summary>
	public void ItemBought(ItemHUD item) 
	{
		if(item.Price > User.GetWallet()[0])
		{
			Utils.showPopUp(this.gameObject, "Panel", "FoodShopExpensive", Localization.instance.Get("Buy"), Localization.instance.Get("Buy_Not_Enough_Coins"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
			return;
		}
		
		List<int> boughtItems = User.GetBoughtItems();
		if(!boughtItems.Contains(item.ItemID))
		{
			Utils.setLoading(true);
			currentSelectedItem = item;						
			Server.addOrSubstractCoinsSuccess += PutCoinsSuccess;
			Server.addOrSubstractCoinsFailed += PutCoinsFailed;
			Server.AddOrSubstractCoins(-1 * item.Price);
		}
		else
		{
			// An item that is already owned is only removed from the grid, with no charge.
			DestroyImmediate(item.gameObject);
			itemsGrid.hideInactive = false;
			itemsGrid.Reposition();
			itemsGrid.GetComponent<PageScrollView>().RefreshMe();
		}
	}

	
	/// <summary>
	/// Refused while the user is on fire.
	/// </summary>
	public void ItemEaten(ItemHUD item) 
	{
		if(User.GetRemainingOnFireSeconds()>0)
		{
			Utils.showPopUp(this.gameObject, "Panel", "FoodShopExpensive", Localization.instance.Get("Eat"), Localization.instance.Get("Eat_Cant_Eat_More"), false, string.Empty, false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
			return;
		}
		
		List<int> boughtItems = User.GetBoughtItems();
		if(boughtItems.Contains(item.ItemID))
		{
			// List.Remove takes out one occurrence, so an item bought twice stays once in the
			// inventory.
			boughtItems.Remove(item.ItemID);
			User.SetBoughtItems(boughtItems);
			Server.PutUserInventory(boughtItems);
			// On-fire starts only when the returned charge is exactly 100. The charge is then
			// reset to 0, and the due time is set one hour ahead in UTC and sent to the server.
			float charge = User.AddOnFireCharge(item.Saciety);
			if(charge==100)
			{
				DateTime onFireDueTime = System.DateTime.Now.AddHours(1).ToUniversalTime();
				User.SetOnFireCharge(0);
				User.SetOnFireDueTime(onFireDueTime);
				// The HUD button, if one was found in Start, reads the new due time and starts its
				// countdown.
				if(hudButtonFood != null)
				{
					hudButtonFood.ActiveOnFire();
				}
				Server.PutUserOnFireDueTime(onFireDueTime);
			}
			SetPowerCounter();
			
		}
		// The entry is removed whether or not the item was owned.
		DestroyImmediate(item.gameObject);
		itemsGrid.hideInactive = false;
		itemsGrid.Reposition();
		itemsGrid.GetComponent<PageScrollView>().RefreshMe();
	}
	
	#endregion BUSINESS_LOGIC
}
