using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  Actions are events inside a mission, for example bubbling, cumple, ilustrated exercises, animations, etc.
///  The Actions class is the parent class of all actions
/// </summary>
public class MissionActionBriefing : MissionAction {
	
	private GameObject missionBriefingGO;
	private bool visibility;
	private Vector3 toPosition;
	private Vector3 toScale;
	
	public void Set(IList data, GameObject prefab) {

		missionBriefingGO = prefab;
		visibility = (bool) data[0];
		
		if(visibility) {
			toPosition  = new Vector3(0,0,0);
			toScale = Vector3.one;
		}
		else {
			toPosition = new Vector3(0,-8000,0);
			toScale = Vector3.zero;
		}
	}
	
	public void StartAction() {
		TweenPosition.Begin(missionBriefingGO, 1.0f, toPosition);
		TweenScale ts = missionBriefingGO.GetComponent<TweenScale>();
		if (ts == null)
			ts = missionBriefingGO.AddComponent<TweenScale>();
		ts.duration = 2f;
		ts.to = toScale;
		ts.style = UITweener.Style.Once;
		ts.gameObject.GetComponent<UITweener>().method = UITweener.Method.EaseInOut;
		ts.eventReceiver = gameObject;
		ts.callWhenFinished = "OnFinish";
		
		ts.enabled = true;
		
	}
}
