/*
 * Shows one step of a startup tutorial that asks the player for a name, a gender or a language.
 * Init chooses the step from idType, pins the panel beside the object tagged "permanentbubbles"
 * and points the accept button at the matching handler. The name and gender handlers store the
 * value locally and send it with Server.PutUser, and the panel closes only when OnPutUserSuccess
 * arrives. The language step closes at once through PressButton, which tells the listener OnFinish
 * and destroys both panels. ValueChanged records toggle choices before the player presses accept.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  Tutorial panel shown at startup, used to set the player's name, gender or language
/// </summary>
public class ActionTutorial : MonoBehaviour {

	public GameObject nameGO;
	public GameObject sexGO;
	public GameObject languageGO;
	
	public UILabel name_label;
	public UIButtonMessage AcceptButton;
	
	GameObject listener;
	GameObject followedPanel;

	private bool isMale = true;
	
	//---------------------------------------------------

	public void Init(GameObject listener, int idType) {

		followedPanel = GameObject.FindGameObjectWithTag("permanentbubbles");
		// Attaches this panel to the right side of the bubble panel, shifted slightly left.
		GetComponent<AttachPanelToPanel>().Init(followedPanel, UIAnchor.Side.Right, new Vector2(-0.16f, 0f), Vector2.zero);

		this.listener = listener;
		
		AudioManager.Instance.PlayFX("fx_pop", 0.8f);
		
		if(idType == 0) {
			NGUITools.SetActive(nameGO, true);
			name_label.text = Localization.instance.Get("Tutorial_NameLabel");
			// The button message calls whichever function is named here, so each step gets its own
			// handler. An idType outside 0 to 2 shows no step and leaves the button unchanged.
			AcceptButton.functionName = "PressButtonName";
		}
		else if(idType == 1) {
			NGUITools.SetActive(sexGO, true);
			AcceptButton.functionName = "PressButtonSex";
		}
		else if(idType == 2) {
			NGUITools.SetActive(languageGO, true);
			AcceptButton.functionName = "PressButtonLanguage";
		}
		
	}

	//---------------------------------------------------	
	public void PressButton() {
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		if (listener != null) {
			listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
		}
		// Destroys the object found in Init, so PressButton needs Init to have run first.
		DestroyImmediate(followedPanel.gameObject);
		DestroyImmediate(gameObject);
	}
	//---------------------------------------------------	
	public void PressButtonName() {

		string globalId = Localization.instance.Get("Tutorial_NameLabel"); 
		
		// A label that still shows the prompt text counts as empty.
		if(name_label.text == string.Empty || name_label.text == globalId) {
			AudioManager.Instance.PlayFX("fx_error", 0.8f);
			Utils.showPopUp(gameObject, "Panel", string.Empty, string.Empty, "Debes escribir un nombre valido", false, string.Empty, 
			                 false, string.Empty, true, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
		}
		else {
			User.SetPlayerName(name_label.text);
			
			IDictionary values = new Dictionary<string, object>();
			values.Add("nickname", name_label.text);

			// The panel stays open until putUserSuccess calls OnPutUserSuccess, which closes it.
			Server.PutUser(values);
		}

	}
	//---------------------------------------------------	
	public void PressButtonSex() {		
		
		// isMale starts as true, so the gender is male unless a group 1 toggle changed it.
		User.SetGender(isMale == true ? Gender.MALE : Gender.FEMALE);
		
		IDictionary values = new Dictionary<string, object>();
		values.Add("gender", User.GetGenderIndex());	
		
		Server.PutUser(values);	
	}
	//---------------------------------------------------	

	public void PressButtonLanguage() {		
		PressButton();
	}
	//---------------------------------------------------	

	public void ValueChanged() {
		// Only toggles that turn on are handled. A toggle named "Female" becomes "female", which
		// does not start with "male", so isMale is false. In group 2 the toggle's name becomes the
		// language.
		if(UIToggle.current.value == true) {
			switch(UIToggle.current.group) {
			case 1:
				isMale = UIToggle.current.name.ToLower().StartsWith("male");
				break;
			case 2:
				Localization.instance.currentLanguage = UIToggle.current.name;
				Debug.Log("<color=yellow> Language set to " + UIToggle.current.name + " </color>");
				break;
			}
		}

	}

	#region UNITY API

	private void OnEnable() {
		// Unsubscribing in OnDisable stops a destroyed panel from receiving later server events.
		Server.putUserSuccess += OnPutUserSuccess;
		Server.putUserFailed += OnPutUserFailed;
	}

	private void OnDisable() {
		Server.putUserSuccess -= OnPutUserSuccess;
		Server.putUserFailed -= OnPutUserFailed;
	}

	#endregion

	#region SERVER CALLBACKS

	private void OnPutUserSuccess(string result) {
		IDictionary user = (IDictionary)MiniJSON.Json.Deserialize (result);
		IList appareanceSets = (IList)user ["appareance_sets"];
		// An empty list leaves the stored appearance sets unchanged.
		if (appareanceSets.Count > 0) {
			List<int> setIndexes = new List<int>();
			for (int i = 0; i < appareanceSets.Count; ++i)
				setIndexes.Add (System.Convert.ToInt32 (appareanceSets [i]));
			User.SetAppareanceSet (setIndexes);
		}
		PressButton ();
	}

	private void OnPutUserFailed(int errorCode, string error) {
		// On failure the error is only logged, and the panel stays open.
		Debug.LogError ( "(" + errorCode + ") " + error);
	}

	#endregion

}
