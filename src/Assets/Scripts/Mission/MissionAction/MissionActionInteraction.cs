/*
 * Spawns an interaction bubble on a named scene object and initialises its ActionInteraction
 * component with this action's GameObject, the target and the sprite-check flag.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MissionActionInteraction : MissionAction {

	private GameObject interactionPrefab;
	private GameObject attachGO;
	private Vector3 toPosition;
	private bool visible;
	private bool checkingSprite;
	private PolygonCollider2D col;

	public void Set(IList data, GameObject interactionPrefab) {

		// data[0] is a key into missionScene.interactiveObjects. data[1] and data[2] are unboxed
		// with (bool), so they must be real booleans; a string such as "true" throws
		// InvalidCastException.
		attachGO = missionScene.interactiveObjects[(string)data[0]];
		visible = (bool)data [1];
		checkingSprite = (bool)data [2];

		this.interactionPrefab = interactionPrefab;
	}

	/// <summary>
	/// Inicia la accion y la marca como finalizada al terminar.
	/// </summary>
	public void StartAction() {

		GameObject bubble = (GameObject)GameObject.Instantiate(interactionPrefab);
		bubble.GetComponent<ActionInteraction> ().Init (gameObject, attachGO, checkingSprite);
		// visible only enables or disables the bubble's UISprite; the bubble is created and
		// initialised either way.
		bubble.GetComponent<UISprite> ().enabled = visible;
	}
}
