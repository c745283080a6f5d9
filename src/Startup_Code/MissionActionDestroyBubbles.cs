using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  Actions are events inside a mission, for example bubbling, cumple, ilustrated exercises, animations, etc.
///  The Actions class is the parent class of all actions
/// </summary>
public class MissionActionDestroyBubbles : MissionAction {
	
	//----------------------------------------------------------------------
	
	private bool finish = false;
	
	private string tag = "permanentbubbles";
	
	private void Update () {
		if (finish) {
			finish = false;
			OnFinish();
		}
	}
	
	public void Set(IList data) {
		
		if(!string.IsNullOrEmpty((string)data[0]))
			tag = (string)data[0];
	}

	//----------------------------------------------------------------------
	public void StartAction() {
		foreach (GameObject go in GameObject.FindGameObjectsWithTag(tag)) {
			DestroyImmediate(go);
		}
		
		finish = true;
	}

}
