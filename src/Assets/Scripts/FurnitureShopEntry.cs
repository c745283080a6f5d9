/*
 * Init stores the item's data and fills the labels; OnClick passes this entry and its stored flag
 * to FurnitureShop.SetSelectedShoppingItem, and the shop reads the item back through the getters.
 */
using UnityEngine;

// A furniture item of the shop or of the storage (FurnitureShop): clicking it picks it for placing in the house.
public class FurnitureShopEntry : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel priceLabel;
	public UI2DSprite thumbnail;
	public GameObject selectedFrame;

	public int id;
	private int price;
	private int assetID;
	private string itemName;
	private Sprite sprite;
	private FurnitureShop shop;
	private bool stored;

	public void Init(int id, string name, int price, int assetID, Sprite sprite, FurnitureShop shop, bool stored = false)
	{
		this.id = id;
		this.itemName = name;
		this.price = price;
		this.assetID = assetID;
		this.sprite = sprite;
		this.shop = shop;
		this.stored = stored;

		nameLabel.text = name;
		// A stored entry shows an empty price label; a shop entry shows its price.
		priceLabel.text = stored ? string.Empty : string.Empty + price;
		thumbnail.sprite2D = sprite;
		SetSelected(false);
	}

	public void SetSelected(bool selected)
	{
		NGUITools.SetActive(selectedFrame, selected);
	}

	public int GetAssetID() { return assetID; }
	public string GetName() { return itemName; }
	public Sprite GetSprite() { return sprite; }
	public int GetPrice() { return price; }

	void OnClick()
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		// The stored flag is what lets the shop tell a storage pick from a purchase.
		shop.SetSelectedShoppingItem(this, stored);
	}
}
