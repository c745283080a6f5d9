/*
 * Moves and zooms the main camera for a mission step. Set reads a target cell, a zoom, a duration
 * and an optional finish mode. StartAction either snaps the camera or tweens its position and
 * orthographic size. Update calls OnFinish one frame after the finish flag is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  Actions are events inside a mission, for example bubbling, cumple, ilustrated exercises, animations, etc.
///  The Actions class is the parent class of all actions
/// </summary>
public class MissionActionCamera : MissionAction {
	
	private Vector3 toPosition;
	private float toZoom;
	private float duration;

	private bool finish = false;

	private string finishType = "inmediate";

	public void Set(IList data) {
		
		IList pos = (IList) data[0];
		
		// pos holds the column, then the row.
		int col_ = Convert.ToInt32(pos[0]);
		int row_  = Convert.ToInt32(pos[1]);
		
		toPosition  = Utils.IsoCellToWorld(new int[] {col_, row_});
		// Keeps the camera's own z, so only x and y move.
		toPosition.z = Camera.main.transform.position.z;

		toZoom = Convert.ToSingle(data[1]);
		duration = Convert.ToSingle(data[2]);
		
		// The fourth entry is optional, and finishType otherwise stays "inmediate".
		if(data.Count >= 4) {
			this.finishType = (string) data[3];
		}
	}
	
	//---------------------------------------------------

	public void StartAction() {

		// Durations under 0.01 seconds snap the camera with no tween.
		if (duration < 0.01) {
			Camera.main.transform.position = toPosition;
			Camera.main.orthographicSize = toZoom;
			finish = true;
		} else {
			TweenOrthoSize tosize = Camera.main.gameObject.GetComponent<TweenOrthoSize>();
			// Removes earlier tweens so they do not compete with the new ones.
			if (tosize != null)
				DestroyImmediate(tosize);
			
			TweenPosition tpos = Camera.main.gameObject.GetComponent<TweenPosition>();
			if (tpos != null)
				DestroyImmediate(tpos);
			
			TweenPosition.Begin(Camera.main.gameObject, duration, toPosition);
			
			tosize = Camera.main.gameObject.AddComponent<TweenOrthoSize>();
			tosize.duration = duration;
			tosize.from = Camera.main.orthographicSize;
			tosize.to = toZoom;
			
			tosize.style = UITweener.Style.Once;
			tosize.gameObject.GetComponent<UITweener>().method = UITweener.Method.EaseOut;
			tosize.eventReceiver = gameObject;
			
			// "wait" finishes when the zoom tween ends. "inmediate" lets the mission continue
			// while the tween runs.
			if(finishType == "wait") {
				tosize.callWhenFinished = "OnFinish";
				tosize.enabled = true;
			}
			else if(finishType == "inmediate") {
				tosize.enabled = true;
				finish = true;
			}
		}
	}

	/// <summary>
	/// Because OnFinish runs from Update, NextAction happens on a later frame, not inside
	/// StartAction.
	/// </summary>
	private void Update () {
		if (finish) {
			finish = false;
			OnFinish();
		}
	}
}
