/*
 * Runs a menu for choosing one of the local user's items to give to another player. Initialize
 * hides the managed HUD, builds the other player's portrait and requests shop data for two sets of
 * items: the user's bought items that they are not wearing, and their stored furniture. The server
 * callbacks are subscribed only while this component is enabled. The success callback fills three
 * category grids with ItemHUD entries, and each entry gets a reference to this menu plus the
 * recipient's ID and name. RemoveItemHUD removes one entry, lays its grid out again and shows a
 * confirmation popup. The tab handlers switch the visible grid, and closing restores the managed
 * HUD.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class GiftMenuHUD : MonoBehaviour {
	
    public GameObject clothesTab;
    public GameObject foodTab;
    public GameObject furnitureTab;
    public GameObject clothesButton;
    public GameObject clothesButtonSelected;
    public GameObject foodButton;
    public GameObject foodButtonSelected;
    public GameObject furnitureButton;
    public GameObject furnitureButtonSelected;
	
	public Transform playerPortraitLocation;
	public GameObject playerMultiplayerPortrait;
	
	public UILabel playerNameLabel;
	
    public GameObject itemHUDPrefab;
    public UIGrid clothesItemsGrid;
    public UIGrid foodItemsGrid;
    public UIGrid furnitureItemsGrid;

    /// <summary>
    /// Set by Initialize and may be null, so OnClosePressed checks it before notifying.
    /// </summary>
    private ProfileMultiplayerHUD profileMultiplayerHUD;

    /// <summary>
    /// The recipient's ID, handed to every ItemHUD created in OnShopItemsSuccess.
    /// </summary>
    private int playerID;
	
	private PortraitManager portraitManager;
	
	/// <summary>
	/// Handlers are attached only while enabled, so a server response that arrives while this
	/// object is disabled is not handled here.
	/// </summary>
	void OnEnable () {
        Server.getShopItemsByIDandAssetIDSuccess += OnShopItemsSuccess;
        Server.getShopItemsByIDandAssetIDFailed += OnShopItemsFailed;
	}
	
	void OnDisable () {
        Server.getShopItemsByIDandAssetIDSuccess -= OnShopItemsSuccess;
        Server.getShopItemsByIDandAssetIDFailed -= OnShopItemsFailed;
	}
	
	public void Initialize (ProfileMultiplayerHUD profileMultiplayerHUD, string playerName, int playerID,
		List<int> appareanceSet, Color skinColor, Color lipColor, Gender gender) {

		HUDManager.Instance.ShowManagedHUDElements(false);

		// Re-initializing destroys the previous portrait first, so only one portrait sits under
		// playerPortraitLocation.
		if (portraitManager != null)
			Destroy(portraitManager.gameObject);
		
        this.profileMultiplayerHUD = profileMultiplayerHUD;
       
        playerNameLabel.text = playerName;
        this.playerID = playerID;

		GameObject portrait = Instantiate(playerMultiplayerPortrait) as GameObject;
		portrait.name = "PlayerMultiplayerPortrait";
		portrait.transform.parent = playerPortraitLocation;
		portrait.transform.localPosition = Vector3.zero;
		portrait.transform.localScale = new Vector3(1f, 1f, 1f);
		// Raises the depth of the portrait's widgets by 100 so it draws above the panel's own
		// widgets.
		NGUITools.AdjustDepth(portrait, 100);
		portraitManager = portrait.GetComponent<PortraitManager>();
		portraitManager.SetAppareance(appareanceSet, gender, "HUD");
		

        // Get my items, leaving out the ones I am currently wearing
        List<int> boughtItems = new List<int>(User.GetBoughtItems().ToArray());
        List<int> currentAppareance = User.GetAppareanceSet();

        // List.Remove drops only the first match, so duplicates survive: bought [5, 7, 7] minus
        // worn [7] leaves [5, 7].
        for (int i = 0; i < currentAppareance.Count; i++) {
            boughtItems.Remove(currentAppareance[i]);
        }

        string itemIDs = Utils.Join<int>(",", boughtItems.ToArray(), i => i.ToString());
        string furnitureIDs = Utils.Join<int>(",", User.GetStoredFurniture().ToArray(), i => i.ToString());

        // Sends both comma-joined ID strings (for example "5,7") in one request; the reply arrives
        // in OnShopItemsSuccess or OnShopItemsFailed.
        Server.GetShopItemsByIDandAssetID(itemIDs, furnitureIDs);
	}

    /// <summary>
    /// Expects a JSON array of objects with category, item_id, asset_id and name. Food entries also
    /// need subcategory and furniture entries need thumb. Clothes thumbnails are resolved locally
    /// from the CharacterAppareances resources.
    /// </summary>
    void OnShopItemsSuccess(string result) {
        CharacterAppareanceSet[] appareanceData = Resources.LoadAll<CharacterAppareanceSet>("CharacterAppareances");

        IList itemList = (IList)Json.Deserialize(result);

        foreach (IDictionary itemObject in itemList) {
            GameObject item = Instantiate(itemHUDPrefab) as GameObject;
            item.name = "Item";
            switch((string)itemObject["category"]) {
                case "clothes":
                    string thumbClothes = GetThumbnail(appareanceData, Convert.ToInt32(itemObject["item_id"]));
                    item.GetComponent<ItemHUD>().Initialize(Convert.ToInt32(itemObject["asset_id"]), Convert.ToInt32(itemObject["item_id"]),
                        (string)itemObject["name"], thumbClothes, (string)itemObject["category"], this, playerID, playerNameLabel.text);
                    item.transform.parent = clothesItemsGrid.transform;
                    break;
                case "food":
                    // For subcategory "fruit" and asset_id 12 this builds
                    // "Sprites/Food/Thumbs/fruit/fruit_12".
                    string thumbFood = "Sprites/Food/Thumbs/" + (string)itemObject["subcategory"] + "/" + (string)itemObject["subcategory"] + "_" +
                        Convert.ToInt32(itemObject["asset_id"]);
                    item.GetComponent<ItemHUD>().Initialize(Convert.ToInt32(itemObject["asset_id"]), Convert.ToInt32(itemObject["item_id"]),
                        (string) itemObject["name"], thumbFood, (string) itemObject["category"], this, playerID, playerNameLabel.text);
                    item.transform.parent = foodItemsGrid.transform;
                    break;
                case "furniture":
                    string thumbFurniture = "Sprites/Furniture/Thumbs/" + (string)itemObject["thumb"];
                    item.GetComponent<ItemHUD>().Initialize(Convert.ToInt32(itemObject["asset_id"]), Convert.ToInt32(itemObject["item_id"]),
                        (string) itemObject["name"], thumbFurniture, (string) itemObject["category"], this, playerID, playerNameLabel.text);
                    item.transform.parent = furnitureItemsGrid.transform;
                    break;
                // An unknown category discards the new instance, and continue skips the scale
                // reset below.
                default:
                    Destroy(item);
                    continue;
            }
            // Setting transform.parent keeps the world scale, so the local scale is reset to 1 to
            // match the grid's own scale.
            item.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        // hideInactive is false so inactive children also get a grid slot; each grid is
        // repositioned and its PageScrollView refreshed after all items are added.
        clothesItemsGrid.hideInactive = false;
        clothesItemsGrid.Reposition();
        clothesItemsGrid.GetComponent<PageScrollView>().RefreshMe();

        foodItemsGrid.hideInactive = false;
        foodItemsGrid.Reposition();
        foodItemsGrid.GetComponent<PageScrollView>().RefreshMe();

        furnitureItemsGrid.hideInactive = false;
        furnitureItemsGrid.Reposition();
        furnitureItemsGrid.GetComponent<PageScrollView>().RefreshMe();
    }

    /// <summary>
    /// Matches an asset whose name begins with the ID padded to four digits (ID 42 gives "0042")
    /// and returns the first match's thumbnail texture name, or an empty string if none matches.
    /// </summary>
    private string GetThumbnail(CharacterAppareanceSet[] appareanceData, int id) {
        for(int i = 0; i < appareanceData.Length; i++) {
            if (appareanceData[i].name.StartsWith(id.ToString("0000"))) {
                return appareanceData[i].thumbnail.texture.name;
            }
        }
        return String.Empty;
    }

    void OnShopItemsFailed(int errorcode, string errors) {
        Debug.LogError(this + " " + errorcode + " " + errors);
    }

	/// <summary>
	/// Name and category are read before the object is destroyed. DestroyImmediate removes the
	/// child at once, so the Reposition below no longer counts it, which a deferred Destroy would
	/// not do.
	/// </summary>
	public void RemoveItemHUD(ItemHUD item) {
		string itemName = item.Name;
		string category = item.Category;

		DestroyImmediate(item.gameObject);

		switch (category) {
			case "clothes":
				clothesItemsGrid.hideInactive = false;
				clothesItemsGrid.Reposition();
				clothesItemsGrid.GetComponent<PageScrollView>().RefreshMe();
				break;
			case "food":
				foodItemsGrid.hideInactive = false;
				foodItemsGrid.Reposition();
				foodItemsGrid.GetComponent<PageScrollView>().RefreshMe();
				break;
			case "furniture":
				furnitureItemsGrid.hideInactive = false;
				furnitureItemsGrid.Reposition();
				furnitureItemsGrid.GetComponent<PageScrollView>().RefreshMe();
				break;
		}

        // The popup text is the localized "Gift_Sent" string followed by the recipient's name and
        // the removed item's name.
        Utils.showPopUp(gameObject, "Panel", "GiftSent", Localization.instance.Get("Gift_Gift"),
            Localization.instance.Get("Gift_Sent") + " " + playerNameLabel.text + ": " + itemName, false, string.Empty,
            false, string.Empty, false, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
	}
	
	/// <summary>
	/// Notifies the profile HUD if one was given, restores the HUD elements hidden in Initialize,
	/// and destroys this menu's parent object.
	/// </summary>
	void OnClosePressed() {
        if (profileMultiplayerHUD != null)
            profileMultiplayerHUD.OnGiftMenuClossed();
			
		HUDManager.Instance.ShowManagedHUDElements(true);

		Destroy(transform.parent.gameObject);
	}
	
	/// <summary>
	/// Each tab handler leaves exactly one tab active and shows the selected button variant only
	/// for that tab, with the plain variant for the other two.
	/// </summary>
	void OnClothesPressed() {
        clothesTab.SetActive(true);
        foodTab.SetActive(false);
        furnitureTab.SetActive(false);
        clothesButton.SetActive(false);
        clothesButtonSelected.SetActive(true);
        foodButton.SetActive(true);
        foodButtonSelected.SetActive(false);
        furnitureButton.SetActive(true);
        furnitureButtonSelected.SetActive(false);
	}
	
	void OnFoodPressed() {
        clothesTab.SetActive(false);
        foodTab.SetActive(true);
        furnitureTab.SetActive(false);
        clothesButton.SetActive(true);
        clothesButtonSelected.SetActive(false);
        foodButton.SetActive(false);
        foodButtonSelected.SetActive(true);
        furnitureButton.SetActive(true);
        furnitureButtonSelected.SetActive(false);
	}
	
	void OnFurniturePressed() {
        clothesTab.SetActive(false);
        foodTab.SetActive(false);
        furnitureTab.SetActive(true);
        clothesButton.SetActive(true);
        clothesButtonSelected.SetActive(false);
        foodButton.SetActive(true);
        foodButtonSelected.SetActive(false);
        furnitureButton.SetActive(false);
        furnitureButtonSelected.SetActive(true);
	}

    /// <summary>
    /// Destroys both the profile HUD's parent and this menu's parent. Unlike OnClosePressed, it
    /// sends no notification and does not restore the managed HUD elements. It requires Initialize
    /// to have set profileMultiplayerHUD.
    /// </summary>
    public void ClosePanel() {

        Destroy(profileMultiplayerHUD.transform.parent.gameObject);

        Destroy(transform.parent.gameObject);
    }
}
