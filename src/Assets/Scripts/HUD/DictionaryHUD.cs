/*
 * Initializes the tab selector on Start. Closing shows the managed HUD elements again and destroys
 * this HUD's parent object.
 */
using UnityEngine;

public class DictionaryHUD : MonoBehaviour 
{
	public GameObject selectorTab;
	// Use this for initialization
	void Start () 
	{
		selectorTab.GetComponent<DictionaryHUDTabSelector>().Initialize();
	}
	
	private void OnClosePressed() 
	{
		HUDManager.Instance.ShowManagedHUDElements(true);
		Destroy(this.transform.parent.gameObject);
	}
}
