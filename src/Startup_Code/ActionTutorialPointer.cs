/*
 * Shows a tutorial pointer, which is a label plus one arrow aimed at a HUD element, and uses a
 * finishType string to decide how the tutorial step ends. The eight-argument Init picks the arrow
 * and parses finishType. For most types it adds a UIPanel at depth 100 to the target and a
 * UIButtonMessage whose clicks call back into Word, FoodShop, FinishRetarded, After or Finish
 * here. Finish removes those added components, destroys the pointer unless finishType starts with
 * "after", and sends OnFinish to the listener. Update also ends the step once the UIAnchor's
 * container becomes null. The shared fields carry state from Init to these callbacks.
 */
using UnityEngine;

public class ActionTutorialPointer : MonoBehaviour {

	public GameObject topArrow;
	public GameObject bottomArrow;
	public GameObject leftArrow;
	public GameObject rightArrow;
	public UILabel label;
	
	GameObject hudElement;
	GameObject tutorialOverrrides;
	GameObject listener;
	GameObject parent;
	GameObject original_parent;
	string finishType;
	
	GameObject hudGO;
	
	UIPanel panel;
	UIButtonMessage buttonMessage;
	bool initialized = false;
	UIAnchor anchorCheck;
	
	/// <summary>
	/// Default delay used by FinishRetarded; Init overwrites it for "autofinish" (2 unless given)
	/// and "retarded" types, while "foodshop" keeps this 0.1.
	/// </summary>
	float time_to_invoke = 0.1f;
	GameObject hudElementSecondary;
	string secondaryObject_name;
	
	//---------------------------------------------------
	public void Init(string position, string text) {

		// Text is run through Utils.ParseTokenizedText here, while the other Init assigns it raw.
		label.text = Utils.ParseTokenizedText(text);
		
		UIAnchor.Side side = UIAnchor.Side.Top;
		
		// The position names the side of the target where the pointer sits, and the arrow on the
		// opposite side is shown, so "top" enables bottomArrow. An unmatched position leaves every
		// arrow as it was.
		if (position == "top") {
			side = UIAnchor.Side.Top;
			NGUITools.SetActive(bottomArrow, true);
			NGUITools.SetActive(topArrow, false);
			NGUITools.SetActive(rightArrow, false);
			NGUITools.SetActive(leftArrow, false);
		}
		else if (position == "bottom") {
			side = UIAnchor.Side.Bottom;
			NGUITools.SetActive(topArrow, true);
			NGUITools.SetActive(bottomArrow, false);
			NGUITools.SetActive(rightArrow, false);
			NGUITools.SetActive(leftArrow, false);
		}
		else if (position == "left") {
			side = UIAnchor.Side.Left;
			NGUITools.SetActive(rightArrow, true);
			NGUITools.SetActive(bottomArrow, false);
			NGUITools.SetActive(topArrow, false);
			NGUITools.SetActive(leftArrow, false);
			
		}
		else if (position == "right") {
			side = UIAnchor.Side.Right;
			NGUITools.SetActive(leftArrow, true);
			NGUITools.SetActive(bottomArrow, false);
			NGUITools.SetActive(topArrow, false);
			NGUITools.SetActive(rightArrow, false);
		}

	}
	
