using UnityEngine;

// An item of the food shop or fridge (FoodShopHUD: a click buys or eats it) or of the gift menu (GiftMenuHUD: a click
// picks it as a gift and opens the phone's gift message to the chosen player).
public class ItemHUD : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel priceLabel;
	public UI2DSprite thumbnail;

	private int assetID;
	private int itemID;
	private int price;
	private int saciety;
	private string itemName;
	private string category;
	private string thumbPath;
	private bool inFridge;
	private FoodShopHUD foodShop;
	private GiftMenuHUD giftMenu;
	private int playerID;
	private string playerName;

	public int ItemID { get { return itemID; } }
	public int Price { get { return price; } }
	public int Saciety { get { return saciety; } }
	public string Name { get { return itemName; } }
	public string Category { get { return category; } }

	public void Initialize(int assetID, int itemID, string name, string thumbPath, string category, FoodShopHUD foodShop, int price, int saciety, bool inFridge)
	{
		this.foodShop = foodShop;
		this.price = price;
		this.saciety = saciety;
		this.inFridge = inFridge;
		Fill(assetID, itemID, name, thumbPath, category);
		priceLabel.text = inFridge ? string.Empty : string.Empty + price;
	}

	public void Initialize(int assetID, int itemID, string name, string thumbPath, string category, GiftMenuHUD giftMenu, int playerID, string playerName)
	{
		this.giftMenu = giftMenu;
		this.playerID = playerID;
		this.playerName = playerName;
		Fill(assetID, itemID, name, thumbPath, category);
		priceLabel.text = string.Empty;
	}

	void Fill(int assetID, int itemID, string name, string thumbPath, string category)
	{
		this.assetID = assetID;
		this.itemID = itemID;
		this.itemName = name;
		this.thumbPath = thumbPath;
		this.category = category;
		nameLabel.text = name;
		thumbnail.sprite2D = Resources.Load<Sprite>(thumbPath);
	}

	void OnClick()
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		if (giftMenu != null)
		{
			// Clothes and food are owned by item id (bought items), furniture by asset id (stored furniture).
			int giftID = category == "furniture" ? assetID : itemID;
			GameObject mobilePanel = HUDManager.Instance.ShowMobilePanel();
			mobilePanel.GetComponentInChildren<MobileHUD>().SendGift(playerID, playerName, giftID, category, thumbPath);
			giftMenu.ClosePanel();
		}
		else if (inFridge)
		{
			foodShop.ItemEaten(this);
		}
		else
		{
			foodShop.ItemBought(this);
		}
	}
}
