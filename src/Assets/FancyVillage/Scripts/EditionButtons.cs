/*
 * Keeps a floating set of edit buttons next to a furniture item being placed, and turns the OK,
 * rotate and cancel presses into shop and scene actions. CalculateOffset attaches the widget to
 * the UI panel and finds an anchor point above the item's sprite. Update then re-places the widget
 * whenever the camera zooms or pans, or the item moves. SetStored and IsPurchase set the mode that
 * OnOK and OnCancel branch on. OnDestroy restores the item's sprite colours.
 */
using UnityEngine;

public class EditionButtons : MonoBehaviour
{

	/// <summary>
	/// The last item position, zoom and pan that were seen. Update compares against them so the
	/// widget is only re-placed when one of them changes.
	/// </summary>
	private Vector3 lastPosition = Vector3.zero;
	private float lastZoom = 1f;
	private Vector3 lastPan = Vector3.zero;
	/// <summary>
	/// Anchor relative to the item's position. For sprite bounds with min.x -1, max.x 3 and max.y
	/// 2, the offset is (1, 2.2, 0): centred across the sprite and a tenth of max.y above its top.
	/// </summary>
	private Vector3 offset = Vector3.zero;
	public Transform followedTransform;
	public UISprite purchaseAcceptIcon;
	private bool isPurchase = false;
	private bool stored = false;

    FurnitureShop fShop;

    public FurnitureShop FShop
    {
        set { fShop = value; }
        get { return fShop; }
    }

    void Start()
    {
		// followedTransform must already be assigned when Start runs, because CalculateOffset
		// reads its sprite.
		CalculateOffset();
    }

	/// <summary>
	/// Only true changes the sprite. Passing false records the flag and leaves the current icon as
	/// it is.
	/// </summary>
	public void SetStored(bool st)
	{
		if(st)
		{
			purchaseAcceptIcon.spriteName = "editbuttons_ok";
		}
		purchaseAcceptIcon.MakePixelPerfect();
		stored = st;
	}


	void Update()
	{
		if(followedTransform == null)
		{
			return;
		}
		// Re-placing only on change avoids running the two camera conversions every frame.
		if(lastZoom != Camera.main.orthographicSize
		|| lastPosition != followedTransform.position
		|| lastPan != Camera.main.transform.position)
		{
			UpdatePosition();
		}
	}

	public void IsBought(bool bought)
	{
		if(bought)
		{
			purchaseAcceptIcon.spriteName = "editbuttons_ok";
		}
	}

	/// <summary>
	/// A GameObject named "Panel" must exist. The scale is reset to 1 after reparenting so the
	/// widget does not inherit a size from the panel. Sprite bounds are in the sprite's local
	/// space, so the offset ignores any scale on the item.
	/// </summary>
	public void CalculateOffset()
	{
		GameObject panel = GameObject.Find("Panel");
		transform.parent = panel.transform ;
		transform.localScale = new Vector3(1f,1f,1f);

		SpriteRenderer sr = followedTransform.GetComponentInChildren<SpriteRenderer>();
		offset = new Vector3((sr.sprite.bounds.min.x + sr.sprite.bounds.max.x)/2f, sr.sprite.bounds.max.y + sr.sprite.bounds.max.y/10f , 0f);

		UpdatePosition();
		NGUITools.SetActive(gameObject, true);
	}

	/// <summary>
	/// Projects the anchor through the main camera's viewport and back out through the NGUI camera.
	/// For example, an anchor at viewport (0.5, 0.5) lands at the centre of the UI camera's view,
	/// before the fixed 0.14 lift is added.
	/// </summary>
	void UpdatePosition()
	{
		Vector3 posi = new Vector3(followedTransform.position.x + offset.x,
		                           followedTransform.position.y + offset.y,
		                           0f); 

		posi = Camera.main.WorldToViewportPoint(posi);
		posi = UICamera.currentCamera.ViewportToWorldPoint(posi);
		posi.y += 0.14f;
		posi.z = 0f;
		transform.position = posi;


		// The comparison values are cached after moving, so Update stays idle until something
		// changes again.
		lastPosition = followedTransform.position;
		lastZoom = Camera.main.orthographicSize;
		lastPan = Camera.main.transform.position;
	}

