using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  Actions are events inside a mission, for example bubbling, cumple, ilustrated exercises, animations, etc.
///  The Actions class is the parent class of all actions
/// </summary>
public class MissionActionBubbleScroll : MissionAction {

	private bool finish = false;	
	
	private string audio_name;
	
	private GameObject listenPrefab;

	public UIPanel ScrollText;
	
	public void Set(IList data, GameObject listenPrefab) {
		
		audio_name = (string) data[1];
		this.listenPrefab = listenPrefab;
	}
	
	
	private void Start () {
	}
	
	//----------------------------------------------------------------------
	public void StartAction() {
	}
	
	//----------------------------------------------------------------------
	private void StartAudio() {
	}

	private void Update () {
		if (finish) {
			finish = false;
			OnFinish();
		}
	}
}
