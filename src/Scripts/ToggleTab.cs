/*
 * When the attached UIToggle turns on, sends its parent's name to targetListener as an
 * OnTabSelected message, after dropping the first two characters, lowercasing and trimming.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(UIToggle))]
public class ToggleTab : MonoBehaviour {
	public GameObject targetListener;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnToggleChanged()
	{
		if (GetComponent<UIToggle>().value)
		{
			string tab = transform.parent.name;
			// e.g. a parent named "01Shop " yields "shop".
			string substring = tab.Substring( 2, tab.Length - 2 ).ToLower().Trim();
			
			targetListener.SendMessage("OnTabSelected", substring, SendMessageOptions.DontRequireReceiver );
		}
	}
}
