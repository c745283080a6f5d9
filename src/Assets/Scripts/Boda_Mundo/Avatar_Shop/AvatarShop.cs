/*
 * Show hides the managed HUD, subscribes to the item-list events and requests the list;
 * GetAvatarItemsSuccess rebuilds the grid and both list handlers unsubscribe through OnDestroy. A
 * purchase runs one coin request at a time: BuySelectedShoppingItem sets buying and subscribes to
 * the coin events, and either coin handler unsubscribes and clears buying. The selected entry is
 * the state that selecting, wearing and buying share, and it is dropped after every finished
 * purchase or failed price check.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

// The avatar (clothes) shop: the clothes on sale (GET shopitems/avatar), one AvatarShopEntry each, owned ones marked bought; entries select an item and confirm its purchase here.
// Selecting an owned item puts it on the player (it replaces what is worn of its subcategory) and saves what is worn.
public class AvatarShop : MonoBehaviour
{
	// Id of the appareance set that clears every slot (CharacterAppareance.ClearSubcategoryAppaerance)
	private const int clearerAppareance = 0;

	public GameObject avatarShopEntryPrefab;
	public UIGrid itemsGrid;
	public GameObject window;

	private AvatarShopEntry selectedShoppingItem;
	/// <summary>
	/// While true, SetSelectedShoppingItem and BuySelectedShoppingItem return at once, so the entry
	/// the coin callback marks as bought is the one that was paid for.
	/// </summary>
	private bool buying = false;

	public void SetSelectedShoppingItem(AvatarShopEntry entry)
	{
		if (buying) return;
		if (selectedShoppingItem != null) selectedShoppingItem.SetSelected(false);
		selectedShoppingItem = entry;
		selectedShoppingItem.SetSelected(true);
		// An owned item is worn straight away; an unowned one only stays selected, waiting for
		// BuySelectedShoppingItem.
		if (entry.IsBought) Wear(entry);
	}

	void Wear(AvatarShopEntry entry)
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player == null) return;
		CharacterAppareance appareance = player.GetComponentInChildren<CharacterAppareance>();
		// The returned list becomes the new worn set, and this item's appearance id is added only
		// when it is 0 or more, so a negative id adds nothing. The set goes to User before the
		// avatar is redrawn and the server is updated.
		List<int> worn = appareance.ClearSubcategoryAppaerance(entry.subcategory, clearerAppareance);
		if (entry.AppareanceID >= 0) worn.Add(entry.AppareanceID);
		User.SetAppareanceSet(worn);
		appareance.SetPlayerAppareance();
		Server.PutUserAppaerance(worn);
	}

	public void Show()
	{
		HUDManager.Instance.ShowManagedHUDElements(false);
		window.SetActive(true);
		// The list handlers are removed in both answers through OnDestroy, so each answer is
		// handled once.
		Server.getAvatarItemsSuccess += GetAvatarItemsSuccess;
		Server.getAvatarItemsFailed += GetAvatarItemsFailed;
		Server.GetAvatarItems();
	}

	public void Close()
	{
		if (selectedShoppingItem != null) selectedShoppingItem.SetSelected(false);
		selectedShoppingItem = null;
		window.SetActive(false);
		HUDManager.Instance.ShowManagedHUDElements(true);
	}

	public void BuySelectedShoppingItem()
	{
		if (buying || selectedShoppingItem == null || selectedShoppingItem.IsBought) return;

		// Wallet slot 0 is compared with the price: with 80 against a price of 100, the popup
		// shows and the selection is dropped without any server call.
		if (User.GetWallet()[0] < selectedShoppingItem.Price)
		{
			Utils.showPopUp(gameObject, "Panel", "buy", "No tienes dinero", "No tienes suficiente dinero!", false, string.Empty, false, string.Empty, true, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
			selectedShoppingItem.SetSelected(false);
			selectedShoppingItem = null;
			return;
		}

		// From here until either coin callback runs, buying blocks selection and further
		// purchases, and the loading overlay stays up.
		buying = true;
		Utils.setLoading(true);
		Server.addOrSubstractCoinsSuccess += PutCoinsSuccess;
		Server.addOrSubstractCoinsFailed += PutCoinsFailed;
		// The price is sent negated so the server subtracts it.
		Server.AddOrSubstractCoins(-selectedShoppingItem.Price);
	}

	void PutCoinsSuccess(string result)
	{
		Server.addOrSubstractCoinsSuccess -= PutCoinsSuccess;
		Server.addOrSubstractCoinsFailed -= PutCoinsFailed;
		Utils.setLoading(false);
		buying = false;

		// The coin total the server returns replaces the local count instead of the price being
		// subtracted locally.
		IDictionary response = (IDictionary)Json.Deserialize(result);
		User.SetCoins(Convert.ToInt32(response["coins"]));
		CoinsCount coinsCount = HUDManager.Instance.GetCoinsCount();
		if (coinsCount != null) coinsCount.UpdateCount();

		List<int> boughtItems = User.GetBoughtItems();
		// The Contains check keeps ids unique; the whole bought list is then sent to the server.
		if (!boughtItems.Contains(selectedShoppingItem.Id)) boughtItems.Add(selectedShoppingItem.Id);
		Server.PutUserInventory(boughtItems);

		selectedShoppingItem.SetBought(true);
		selectedShoppingItem.SetSelected(false);
		selectedShoppingItem = null;
		// Every completed purchase grants 500 experience.
		User.AddExperience(500, true);
	}

	void PutCoinsFailed(int errorcode, string message)
	{
		Server.addOrSubstractCoinsSuccess -= PutCoinsSuccess;
		Server.addOrSubstractCoinsFailed -= PutCoinsFailed;
		Utils.setLoading(false);
		buying = false;
		Debug.LogError("Buying avatar item failed: " + errorcode + " " + message);
	}

	void OnDisable()
	{
		// Removes the coin handlers when the shop is disabled, so a disabled shop gets no coin
		// callback.
		Server.addOrSubstractCoinsSuccess -= PutCoinsSuccess;
		Server.addOrSubstractCoinsFailed -= PutCoinsFailed;
	}

	void OnDestroy()
	{
		Server.getAvatarItemsSuccess -= GetAvatarItemsSuccess;
		Server.getAvatarItemsFailed -= GetAvatarItemsFailed;
	}

	void GetAvatarItemsSuccess(string result)
	{
		// OnDestroy is called only to remove the item-list handlers.
		OnDestroy();
		// Children are destroyed immediately, walking backwards so indices stay valid, so
		// Reposition and the page count see only the new entries.
		for (int i = itemsGrid.transform.childCount - 1; i >= 0; i--) DestroyImmediate(itemsGrid.transform.GetChild(i).gameObject);
		List<int> boughtItems = User.GetBoughtItems();
		foreach (IDictionary item in (IList)Json.Deserialize(result))
		{
			int id = Convert.ToInt32(item["item_id"]);
			GameObject go = Instantiate(avatarShopEntryPrefab) as GameObject;
			go.name = string.Empty + id;
			go.transform.parent = itemsGrid.transform;
			go.transform.localScale = Vector3.one;
			// Each entry gets this shop so its click can call SetSelectedShoppingItem.
			go.GetComponent<AvatarShopEntry>().Init(id, (string)item["name"], Convert.ToInt32(item["price"]), Convert.ToInt32(item["asset_id"]),
				boughtItems.Contains(id), (bool)item["consumable"], (string)item["category"], (string)item["subcategory"], (IList)item["properties"], this);
		}
		itemsGrid.Reposition();
		itemsGrid.GetComponent<PageScrollView>().RefreshMe();
	}

	void GetAvatarItemsFailed(int errorcode, string message)
	{
		OnDestroy();
		Debug.LogError("GET avatar items FAILED: " + errorcode + " " + message);
	}
}
