using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  Actions are events inside a mission, for example bubbling, cumple, ilustrated exercises, animations, etc.
///  The Actions class is the parent class of all actions
/// </summary>
public class MissionActionCurtain : MissionAction {
	
	private bool curtainState;
	private bool finish = false;
	
	
	private string curtainSpriteName;
	
	public void Set(IList data) {
		curtainState = (bool) data[0];
		curtainSpriteName = (string) data[1];
	}
	
	//----------------------------------------------------------------------
	public void StartAction() {
		if(curtainSpriteName == string.Empty || curtainSpriteName == "curtain") {
			Utils.setCurtain(curtainState);
			finish = true;
		}
		else if(curtainSpriteName == "book"){
			Utils.setCurtainBook(gameObject, curtainState);
		}
		
	}
	
	private void Update() {
		if (finish) {
			finish = false;
			OnFinish();
		}
	}
}
