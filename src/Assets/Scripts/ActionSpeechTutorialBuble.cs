/*
 * Shows a tutorial bubble above a scene object with a tokenized message and button label, growing
 * it from zero scale over 0.2 seconds. Init stores the listener and must run before PressButton.
 */
using UnityEngine;

/// <summary>
/// ActionSpeechTutorialBuble
/// Creates a Panel of a type tutorial to instruct users.
/// </summary>
public class ActionSpeechTutorialBuble : MonoBehaviour 
{
    public UILabel buttonText;
    public UILabel Text;
    public GameObject button;

    private GameObject listener;
	
    public void Init(GameObject listener, GameObject obj, string messageText, string buttonText )
    {
        this.listener = listener;
        gameObject.GetComponent<AttachPanelToObject>().Init(obj.transform, AttachPanelToObject.AnchorPointOptions.top, new Vector3(0f , 0.14f, 0f ));
        GameObject panelInteraction = GameObject.Find("Panel");
        this.transform.parent = panelInteraction.transform;
        this.transform.localScale = Vector3.zero;
        Text.text = Utils.ParseTokenizedText(messageText);
        this.buttonText.text = Utils.ParseTokenizedText(buttonText);
        NGUITools.SetActive(gameObject, true);
        TweenScale.Begin(gameObject, 0.2f, Vector3.one);
    }

    /// <summary>
    /// Pressing hides only the button and sends OnFinish; unlike the other bubbles, this one is not
    /// destroyed and stays in the scene.
    /// </summary>
    public void PressButton() 
	{ 
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
        NGUITools.SetActive(this.button, false);

		if (listener != null)
		{
			listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
		}
	}


}
