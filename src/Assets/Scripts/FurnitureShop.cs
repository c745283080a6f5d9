/*
 * Runs an in-game furniture shop panel. It loads the catalogue from Server, lists entries in NGUI
 * grids for shop, storage and houses, and places a movable preview tile in the scene when an entry
 * is picked. Buying charges coins through the server, and closing uploads the room layout. Shop,
 * inventory, home and stored-furniture handlers are attached in OnEnable and removed in OnDisable,
 * while the coin and experience handlers are attached just before their request and detach
 * themselves on either outcome. selectedShoppingItem, tempShoppingItem and tempEditionButtons
 * carry one selection from pick to purchase or clearing, and storedList mirrors the user's stored
 * furniture.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Object = UnityEngine.Object;

public class FurnitureShop : MonoBehaviour
{
	/// <summary>
	/// PreviousPage and NextPage pick one of these three grids by activeSideTabID.
	/// </summary>
	public UIGrid itemsGrid, storedGrid, houseGrid;
	public GameObject shopObject, storageObject, HousesObject, CategoryTabs, InitialSideTab;
	public Object furnitureShopEntryPrefab;
	public FurnitureShopEntry selectedShoppingItem;
	/// <summary>
	/// Close uploads the layout only while edited is true, and setEdited sets it. buying is set
	/// when a shop preview is placed and cleared by either coin result, a refused purchase, or
	/// PutStored.
	/// </summary>
	public bool edited, buying;
	
	bool firstStart;
	
	/// <summary>
	/// 0 is the shop side tab, 1 is storage and 2 is houses. Paging and category refreshes switch
	/// on this value.
	/// </summary>
	int activeSideTabID = 0;
	GameObject activeSideTab, activeCategoryTab;
	/// <summary>
	/// The value "none" makes FilterBySubcategory return the whole list unfiltered.
	/// </summary>
	string activeTabSubcategory = "none";
	List<GameObject> tabList = new List<GameObject>();
	/// <summary>
	/// Once loaded, this holds the key "furniture" mapped to a list of item dictionaries. It stays
	/// null until the GET succeeds, and both Show methods return early while it is null.
	/// </summary>
	IDictionary shopItems;
	string shownShopItemsCategory = string.Empty;
	
	GameObject tempShoppingItem;
	/// <summary>
	/// World position of the last preview. The next preview is placed in the same iso cell.
	/// </summary>
	Vector3 tempShoppingItemLastPosition = Vector3.zero;
	EditionButtons tempEditionButtons;

	List<GameObject> sceneTiles = new List<GameObject>();
	/// <summary>
	/// Each entry holds five ints: paletteID+1, orientation, floor, cell X and cell Y.
	/// </summary>
	List<int[]> furnitureTiles = new List<int[]>();
	/// <summary>
	/// Stored asset IDs. ReturnToStorage adds to it without checking, so an ID can appear more than
	/// once.
	/// </summary>
	List<int> storedList = new List<int>();
	void Start()
	{
		// Starting spot for the first preview, used until a preview has been cleared from another
		// position.
		tempShoppingItemLastPosition = new Vector3(-4f, -2.75f, 0);
		// Top tabs are collected in hierarchy order, and the first is lit as the active category
		// tab.
		foreach (Transform tabListItem in transform.Find("TopTabs"))
			tabList.Add(tabListItem.gameObject);
		// The request is asynchronous. Its result reaches GetShopItemsSuccess through the
		// subscription made in OnEnable, which Unity runs before Start.
		Server.GetFurnitureShopItems();	
		storedList = User.GetStoredFurniture();
		firstStart = true;
		SetTab(tabList[0], true);
		activeCategoryTab = tabList[0];
	}
	
	public void setEdited(){
		edited = true;
	}
	void Update()
	{
		
	}

	void OnEnable()
	{
		// Each subscription is paired with a removal in OnDisable, so a disabled shop ignores
		// server results.
		Server.getFurnitureShopItemsSuccess += GetShopItemsSuccess;
		Server.getFurnitureShopItemsFailed += GetShopItemsFailed;
		
		Server.putUserInventorySuccess += PutUserInventorySuccess;
		Server.putUserInventoryFailed += PutUserInventoryFailed;
		
		Server.putHomeFurnitureSuccess += PutHomeFurnitureSuccess;
		Server.putHomeFurnitureFailed += PutHomeFurnitureFailed;
		
		Server.putStoredFurnitureSuccess += PutStoredFurnitureSuccess;
		Server.putStoredFurnitureFailed += PutStoredFurnitureFailed;
	}
	
	void OnDisable()
	{
		Server.getFurnitureShopItemsSuccess -= GetShopItemsSuccess;
		Server.getFurnitureShopItemsFailed -= GetShopItemsFailed;
		
		Server.putUserInventorySuccess -= PutUserInventorySuccess;
		Server.putUserInventoryFailed -= PutUserInventoryFailed;
		
		Server.putHomeFurnitureSuccess -= PutHomeFurnitureSuccess;
		Server.putHomeFurnitureFailed -= PutHomeFurnitureFailed;
				
		Server.putStoredFurnitureSuccess -= PutStoredFurnitureSuccess;
		Server.putStoredFurnitureFailed -= PutStoredFurnitureFailed;
	}
	
	void PutStoredFurnitureSuccess(string result)
	{
	}
	
	void PutStoredFurnitureFailed(int errorcode, string message){
		Debug.Log("PUT stored furniture failed: "+errorcode+": "+message);
	}
	
	void PutHomeFurnitureSuccess(string result)
	{
		// The stored list is sent only after the home layout save succeeds, so both saves happen
		// in that order.
		Server.PutStoredFurniture(storedList);
	}
	void PutHomeFurnitureFailed(int errorcode, string message){
		Debug.Log("PUT furniture failed: "+errorcode+": "+message);
	}
	void PutUserInventorySuccess(string result)
	{
		Debug.Log("PUT Inventory success: "+result);
	}
	void PutUserInventoryFailed(int errorcode, string message){
		Debug.Log("PUT inventory failed: "+errorcode+": "+message);
	}
	void PutExperienceSuccess(string result)
	{
		print("PUT experience SUCCESS ");
		// The handler detaches itself, so each purchase subscribes once and handlers do not pile
		// up.
		Server.putUserSuccess -= PutExperienceSuccess;
		Server.putUserFailed -= PutExperienceFailed;
	}
	void PutExperienceFailed(int errorcode, string message){
		print("PUT experience FAILED: "+errorcode+"->"+message);
		Server.putUserSuccess -= PutExperienceSuccess;
		Server.putUserFailed -= PutExperienceFailed;
	}
	
	void PutCoinsSuccess(string result)
	{
		// Detaching first makes these handlers run once per Buy request, since Buy attaches them
		// again.
		Server.addOrSubstractCoinsSuccess -= PutCoinsSuccess;
		Server.addOrSubstractCoinsFailed -= PutCoinsFailed;
		
        print("PUT coins SUCCESS: "+result);
		// The reply is expected to hold "coins" with the new balance.
		IDictionary response = (IDictionary)Json.Deserialize(result);
        Utils.setLoading(false);
		User.SetCoins(Convert.ToInt32(response[ "coins" ]));
		
		CoinsCount cCount = HUDManager.Instance.GetCoinsCount();
		if (cCount!=null)
			cCount.UpdateCount();
		// The item ID is added to the bought list only if absent, so that list keeps no
		// duplicates.
		List<int> boughtIDs = User.GetBoughtItems();
		if(!boughtIDs.Contains(selectedShoppingItem.id)) {
			boughtIDs.Add(selectedShoppingItem.id);
			User.SetBoughtItems(boughtIDs);
		}
		buying = false;
		
		// The preview is not removed on this path. ClearSelectedShoppingButton only drops the
		// references, so the placed tile stays in the scene as bought furniture.
		EnableEditMode();
		ClearSelectedShoppingButton();
		
		SceneManager.Instance.CalculateWalkableTiles();
		
		// These handlers are attached before the experience grant and detach themselves on
		// whichever putUser result arrives.
		Server.putUserSuccess += PutExperienceSuccess;
		Server.putUserFailed += PutExperienceFailed;
		User.AddExperience(500, true);
		
	}
	
	void PutCoinsFailed(int errorcode, string message)
	{
		Server.addOrSubstractCoinsSuccess -= PutCoinsSuccess;
		Server.addOrSubstractCoinsFailed -= PutCoinsFailed;
		
		print("PUT coins FAILED: "+errorcode+"->"+message);
		Utils.setLoading(false);

		buying = false;
		EnableEditMode();
		// Unlike the success path, a failed payment removes the preview tile from the scene
		// through ClearSelectedShoppingItem.
		ClearSelectedShoppingItem();
		ClearSelectedShoppingButton();
		
		SceneManager.Instance.CalculateWalkableTiles();		
	}
	
	public void EnableEditMode()
	{
		if(Constants.debugMode)
			Debug.Log("Edit Mode ON");
		
		sceneTiles = SceneManager.Instance.GetSceneTiles();
		// The player's Player component is disabled so it stays put while furniture is edited.
		foreach (GameObject go in sceneTiles)
		{
			if(go.tag == "Player")
				go.GetComponent<Player>().enabled = false;
			else {
				SpriteInfo spriteInfo = go.GetComponent<SpriteInfo>();
				FurnitureObject furnitureInfo = go.GetComponent<FurnitureObject> ();
				
				// Because && binds tighter than ||, this reads as "non-static sprite, or
				// non-static furniture".
				if(spriteInfo!= null && !spriteInfo.isStatic || furnitureInfo!= null && !furnitureInfo.isStatic) {
					MovableItem mi = NGUITools.AddMissingComponent<MovableItem>(go);
					// This is reached with a static SpriteInfo only when the FurnitureObject is
					// non-static. Such an object keeps its MovableItem with autodestroy off.
					if(spriteInfo!= null)
						if(spriteInfo.isStatic)
							mi.autodestroy = false;
					mi.editMode = true;
				}
			}
		}		

	}
	
	public void DisableEditMode(bool characterDisable = true)
	{
		if(Constants.debugMode)
			Debug.Log("Edit Mode OFF");

		sceneTiles = SceneManager.Instance.GetSceneTiles();
		foreach (GameObject go in sceneTiles)
		{
			// With characterDisable false, the player falls into the else branch and stays
			// disabled. It only changes if it carries a MovableItem.
			if (go.tag == "Player" && characterDisable)
				go.GetComponent<Player>().enabled = true;
			else
			{
				MovableItem mi = go.GetComponent<MovableItem>();
				if( mi != null )
				{
					SpriteInfo spriteInfo = go.GetComponent<SpriteInfo>();
					FurnitureObject furnitureInfo = go.GetComponent<FurnitureObject>();
					// The tint is reset to white only for items in edit mode, but AutoDestroy is
					// then called on every MovableItem found.
					if(mi.editMode)
					{
						if (spriteInfo != null && !spriteInfo.isStatic)
							go.GetComponent<SpriteRenderer>().material.color = Color.white;
						
						if(furnitureInfo!= null && !furnitureInfo.isStatic) {
							SpriteRenderer[] newSprites = go.GetComponentsInChildren<SpriteRenderer>(true);
							for (int i = 0; i < newSprites.Length; i++)
								newSprites[i].material.color = Color.white;
						}
					}
					
					mi.AutoDestroy();
				}
			}
		}
		
		// The edition buttons are found by their clone name, so only the first match is destroyed.
		Object.DestroyImmediate(GameObject.Find("EditionButtons(Clone)"));
		// Emptying the list keeps it from holding onto scene tiles after editing ends.
		sceneTiles = new List<GameObject>();
	}

	void GetShopItemsSuccess(string result)
	{
		print("GET shopitems SUCCESS: "+result);
		// A JSON array of item objects is expected. A null result leaves shopItems as it was.
		IList response = (IList)Json.Deserialize(result);
		if(response == null) {
			return;
		}
		IDictionary shop = ConvertData(response);
		shopItems = (IDictionary)shop[ "shopitems" ];
		
		// When activeSideTab is still null, ChangeShopTab goes ahead and fills the shop grid.
		ChangeShopTab(InitialSideTab);
		
	}
	
	/// <summary>
	/// Wraps the array as {"shopitems": {"furniture": [items]}}. For example, three items give a
	/// "furniture" list of three. A non-object element fails the IDictionary cast.
	/// </summary>
	IDictionary ConvertData(IList data)
	{
		IDictionary result = new Dictionary<string, IDictionary>();
		Dictionary<string, IList> items = new Dictionary<string, IList>();
		List<IDictionary> furnitureItems = new List<IDictionary>();
		
		for(int i=0; i < data.Count;i++)
		{
			IDictionary d = (IDictionary)data[i];
			furnitureItems.Add(d);
		}
		
		items.Add("furniture", furnitureItems);
		
		result.Add("shopitems", items);
		return result;
	}
	
	void GetShopItemsFailed(int errorcode, string errors)
	{
		Debug.LogError(this+""+errors);
	}
	
	void ShowHouses(){
		
		// The value passed to Init is i*13000 in grid order, so entries get 0, 13000, 26000 and so
		// on. The flag is true only for the entry whose name equals the current house name.
		BoxCollider[] items = houseGrid.GetComponentsInChildren<BoxCollider>(true);
		
		
		string homeName = SceneManager.Instance.currentHouseName;
		int i = 0;
		foreach (BoxCollider item in items) {
			
			string houseName = item.gameObject.GetComponent<HouseShopEntry>().GetName();
			
			if (houseName == homeName){
				
				
					item.gameObject.GetComponent<HouseShopEntry>().Init(this,true,i * 13000);
				
				
			}else{
				item.gameObject.GetComponent<HouseShopEntry>().Init(this,false,i * 13000);
			}

			i ++;
		}
	}

	void ShowStoredFurniture(string itemsCategory)
	{
		if(shopItems == null) {
			return;
		}
		// Only the "furniture" category is built by ConvertData.
		IList items = (IList)shopItems[ itemsCategory ];
		
		IList filteredItems = FilterBySubcategory( items, activeTabSubcategory );
		if(filteredItems == null) {
			return;
		}
		
		// Existing entries, including inactive ones, are found by their BoxCollider and destroyed
		// before the rebuild.
		BoxCollider[] items2 = storedGrid.GetComponentsInChildren<BoxCollider>(true);
		foreach (BoxCollider item in items2)
			Object.DestroyImmediate(item.gameObject);
		
		storedList = User.GetStoredFurniture();
		
		
		foreach (IDictionary item in filteredItems)
		{
			int id = Convert.ToInt32( item[ "item_id" ] );
			int assetID = Convert.ToInt32( item[ "asset_id" ] );
			string name = (string)item[ "name" ];
			int price = Convert.ToInt32( item[ "price" ] );
			Sprite objectSprite = Resources.Load<Sprite>( "Sprites/Furniture/Thumbs/" + (string)item["thumb"] );
			
			// One entry is created per matching stored ID. An asset stored twice shows two
			// entries.
			for (int i=0; i<storedList.Count; i++){
				
				if (assetID == storedList[i]){
						GameObject go = Object.Instantiate( furnitureShopEntryPrefab ) as GameObject;
						go.name = name;
						go.transform.parent = storedGrid.transform;
						go.transform.localScale = new Vector3( 1,1,1 );
						
						//items
						FurnitureShopEntry shopEntry = go.GetComponent<FurnitureShopEntry>();
						// The trailing true marks the entry as stored rather than for sale.
						shopEntry.Init(id, name,price, assetID, objectSprite, this, true);
				}
				
			}
		}
		
		storedGrid.Reposition();
		storedGrid.GetComponent<PageScrollView>().RefreshMe();
	}
	
	void ShowShopItems(string itemsCategory)
	{
		if(shopItems == null) {
			return;
		}
		IList items = (IList)shopItems[ itemsCategory ];
		
		IList filteredItems = FilterBySubcategory( items, activeTabSubcategory );
		
		if(filteredItems == null) {
			return;
		}
		
		
		BoxCollider[] items2 = itemsGrid.GetComponentsInChildren<BoxCollider>(true);
		foreach (BoxCollider item in items2)
			Object.DestroyImmediate(item.gameObject);
		int i = 0;
		foreach (IDictionary item in filteredItems)
		{
			
			
			string name = (string)item[ "name" ];
			// Until the tutorial is finished, only the item named "caja con tv" is listed.
			if(!User.IsTutorialFinished() && name != "caja con tv")
				continue;
			
			int id = Convert.ToInt32( item[ "item_id" ] );
			int assetID = Convert.ToInt32( item[ "asset_id" ] );
			int price = Convert.ToInt32( item[ "price" ] );
			Sprite objectSprite = Resources.Load<Sprite>( "Sprites/Furniture/Thumbs/" + (string)item["thumb"] );
			
			
			
			//items
			GameObject go = Object.Instantiate( furnitureShopEntryPrefab ) as GameObject;
			// The running index prefix keeps entry names distinct even when item names repeat.
			go.name = string.Empty+i+name;
			
			go.transform.SetParent(itemsGrid.transform);
			go.transform.localScale = new Vector3( 1,1,1 );
			go.transform.localPosition = Vector3.zero;
			
			//items
			FurnitureShopEntry shopEntry = go.GetComponent<FurnitureShopEntry>();
			shopEntry.Init(id, name, price, assetID, objectSprite, this);
			
			i++;
			
		}
		itemsGrid.Reposition();
		itemsGrid.GetComponent<PageScrollView>().RefreshMe();
	}

	void SetTab(GameObject tab, bool active)
	{
		if(tab != null) {
			// The tab needs children named Background, icono and flecha. Without them, Find
			// returns null and GetComponent throws.
			UISprite bg = tab.transform.Find("Background").GetComponent<UISprite>();
			UISprite icon = tab.transform.Find("icono").GetComponent<UISprite>();
			UISprite arrow = tab.transform.Find("flecha").GetComponent<UISprite>();
			if(active) {
					// Background uses a lowercase "_on" while icon and arrow use "_ON". The else
					// branch undoes each swap exactly, so "x_OFF" becomes "x_on" and back.
					bg.spriteName = bg.spriteName.Replace("_OFF", "_on");
					icon.spriteName = icon.spriteName.Replace("_OFF", "_ON");
					arrow.spriteName = arrow.spriteName.Replace("_OFF", "_ON");
			}
			else {
				bg.spriteName = bg.spriteName.Replace("_on", "_OFF");
				icon.spriteName = icon.spriteName.Replace("_ON", "_OFF");
				arrow.spriteName = arrow.spriteName.Replace("_ON", "_OFF");
			}
		}
	}
	
	/// <summary>
	/// With nothing selected, the catalogue item whose asset_id equals paletteId becomes a stored
	/// entry. Otherwise the selected entry is copied. Stored entries get price 0.
	/// </summary>
	public void ReturnToStorage(int paletteId) {
		if (selectedShoppingItem == null) {
				IList items = (IList)shopItems[ "furniture" ];
				if (items != null) {
				foreach (IDictionary item in items)
				{
					int id = Convert.ToInt32( item[ "asset_id" ] );
					if (id == paletteId){
						int itemID = Convert.ToInt32( item[ "item_id" ] );
						int assetID = Convert.ToInt32(item["asset_id"]);
						string name = (string)item[ "name" ];
						int price = Convert.ToInt32( item[ "price" ] );
						Sprite objectSprite = Resources.Load<Sprite>( "Sprites/Furniture/Thumbs/" + (string)item["thumb"] );
						GameObject go = Object.Instantiate( furnitureShopEntryPrefab ) as GameObject;
						go.name = string.Empty+name;
						go.transform.parent = storedGrid.transform;
						go.transform.localScale = new Vector3( 1,1,1 );
						
						//items
						FurnitureShopEntry shopEntry = go.GetComponent<FurnitureShopEntry>();
						shopEntry.Init(itemID, name, 0, assetID, objectSprite, this, true);
	
						storedGrid.repositionNow = true;
						
						storedList.Add(assetID);
						// The loop stops at the first catalogue item with that asset ID.
						break;
					}
				}
				}
		} else {
			GameObject go = Object.Instantiate( furnitureShopEntryPrefab ) as GameObject;
			go.name = string.Empty+selectedShoppingItem.GetName();
			go.transform.parent = storedGrid.transform;
			go.transform.localScale = new Vector3( 1,1,1 );
			//items
			FurnitureShopEntry shopEntry = go.GetComponent<FurnitureShopEntry>();
			
			shopEntry.Init(selectedShoppingItem.id, selectedShoppingItem.GetName(), 0,selectedShoppingItem.GetAssetID(), selectedShoppingItem.GetSprite(), this, true);
			Debug.LogError("MUEBLE*: "+selectedShoppingItem.GetName());
	
			storedGrid.repositionNow = true;
			
			storedList.Add(selectedShoppingItem.GetAssetID());
		}
		// storedList is written back on both paths, even when no catalogue item matched.
		User.SetStoredFurniture(storedList);
		storedGrid.Reposition();
		storedGrid.GetComponent<PageScrollView>().RefreshMe();
	}
	
	public void ChangeShopTab(GameObject tab)
	{
		// The ID is set before the check, so paging follows the shop even when its tab is already
		// active.
		activeSideTabID = 0;
		if(activeSideTab != tab) {
			shopObject.SetActive(true);
			storageObject.SetActive(false);
			HousesObject.SetActive(false);
			CategoryTabs.SetActive(true);
			
			SetTab(activeSideTab, false);
			SetTab(tab, true);
			
			activeSideTab = tab;
			ShowShopItems("furniture");
			itemsGrid.repositionNow = true;
		}
	}

	public void ChangeStorageTab(GameObject tab)
	{
		activeSideTabID = 1;
		if(activeSideTab != tab) {
			shopObject.SetActive(false);
			storageObject.SetActive(true);
			HousesObject.SetActive(false);
			CategoryTabs.SetActive(true);
			
			SetTab(activeSideTab, false);
			SetTab(tab, true);
			
			activeSideTab = tab;
			ShowStoredFurniture("furniture");
			storedGrid.repositionNow = true;
		}
	}
	public void ChangeCategoryTab(GameObject tab)
	{

		if(activeCategoryTab != tab) {
			// The new tab is lit before the old one is dimmed. SetTab ignores a null previous tab.
			SetTab(tab, true);
			SetTab(activeCategoryTab, false);
			
			activeCategoryTab = tab;
				// Every category tab needs a TabInfo component.
				activeTabSubcategory = tab.GetComponent<TabInfo>().GetSubcategory();
				
			// On the houses tab (ID 2), nothing is refreshed because the category tabs are hidden
			// there.
			if (activeSideTabID == 0){
				ShowShopItems("furniture");
				itemsGrid.repositionNow = true;
			}
			
			if (activeSideTabID == 1){
				ShowStoredFurniture("furniture");
				storedGrid.repositionNow = true;
			}
		}
	}
	
	public void ChangeHouseTab(GameObject tab)
	{
		// ShowHouses runs on every call, even when the houses tab is already active, so the
		// current-house flag is refreshed.
		ShowHouses();
		
		activeSideTabID = 2;
		if(activeSideTab != tab) {
			shopObject.SetActive(false);
			storageObject.SetActive(false);
			HousesObject.SetActive(true);
			CategoryTabs.SetActive(false);
			
			SetTab(activeSideTab, false);
			SetTab(tab, true);
			
			activeSideTab = tab;
		}
	}

	//BUTTONS
	
	public void Show()
	{
		if(GoogleAnalytics.instance)
			GoogleAnalytics.instance.LogScreen("Tienda de muebles");
		GetComponent<ShowHideHUD>().Show();
	}
	
	public void Close()
	{
		// The unbought preview is removed before the panel hides.
		ClearSelectedShoppingItem();
		
		GetComponent<ShowHideHUD>().Hide();
		HUDManager.Instance.ShowManagedHUDElements( true );
		
		if(edited)
		{
			// The snapshot is rebuilt from the children of SceneRoot/Furniture on every edited
			// close.
			furnitureTiles.Clear();
			GameObject furnitureRoot = GameObject.Find("SceneRoot/Furniture");
			
			if(furnitureRoot != null)
			{
				for(int i = 0; i < furnitureRoot.transform.childCount; i++)
				{
					// Skip the player.
					if(furnitureRoot.transform.GetChild(i).tag != "Player")
					{
						SpriteInfo spriteInfo = furnitureRoot.transform.GetChild(i).GetComponent<SpriteInfo>();
						if(spriteInfo != null)
						{
							// Palette IDs are sent shifted by one, so paletteID 4 is sent as 5.
							// Colliders are removed after the data is recorded.
							int[] info = new int[5] {spriteInfo.paletteID+1, spriteInfo.CurrentOrientation, spriteInfo.isoCellFloor, spriteInfo.isoCellX, spriteInfo.isoCellY};
							furnitureTiles.Add(info);
							Object.DestroyImmediate(furnitureRoot.transform.GetChild(i).GetComponent<PolygonCollider2D>());
						}
						else
						{
							// Children without SpriteInfo are expected to carry a FurnitureObject.
							FurnitureObject furnitureObject = furnitureRoot.transform.GetChild(i).GetComponent<FurnitureObject>();
							int[] info = new int[5] {furnitureObject.paletteID+1, furnitureObject.GetOrientation(), furnitureObject.isoCellFloor,furnitureObject.isoCellX,furnitureObject.isoCellY};
							furnitureTiles.Add(info);
							
							PolygonCollider2D[] childColliders = furnitureRoot.transform.GetChild(i).GetComponentsInChildren<PolygonCollider2D>(true);
							for(int j = 0; j < childColliders.Length; j++)
								Object.DestroyImmediate(childColliders[j]);
						}
					}
				}
				
				// The layout is sent only if the root was found, but edited is reset either way.
				Server.PutHomeFurniture(furnitureTiles);
			}
			
			edited = false;
		}
		
		// Every close leaves edit mode, which re-enables the player.
		DisableEditMode();
	}
	public void Buy()
	{
		if(selectedShoppingItem == null){
			return;
		}
		
		int price = selectedShoppingItem.GetPrice();
		
		int[] wallet;
		wallet = User.GetWallet();
		
		// wallet[0] is compared with the price. For example, with 300 coins and a price of 500, a
		// popup appears, the preview is discarded, edit mode resumes, and no request is sent.
		if (wallet[0] < price)
		{
			Utils.showPopUp(gameObject,"Panel","buy","No tienes dinero","No tienes suficiente dinero!",false,string.Empty,false,string.Empty,true,false,string.Empty,string.Empty,false,true,Utils.PopUpAlign.CENTER);
			if(selectedShoppingItem != null)
				selectedShoppingItem.SetSelected(false);
			selectedShoppingItem = null;
			
			if(tempShoppingItem != null)
			{
				tempShoppingItemLastPosition = tempShoppingItem.transform.position;
				SceneManager.Instance.RemoveTileFromLayer(tempShoppingItem);
				Object.DestroyImmediate(tempShoppingItem);
			}
					
			tempEditionButtons = null;
			tempShoppingItem = null;
			buying = false;
			EnableEditMode();
			
			return;
		}
        // The loading indicator stays on until a coin handler turns it off. Passing a negative
        // amount subtracts the price.
        Utils.setLoading(true);
		Server.addOrSubstractCoinsSuccess += PutCoinsSuccess;
		Server.addOrSubstractCoinsFailed += PutCoinsFailed;
        Server.AddOrSubstractCoins(-price);
		
	}
	/// <summary>
	/// Completes placing a stored item without payment. The preview tile stays in the scene and
	/// only the references are dropped.
	/// </summary>
	public void PutStored()
	{
			buying = false;
	        EnableEditMode();
			ClearSelectedShoppingButton();
			
			SceneManager.Instance.CalculateWalkableTiles();
				
	}
	public void SetSelectedShoppingItem(FurnitureShopEntry newShoppingItem, bool stored = false)
	{
		// The shop panel is hidden while the player positions the preview.
		GetComponent<ShowHideHUD>().Hide();
		
		ClearSelectedShoppingItem();
		
		selectedShoppingItem = newShoppingItem;
		
		selectedShoppingItem.SetSelected(true);
		
		// The preview goes into the iso cell of the last preview position.
		int[] isoCell = Utils.WorldToISOCell(tempShoppingItemLastPosition);
		tempShoppingItem = SceneManager.Instance.AddTileToLayer("furniture", selectedShoppingItem.GetAssetID(), 0, 0, isoCell[0], isoCell[1], 0, "Furniture", false);	
		
		GameObject newEditionButtons = Object.Instantiate(Resources.Load("Prefabs/Editing/ShopButtons"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		tempEditionButtons = newEditionButtons.GetComponent<EditionButtons>();
		tempEditionButtons.followedTransform = tempShoppingItem.transform;
		tempEditionButtons.IsPurchase(true);
		tempEditionButtons.FShop = this;
		tempEditionButtons.SetStored(stored);
		
		// For a stored pick, List.Remove drops the first occurrence of the asset ID. The list is
		// saved and the grid entry destroyed.
		if(stored) {
			if(storedList.Contains(selectedShoppingItem.GetAssetID()))
				storedList.Remove(selectedShoppingItem.GetAssetID());
			User.SetStoredFurniture(storedList);
			
			Object.DestroyImmediate(selectedShoppingItem.gameObject);
			storedGrid.repositionNow = true;
		} else {
			buying = true;
		}
		
		// Passing false keeps the player disabled while the preview is placed.
		DisableEditMode(false);
		
		// The MovableItem lets the preview be dragged.
		NGUITools.AddMissingComponent<MovableItem>(tempShoppingItem);
		AudioManager.Instance.PlayFX("fx_drag", 0.8f);
	}
	
	/// <summary>
	/// Unlike ClearSelectedShoppingButton, this destroys the preview tile and its buttons and then
	/// recomputes walkable tiles.
	/// </summary>
	public void ClearSelectedShoppingItem()
	{
		if(selectedShoppingItem != null)
			selectedShoppingItem.SetSelected(false);
		selectedShoppingItem = null;
		
		if(tempShoppingItem != null)
		{
			// The position is remembered so the next preview appears at the same spot.
			tempShoppingItemLastPosition = tempShoppingItem.transform.position;
			if(tempEditionButtons != null)
				Object.DestroyImmediate(tempEditionButtons.gameObject);
			SceneManager.Instance.RemoveTileFromLayer(tempShoppingItem);
			
			Object.DestroyImmediate(tempShoppingItem);
		}
			
		tempEditionButtons = null;
		tempShoppingItem = null;
		
		SceneManager.Instance.CalculateWalkableTiles();
	}
    public void ClearSelectedShoppingButton()
	{
		if(selectedShoppingItem != null)
			selectedShoppingItem.SetSelected(false);
		
		selectedShoppingItem = null;
		
		tempEditionButtons = null;
		tempShoppingItem = null;
	}
	/// <summary>
	/// Matching is exact. Items with no "subcategory" key read as null through the IDictionary
	/// indexer, so they are excluded.
	/// </summary>
	public IList FilterBySubcategory( IList fitems, string subcategory)
	{
		if( subcategory == "none" )
			return fitems;
		
		IList newFilter = new List<IDictionary>();
		
		foreach( IDictionary itemDictionary in fitems )
		{
				
			if( (string)itemDictionary[ "subcategory" ] == subcategory )
				newFilter.Add( itemDictionary );
		}
		return newFilter;
	}
	
	public void InitialiceShopConfiguration()
	{
	}
	
	public void PreviousPage() {
		// Any ID other than 0, 1 or 2 does nothing.
		switch(activeSideTabID) {
		case 0:
			itemsGrid.GetComponent<PageScrollView>().PreviousPage();
			break;
		case 1:
			storedGrid.GetComponent<PageScrollView>().PreviousPage();
			break;
		case 2:
			houseGrid.GetComponent<PageScrollView>().PreviousPage();
			break;
		}
	}
	
	public void NextPage() {
		switch(activeSideTabID) {
		case 0:
			itemsGrid.GetComponent<PageScrollView>().NextPage();
			break;
		case 1:
			storedGrid.GetComponent<PageScrollView>().NextPage();
			break;
		case 2:
			houseGrid.GetComponent<PageScrollView>().NextPage();
			break;
		}
	}
}
