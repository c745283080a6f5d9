/*
 * Spawns a listen bubble for a named scene object and audio clip. StartAction sets a flag, and the
 * next Update consumes it to call OnFinish once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionActionListenBubble : MissionAction {

	private GameObject listenPrefab;
	private GameObject attachGO;

	private string audio_name;
	private Vector3 toPosition;
	private bool permanent;
	private bool finish;

	public void Set(IList data, GameObject listenPrefab) {

		attachGO = missionScene.interactiveObjects[(string)data[0]];
		audio_name = (string)data [1];

		this.listenPrefab = listenPrefab;
	}

	/// <summary>
	/// Inicia la accion y la marca como finalizada al terminar.
	/// </summary>
	public void StartAction() {

		GameObject bubble = (GameObject)GameObject.Instantiate(listenPrefab);
		bubble.GetComponent<ActionListenBuble> ().Init (gameObject, attachGO, audio_name);
		// OnFinish is deferred to the next Update instead of being called inside StartAction.
		finish = true;
	}

	void Update() {

		if (finish) {
			// The flag is cleared before OnFinish so it fires only once per start.
			finish = false;
			OnFinish();
		}
	}
}