	//---------------------------------------------------
	public void Init(GameObject listener, string position, Vector2 relativeOffset, Vector2 pixelOffset, GameObject hudElement, 
	                 string finishType, string text, GameObject hudGO) {

		this.listener = listener;
		this.finishType = finishType;
		
		this.hudGO = hudGO;
		
		label.text = text;
		
		this.hudElement = hudElement;
		
		UIAnchor.Side side = UIAnchor.Side.Top;
		
		// Only the matching arrow is switched on; the other arrows keep whatever state the prefab
		// gave them.
		if (position == "top") {
			side = UIAnchor.Side.Top;
			NGUITools.SetActive(bottomArrow, true);
		}
		else if (position == "bottom") {
			side = UIAnchor.Side.Bottom;
			NGUITools.SetActive(topArrow, true);
		}
		else if (position == "left") {
			side = UIAnchor.Side.Left;
			NGUITools.SetActive(rightArrow, true);
			
		}
		else if (position == "right") {
			side = UIAnchor.Side.Right;
			NGUITools.SetActive(leftArrow, true);
		}
		
		// "autofinish" calls Finish after 2 seconds, and "autofinish-N" after N, e.g.
		// "autofinish-3.5" splits into ["autofinish","3.5"] and waits 3.5 s. No click hook is
		// added.
		if(finishType.StartsWith("autofinish")) {
			string[] seconds =  finishType.Split(new char[] {'-'});
			time_to_invoke = 2;
			
			if(seconds.Length == 2)
				time_to_invoke = System.Convert.ToSingle(finishType.Split(new char[] {'-'})[1]);
			
			Invoke("Finish", time_to_invoke);
		}
		else if(finishType.StartsWith("retarded")) {
			string[] seconds = finishType.Split(new char[] {'-'});
			time_to_invoke = 0.1f;
			
			hudElementSecondary = hudElement;
			
			if(seconds.Length == 2) {
				time_to_invoke = System.Convert.ToSingle(finishType.Split(new char[] {'-'})[1]);
			} else if(seconds.Length == 3) {
				time_to_invoke = System.Convert.ToSingle(finishType.Split(new char[] {'-'})[1]);
				secondaryObject_name = finishType.Split(new char[] {'-'})[2];
				hudElementSecondary = hudElement.transform.Find(secondaryObject_name).gameObject;
			}
			
			// A panel at depth 100 draws the target above other UI while the pointer is up; Finish
			// destroys it.
			panel = hudElement.AddComponent<UIPanel>();
			panel.depth = 100;
			
			buttonMessage = hudElementSecondary.AddComponent<UIButtonMessage>();
			buttonMessage.target = gameObject;
			buttonMessage.functionName = "FinishRetarded";
			
			// Toggling the element off and on makes NGUI pick up the newly added panel and message
			// components.
			NGUITools.SetActive(hudElement, false);
			NGUITools.SetActive(hudElement, true);
		}
		else if(finishType.StartsWith("inmediate")) {
			string[] seconds = finishType.Split(new char[] {'-'});
			hudElementSecondary  = hudElement;
			
			if(seconds.Length == 2) {
				secondaryObject_name = finishType.Split(new char[] {'-'})[1];
				hudElementSecondary  = hudElement.transform.Find(secondaryObject_name).gameObject;
			}
			
			panel = hudElement.AddComponent<UIPanel>();
			panel.depth = 100;
			
			buttonMessage = hudElementSecondary.AddComponent<UIButtonMessage>();
			buttonMessage.target = gameObject;
			buttonMessage.functionName = "Finish";
			
			NGUITools.SetActive(hudElement, false);
			NGUITools.SetActive(hudElement, true);
		}
		else if(finishType == "ignore") {
			
			hudElementSecondary  = hudElement;        
			
			foreach(UIButtonMessage uibm in hudElement.GetComponents<UIButtonMessage>()) {
				uibm.enabled = false;
			}
			
			foreach(UIButton uib in hudElement.GetComponents<UIButton>()) {
				uib.enabled = false;
			}
			
			foreach(SceneLoader sl in hudElement.GetComponents<SceneLoader>()) {
				sl.enabled = false;
			}
			
			panel = hudElement.AddComponent<UIPanel>();
			panel.depth = 100;
			
			buttonMessage = hudElementSecondary.AddComponent<UIButtonMessage>();
			buttonMessage.target = gameObject;
			buttonMessage.functionName = "Finish";
			
			NGUITools.SetActive(hudElement, false);
			NGUITools.SetActive(hudElement, true);
		}
		else if(finishType.StartsWith("after")) {
			string[] seconds = finishType.Split(new char[] {'-'});
			hudElementSecondary  = hudElement;
			
			if(seconds.Length == 2) {
				secondaryObject_name = finishType.Split(new char[] {'-'})[1];
				hudElementSecondary  = hudElement.transform.Find(secondaryObject_name).gameObject;
			}
			
			if(hudElementSecondary.GetComponent<UIButtonMessage>() != null) {
				hudElementSecondary.GetComponent<UIButtonMessage>().enabled = false;
			}
			
			if(hudElementSecondary.GetComponent<UIButton>() != null) {
				hudElementSecondary.GetComponent<UIButton>().enabled = false;
			}
			
			panel = hudElement.AddComponent<UIPanel>();
			panel.depth = 100;
			
			buttonMessage = hudElementSecondary.AddComponent<UIButtonMessage>();
			buttonMessage.target = gameObject;
			buttonMessage.functionName = "After";
			
			NGUITools.SetActive(hudElement, false);
			NGUITools.SetActive(hudElement, true);
		}
		else if(finishType == "foodshop") {
			
			hudElementSecondary  = hudElement;        
			
			foreach(UIButtonMessage uibm in hudElementSecondary.GetComponents<UIButtonMessage>()) {
				uibm.enabled = false;
			}
			
			foreach(UIButton uib in hudElementSecondary.GetComponents<UIButton>()) {
				uib.enabled = false;
			}
			
			panel = hudElement.AddComponent<UIPanel>();
			panel.depth = 100;
			
			buttonMessage = hudElementSecondary.AddComponent<UIButtonMessage>();
			buttonMessage.target = gameObject;
			buttonMessage.functionName = "FoodShop";
			
			NGUITools.SetActive(hudElement, false);
			NGUITools.SetActive(hudElement, true);
		}
		else if(finishType == "word") {
			
			hudElementSecondary  = hudElement;        
			
			hudElement.AddComponent<BoxCollider2D>();
			
			panel = hudElement.AddComponent<UIPanel>();
			panel.depth = 100;    
			
			buttonMessage = hudElementSecondary.AddComponent<UIButtonMessage>();
			buttonMessage.target = gameObject;
			buttonMessage.functionName = "Word";
			
			NGUITools.SetActive(hudElement, false);
			NGUITools.SetActive(hudElement, true);
		}
		else {
			Debug.Log("Error, metodo no reconocido");
		}

		// AttachPanelToPanel places the pointer next to hudElement using the chosen side and both
		// offsets.
		GetComponent<AttachPanelToPanel>().Init(hudElement, side, relativeOffset, pixelOffset);
		
		AudioManager.Instance.PlayFX("fx_tutorial", 0.8f);

		// initialized is set last so Update cannot test the anchor before Init has finished.
		anchorCheck = GetComponent<UIAnchor>();
		initialized = true;
	}

