/*
 * Fills one tile of the avatar shop grid from item data and reports clicks back to the AvatarShop
 * that owns it. Init stores the item fields, then sets the name, price, thumbnail, bought state
 * and background on named child objects, in that order. The thumbnail lookup sets inited only when
 * it finds a picture, and SelectMe and ConfirmBuyMe check that flag before calling the shop.
 * SetSelected and SetBought switch the buy button and bought icon as the shop changes selection or
 * finishes a purchase. A small serializable pair of slot name and value is declared alongside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Serializable, so Unity can store these name/value pairs in serialized fields and lists.
/// </summary>
[System.Serializable]
public class AppareanceSetDict
{
	public string SlotName;
	public string SlotValue;

    public AppareanceSetDict(string k, string v)
    {
        SlotName = k;
        SlotValue = v;
    }
}

public class AvatarShopEntry : MonoBehaviour
{
	private AvatarShop parentShop;

    int id,
        price,
        appareanceID;
    private UI2DSprite drawnSprite;
    bool isBought,
        inited = false;
    private readonly float maxSpriteWidth = 288;			// The max sizes for placed sprite
    private readonly float maxSpriteHeight = 220;

    /// <summary>
    /// Background sprite suffixes: entries at even sibling positions get the first one, odd
    /// positions the second.
    /// </summary>
    int[] backgroundIndexes = { 1, 2 };

	public string category;
	public string subcategory;
	public Sprite none;
	public IList properties;

    private string itemName = string.Empty;
    private bool consumable = true;

    public int Id {
        get { return id; }
    }
    public int Price {
        get { return price; }
    }
    public int AppareanceID {
        get { return appareanceID; }
    }
    public bool IsBought {
        get { return isBought; }
    }

    public void Init(int id, string itemName, int price, int appareanceID,
                    bool isBought, bool consumable, string cat, string subcat, IList properties, AvatarShop parentShop)
    {
        this.id = id;
        this.parentShop = parentShop;
        // consumable must be stored before SetBought runs below, because SetBought reads it to
        // decide whether to show the bought icon.
        this.consumable = consumable;
        this.appareanceID = appareanceID;

        this.SetName(itemName);
        this.SetPrice(price);
        this.SetThumb(appareanceID);
        this.SetBought(isBought);
        this.SetBackground();

		this.category = cat;
		this.subcategory = subcat;
		this.properties = properties;
    }

    private void SetName(string itemName)
    {
        this.itemName = itemName;
        UISprite nameBadge = transform.Find("NameBadge").GetComponent<UISprite>();
        nameBadge.enabled = true;
        UILabel itemNameLabel = transform.Find("NameLabel").GetComponent<UILabel>();
        itemNameLabel.text = itemName;
    }
    private void SetPrice(int price)
    {
        this.price = price;

        UISprite priceBadge = transform.Find("PriceBadge").GetComponent<UISprite>();
        priceBadge.enabled = true;
        UILabel priceLabel = transform.Find("PriceLabel").GetComponent<UILabel>();
        priceLabel.text = string.Empty+price;
    }
    private void SetThumb(int id)
    {
        // Takes the first appearance set in the CharacterAppareances resources folder whose asset
        // name starts with the id padded to four digits, e.g. id 42 matches a name beginning with
        // 0042.
        CharacterAppareanceSet[] cas = Resources.LoadAll<CharacterAppareanceSet>("CharacterAppareances");

        Sprite tempThumb = null;
        for (int i = 0; i < cas.Length; i++)
        {
            if (cas[i].name.StartsWith(id.ToString("0000")))
            {
				if (User.GetGender () == Gender.MALE) {
					tempThumb = cas [i].thumbnail;
				} else {
					tempThumb = cas [i].thumbnailGirl;
				}
                break;
            }
        }
        // A negative id shows the none sprite even if a set matched.
        if (id < 0)
        {
            tempThumb = none;
        }
	
		// inited stays false when no thumbnail is found, which blocks ConfirmBuyMe and, for
		// non-negative ids, SelectMe.
		if (tempThumb != null) {
			drawnSprite = transform.Find ("Sprite").GetComponent<UI2DSprite> ();
			drawnSprite.sprite2D = tempThumb;
			drawnSprite.MakePixelPerfect ();
				
			// Reescalates the image if its too big (for sprites that don't fit)
			float scaleMultWidth = maxSpriteWidth / drawnSprite.width;
			float scaleMultHeight = maxSpriteHeight / drawnSprite.height;
				
			// Uses the smaller factor so the sprite fits inside 288x220 with its aspect ratio
			// kept, and small sprites are enlarged as well. Example: 576x110 gives factors 0.5 and
			// 2, so it becomes 288x55.
			if (scaleMultWidth < scaleMultHeight) {
				drawnSprite.width = (int)(drawnSprite.width * scaleMultWidth);
				drawnSprite.height = (int)(drawnSprite.height * scaleMultWidth);
			} else {
				drawnSprite.width = (int)(drawnSprite.width * scaleMultHeight);
				drawnSprite.height = (int)(drawnSprite.height * scaleMultHeight);
			}
			inited = true;
		}
    }
    private void SetBackground()
    {
        for (int i = 0; i < transform.parent.childCount; i++ )
        {
            if (transform.parent.GetChild(i) == this.transform)
            {
                // Pides el hermano en lugar de los hijos para que te devuelva el orden en el que se han ido cerando
                // es decir, de izq a der de arriba a abajo
                UISprite bg = transform.Find("Background").GetComponent<UISprite>();
                string spriteName = bg.spriteName;
                // Expects the current sprite name to end in a one-character index, which is
                // swapped for 1 or 2.
                spriteName = spriteName.Substring(0, spriteName.Length - 1);

                if (i % 2 == 0)
                {
                    spriteName += "" + backgroundIndexes[0];
                }
                else
                {
                    spriteName += "" + backgroundIndexes[1];
                }
                bg.spriteName = spriteName;
                bg.MakePixelPerfect();

                // Every second pair is mirrored. Example: index 0 gets suffix 1 and index 1 gets
                // suffix 2, both unflipped; indexes 2 and 3 get 1 and 2 mirrored; index 4 starts
                // over unflipped.
                if ((i / 2) % 2 != 0)
                {
                    bg.transform.localScale = new Vector3(-1, 1, 1);
                }
                
                break;
            }
        }
    }

    public void SelectMe()
    {
        // Find the proper prefab to instanciate 
        CharacterAppareanceSet[] cas = Resources.LoadAll<CharacterAppareanceSet>("CharacterAppareances");

        CharacterAppareanceSet tempThumb = null;
        for (int i = 0; i < cas.Length; i++)
        {
            if (cas[i].name.StartsWith(id.ToString("0000")))
            {
                tempThumb = cas[i];
                break;
            }
        }

        // Entries with a negative id can be selected even though no thumbnail set inited.
        if (inited || id < 0)
        {
            parentShop.SetSelectedShoppingItem(this);
        }
    }

    public void ConfirmBuyMe()
    {
		if (inited)
        {
			parentShop.BuySelectedShoppingItem();
        }
    }

    public void SetBought(bool isBought)
    {
        // The buy button is hidden whenever the bought state is set; SetSelected shows it again
        // only for unbought items.
        GameObject buyButton = transform.Find("BuyButton").gameObject;
        NGUITools.SetActive(buyButton, false);
        this.isBought = isBought;
        // Non-consumable entries keep their price shown and never show the bought icon here.
        if (consumable) 
        {
            GameObject boughtIcon = transform.Find("BoughtIcon").gameObject;
            NGUITools.SetActive(boughtIcon, isBought);
            if (isBought)
            {
                UISprite priceBadge = transform.Find("PriceBadge").GetComponent<UISprite>();
                priceBadge.enabled = false;
                UILabel priceLabel = transform.Find("PriceLabel").GetComponent<UILabel>();
                priceLabel.text = "";
            }
        }
    }
    public void SetSelected(bool isSelected) 
    {
        if (!isBought)
        {
            GameObject buyButton = transform.Find("BuyButton").gameObject;
            NGUITools.SetActive(buyButton, isSelected);
        }
    }

}
