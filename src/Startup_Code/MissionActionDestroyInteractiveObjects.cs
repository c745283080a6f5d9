using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  Actions are events inside a mission, for example bubbling, cumple, ilustrated exercises, animations, etc.
///  The Actions class is the parent class of all actions
/// </summary>

public class MissionActionDestroyInteractiveObjects : MissionAction {
	
	IList objectsNames;
	
	bool finish = false;
	
	private void Update () {
		if (finish) {
			finish = false;
			OnFinish();
		}
	}
	
	public void Set(IList data) {
		objectsNames = (IList)data[0];
	}
	
	public void StartAction() {
		
		GameObject[] interactiveObjects;
		
		if(objectsNames.Count == 0) {
			interactiveObjects = new GameObject[missionScene.interactiveObjects.Count];
			
			int i = 0;
			
			foreach(string key in missionScene.interactiveObjects.Keys) {
				interactiveObjects[i] = missionScene.interactiveObjects[key];
				i++;
			}
			
		}
		else {
			interactiveObjects = new GameObject[objectsNames.Count];
			int i = 0;
			
			foreach(string objName in objectsNames) {
				if(missionScene.interactiveObjects.ContainsKey(objName)) {
					interactiveObjects[i] = missionScene.interactiveObjects[objName];
				} else {
					interactiveObjects[i] = null;
				}
				i++;
			}
		}
		
		ActionDestroyInteractiveObjects act = new ActionDestroyInteractiveObjects();
		act.Init(missionScene, interactiveObjects);
		finish = true;

	}

}