	/// <summary>
	/// Unlocks the fixed word, opens the glossary filtered by its first letter, and destroys the
	/// target element immediately.
	/// </summary>
	public void Word() {
		string word = "cama";
		User.UnlockWord(word);
		HUDManager.Instance.ShowGlossaryOpened(Glossary.FilterByLetter,(""+word[0]), word);
		DestroyImmediate(hudElement);
	}
	
	/// <summary>
	/// Opens the food shop, then Finish runs after time_to_invoke, which is 0.1 s for this type.
	/// </summary>
	public void FoodShop(GameObject caller) {
		HUDManager.Instance.ShowFoodShop();
		FinishRetarded();        
	}
	
	public void FinishRetarded() {
		Invoke("Finish", time_to_invoke);
	}
	
	/// <summary>
	/// Finish runs first. For "after" types it removes the added UIButtonMessage and UIPanel but
	/// keeps this object. GetComponent then finds the element's original handlers, which are
	/// re-enabled and whose target methods are fired by SendMessage. Only then is the pointer
	/// destroyed.
	/// </summary>
	public void After() {
		Finish();
		
		if(hudElementSecondary.GetComponent<UIButtonMessage>() != null) {
			hudElementSecondary.GetComponent<UIButtonMessage>().enabled = enabled;
			hudElementSecondary.GetComponent<UIButtonMessage>().target.SendMessage(hudElementSecondary.GetComponent<UIButtonMessage>().functionName, SendMessageOptions.DontRequireReceiver);
			
		}
		
		if(hudElementSecondary != null && hudElementSecondary.GetComponent<UIButton>() != null) {
			hudElementSecondary.GetComponent<UIButton>().enabled = enabled;
			hudElementSecondary.GetComponent<UIButton>().onClick[0].target.SendMessage(hudElementSecondary.GetComponent<UIButton>().onClick[0].methodName, SendMessageOptions.DontRequireReceiver);
		}
		
		Destroy(gameObject);
	}
	
	
	//---------------------------------------------------
	void Finish() {

		// "autofinish" added no components, so only the other types need the removal and refresh.
		if(!finishType.StartsWith("autofinish")) {
			DestroyImmediate(buttonMessage);
			DestroyImmediate(panel);
			
			NGUITools.SetActive(hudElement, false);
			NGUITools.SetActive(hudElement, true);
		}

		// The food shop opened by FoodShop is closed by destroying the object named FoodPanel.
		if(finishType == "foodshop") {
			Destroy(GameObject.Find("FoodPanel"));
		}
		
		// "after" types keep the pointer alive because After still reads hudElementSecondary and
		// destroys it itself.
		if(!finishType.StartsWith("after")) {
			Destroy(gameObject);
		}
		
		if (listener != null) {
			listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
		}
	}


	public void Update() {
		// When the anchor's container disappears, the step ends without removing components from
		// the target; resetting initialized makes this run once.
		if(initialized && anchorCheck.container == null) {
			if (listener != null) {
				listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
			}
			
			if(!finishType.StartsWith("after")) {
				DestroyImmediate(gameObject);
			}
			
			initialized = false;
		}
	}
}