	public void IsPurchase(bool value)
	{
		isPurchase = value;
		if (isPurchase)
		{
			purchaseAcceptIcon.spriteName = "editbuttons_comprar";
			purchaseAcceptIcon.MakePixelPerfect();
		}
		else
		{
			purchaseAcceptIcon.spriteName = "editbuttons_ok";		
		}
		purchaseAcceptIcon.MakePixelPerfect();
	}

	/// <summary>
	/// If the item does not fit, the method returns before anything else runs, so the widget stays
	/// and the HUD is not shown.
	/// </summary>
	public void OnOK()
	{
		if (Constants.debugMode)
		{
			Debug.Log("OK");
		}
		if(!followedTransform.GetComponent<MovableItem>().fitsInPlace)
		{
			return;
		}
		followedTransform.GetComponent<MovableItem>().SetSortingLayer("Furniture");

		if (this.stored)
		{
			fShop.PutStored();
			// A stored item is placed through the shop, and its placement grid is removed before
			// the walkable tiles are recomputed.
			followedTransform.GetComponent<MovableItem>().RemoveGrid();
			DestroyImmediate(gameObject);
            SceneManager.Instance.CalculateWalkableTiles();
        }
		else if (isPurchase)
		{
			fShop.Buy();
			DestroyImmediate(gameObject);
            SceneManager.Instance.CalculateWalkableTiles();
        }
		else
		{
			// In plain edit mode the item simply stays where it is. Only the widget is removed,
			// and walkable tiles are not recomputed.
			DestroyImmediate(gameObject);
		}
        fShop.GetComponent<ShowHideHUD>().Show();
	}

	public void OnRotate()
	{
		if (Constants.debugMode)
		{
			Debug.Log("Rotate");
		}
		AudioManager.Instance.PlayFX("fx_drag", .8f);
		followedTransform.GetComponent<MovableItem>().RotateItem();

		// Rotating can change the sprite's bounds, so the anchor is recomputed.
		CalculateOffset();
	}

	public void OnCancel()
	{
		if (Constants.debugMode)
		{
			Debug.Log("Cancel");
		}
		AudioManager.Instance.PlayFX("fx_cancel", .8f);
		if (this.stored)
		{
            // The palette ID comes from SpriteInfo when the item has one, and otherwise from
            // FurnitureObject.
            if (followedTransform.GetComponent<SpriteInfo>() != null)
            {
                fShop.ReturnToStorage(followedTransform.GetComponent<SpriteInfo>().paletteID);
            }
            else
            {
                fShop.ReturnToStorage(followedTransform.GetComponent<FurnitureObject>().paletteID);
            }
			SceneManager.Instance.RemoveTileFromLayer(followedTransform.gameObject);
            SceneManager.Instance.CalculateWalkableTiles();
			DestroyImmediate(followedTransform.gameObject);
			DestroyImmediate(gameObject);

		}
		else if (isPurchase)
		{
			// In purchase mode neither the item nor this widget is destroyed here. The shop is
			// returned to edit mode with buying cleared.
			if(fShop != null)
			{
				fShop.ClearSelectedShoppingItem();
			}
			fShop.EnableEditMode();
			fShop.buying = false;
            
		}
		else
		{
			// Cancelling an item that was neither stored nor being bought removes it from the
			// scene.
			SceneManager.Instance.RemoveTileFromLayer(followedTransform.gameObject);
            SceneManager.Instance.CalculateWalkableTiles();
            DestroyImmediate(followedTransform.gameObject);
			DestroyImmediate(gameObject);
		}
        fShop.GetComponent<ShowHideHUD>().Show();
	}

	void OnDestroy()
	{
		if(followedTransform != null)
		{
			// A SpriteInfo item has only its root renderer reset. Otherwise every child renderer,
			// including inactive ones, is whitened and set back to sorting order 0, except those
			// whose object name starts with "grid".
			if(followedTransform.GetComponent<SpriteInfo>() != null)
			{
				followedTransform.GetComponent<SpriteRenderer>().material.color = Color.white;
			}
			else
			{
				SpriteRenderer[] children = followedTransform.GetComponentsInChildren<SpriteRenderer>(true);
				for(int i = 0; i < children.Length; i++)
				{
					if(children[i].gameObject.name.StartsWith("grid"))								
						continue;	
					children[i].material.color = Color.white;
					children[i].sortingOrder = 0;
				}
			}
		}
	}

}
