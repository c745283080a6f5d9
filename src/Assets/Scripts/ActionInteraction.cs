/*
 * Shows a panel anchored above a scene object and parented under the scene's "Panel" object, and
 * sends the listener an "OnFinish" message when pressed. Init must run first: it stores the
 * listener, records whether a confirmation sprite is used, hides the "Correct" child sprite and
 * plays a pop sound. With that option on, PressButton takes two presses: the first reveals the
 * sprite, the second notifies and destroys the panel. Without it, one press does both.
 */
using UnityEngine;

/// <summary>
/// ActionInteraction
/// Creates a Panel to turn on a sprite inside an object.
/// </summary>
public class ActionInteraction : MonoBehaviour 
{
	private GameObject listener = null;
	private Vector3 toPosition;
	private float lastZoom;
	private Vector3 lastPan;
    private bool ShowCorrect;
    UISprite Correct;
    /// <summary>
    /// Tracks presses while the sprite option is on: 0 before the first press, 1 once the sprite is
    /// shown.
    /// </summary>
    private int CorrectCheck;

    public void Init(GameObject listener, GameObject obj, bool CheckingSprite)
    {
        CorrectCheck = 0;
        ShowCorrect = CheckingSprite;
		this.listener = listener;
        gameObject.GetComponent<AttachPanelToObject>().Init(obj.transform, AttachPanelToObject.AnchorPointOptions.top, new Vector3(0f, 0.14f, 0f));

        GameObject panelInteraction = GameObject.Find("Panel");
        this.transform.parent = panelInteraction.transform;
        this.transform.localScale = new Vector3(1, 1, 1);

        Correct = this.transform.FindChild("Correct").gameObject.GetComponent<UISprite>();
        Correct.enabled = false;

        AudioManager.Instance.PlayFX("fx_pop", 0.8f);
		NGUITools.SetActive(gameObject, true);
    }

    public void PressButton() 
	{
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
        if (ShowCorrect)
        {
            if (CorrectCheck == 0)
            {
                Correct.enabled = true;
                CorrectCheck = 1;
            }
            else
            {
                if (listener != null)
                {
                    listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
                }
                DestroyImmediate(gameObject);
            }
        }
        else
        {
                if (listener != null)
                {
                    listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
                }
                DestroyImmediate(gameObject);            
        }

	}
}
