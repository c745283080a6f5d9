/*
 * Shows a panel above a scene object that, when pressed, spawns a tourism panel from a prefab and
 * fills it with two name and address pairs. While that panel exists, this button and every
 * ActionInteractionGame button stay disabled. LateUpdate checks the spawned instance each frame.
 * When it reads as null after being destroyed, the buttons are re-enabled and the shown flag is
 * cleared, so the restore happens once. Init attaches the panel, parents it under the scene's
 * "Panel" object and must run first.
 */
using UnityEngine;

/// <summary>
/// ActionInteractionTourism
/// Creates a Panel to launch the Tourism panel.
/// </summary>
public class ActionInteractionTourism : MonoBehaviour
{
    private GameObject listener = null;
    private Vector3 toPosition;
    private float lastZoom;
    private Vector3 lastPan;
    private GameObject panel;
    private int game;
    private string gameInfo;

    /// <summary>
    /// Assigned in the Inspector; PressButton instantiates it and expects a TourismPanel component
    /// on it or on one of its children.
    /// </summary>
    public GameObject tourismPanelPrefab;

    private GameObject tourismPanel;
    private bool tourismPanelShown;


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

        tourismPanelShown = true;
        tourismPanel = (GameObject)Instantiate(tourismPanelPrefab);
        // The two lists are parallel: the name at index i pairs with the address at index i, so
        // entries must always be added in pairs.
        System.Collections.Generic.List<string> localNames = new System.Collections.Generic.List<string>();
        System.Collections.Generic.List<string> localAddress = new System.Collections.Generic.List<string>();
        localNames.Add("University of Cambridge");
        localAddress.Add("http://www.cam.ac.uk/");
        localNames.Add("New York City");
        localAddress.Add("http://www1.nyc.gov/");
        tourismPanel.GetComponentInChildren<TourismPanel>().Initialize(localNames, localAddress);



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
        // Check if tourism panel is finished
        if (tourismPanelShown && tourismPanel == null)
        {
            // Enable our button and all game buttons
            EnableButton(this);
            ActionInteractionGame[] actionInteractions = FindObjectsOfType<ActionInteractionGame>();
            foreach (ActionInteractionGame interaction in actionInteractions)
            {
                EnableButton(interaction);
            }

            tourismPanelShown = false;
        }
    }

    /// <summary>
    /// Sets the target's own sprite, its collider and all child sprites, inactive ones included, to
    /// op; calling it with no second argument re-enables them.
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
