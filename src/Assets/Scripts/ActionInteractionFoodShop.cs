/*
 * Shows a panel above a scene object that opens the food shop through HUDManager when pressed.
 * While the shop is open, the panel disables itself and every ActionInteractionGame button.
 * PressButton sets a flag and keeps the returned shop object. LateUpdate checks that object each
 * frame, and once it reads as null after being destroyed, re-enables the same buttons and clears
 * the flag so the restore runs once. Init attaches and parents the panel and must be called first.
 */
using UnityEngine;

/// <summary>
/// ActionInteractionFoodShop
/// Creates a Panel to start a food shop type game.
/// </summary>
public class ActionInteractionFoodShop : MonoBehaviour 
{
    private GameObject listener = null;
    private Vector3 toPosition;
    private float lastZoom;
    private Vector3 lastPan;
	private GameObject panel;
	private int game;
	private string gameInfo;

	private GameObject foodshop;
	private bool foodShopShown;

    public void Init(GameObject listener, GameObject obj)
    {
		this.listener = listener;
        gameObject.GetComponent<AttachPanelToObject>().Init(obj.transform, AttachPanelToObject.AnchorPointOptions.top, new Vector3(0f, 0.24f, 0f));

		panel = GameObject.Find("Panel");
        this.transform.parent = panel.transform;
        this.transform.localScale = new Vector3(1, 1, 1);

        AudioManager.Instance.PlayFX("fx_pop", 0.8f);
		NGUITools.SetActive(gameObject, true);
    }

    public void PressButton() 
	{
        AudioManager.Instance.PlayFX("fx_button", 0.8f);

		foodShopShown = true;
		foodshop = HUDManager.Instance.ShowFoodShop();

		// Disable our button and all game buttons
		EnableButton(this, false);
		ActionInteractionGame[] actionInteractions = FindObjectsOfType<ActionInteractionGame>();
		foreach (ActionInteractionGame interaction in actionInteractions)
		{
			EnableButton(interaction, false);
		}
	}

	void LateUpdate()
	{
		// Check if food shop is finished
		if (foodShopShown && foodshop == null)
		{
			// Enable our button and all game buttons
			EnableButton(this);
			ActionInteractionGame[] actionInteractions = FindObjectsOfType<ActionInteractionGame>();
			foreach (ActionInteractionGame interaction in actionInteractions)
			{
				EnableButton(interaction);
			}

			foodShopShown = false;
		}
	}

	/// <summary>
	/// Toggles a button by setting its own sprite, its collider and every sprite beneath it to op.
	/// Inactive children are included because of the true argument, and the default op of true
	/// re-enables. The target is expected to carry both a UISprite and a BoxCollider.
	/// </summary>
	private void EnableButton(MonoBehaviour target, bool op = true)
	{
		UISprite uiSprite = target.GetComponent<UISprite>();
		UISprite[] uiSprites = target.GetComponentsInChildren<UISprite>(true);
		BoxCollider uiCollider = target.GetComponent<BoxCollider>();
		uiSprite.enabled = op;
		uiCollider.enabled = op;
		foreach (UISprite uiS in uiSprites) 
		{
			uiS.enabled = op;
		}
	}
}
