/*
 * Opens the map with one named place as the way to continue. Set stores that name. StartAction
 * adds the map prefab under the object named "Panel" and hides every other button and tag. It then
 * points the matching button at OnFinish on this action's object. If the prefab or panel is
 * missing, nothing is added and nothing here finishes the action.
 */
using UnityEngine;
using System.Collections;

public class MissionActionShowMap : MissionAction {

	private string activatebutton;

    public MissionActionShowMap(){}

    public void Set(IList data) {
		activatebutton = (string)data[0];
    }
    public void StartAction() {

	    GameObject panelCommon = GameObject.Find("Panel");
	   	GameObject mapElement = Resources.Load<GameObject>("Prefabs/Map/Map");
	   	
		if(mapElement!= null && panelCommon != null)
		{
			GameObject map = NGUITools.AddChild(panelCommon , mapElement );
			
			Transform MapButtons = map.transform.Find("Map/MapImage/Buttons");
			for(int i =0 ; i<MapButtons.childCount;++i)
			{
				Transform child = MapButtons.GetChild ( i );
				// Names are compared in lower case, so a data value "Castle" matches a child named
				// "castle".
				if(child.gameObject.name.ToLower() !=activatebutton.ToLower())
				{
					child.gameObject.SetActive (false);
				}
				else
					{				
						UIButtonMessage[] buttons = child.gameObject.GetComponentsInChildren<UIButtonMessage>(true);
						// The first UIButtonMessage found under the matched button is redirected
						// to call OnFinish here. The rest are disabled so that pressing them does
						// nothing else.
						buttons[0].target = this.gameObject;
						buttons[0].functionName ="OnFinish";
						for(int j = 1 ; j < buttons.Length ; j++)
						{
							buttons[j].enabled = false;
						}
					}
			}

			Transform MapTags = map.transform.Find("Map/MapImage/Tags");
			for(int i =0 ; i<MapTags.childCount;++i)
			{
				Transform child = MapTags.GetChild ( i );
				// A tag matches when its name is "maptag" plus the button name. It stays visible,
				// but its buttons are disabled so it does not react.
				if(child.gameObject.name.ToLower() !="maptag"+activatebutton.ToLower())
				{
					child.gameObject.SetActive (false);
				}
				else
				{
					UIButtonMessage[] buttons = child.gameObject.GetComponentsInChildren<UIButtonMessage>(true);
					foreach(UIButtonMessage button in buttons){
						button.enabled = false;
					}
				}
			}

			Transform mapCloseButton = map.transform.Find ("Map/CloseButton");
			mapCloseButton.gameObject.SetActive (false);
		}
	}
}
