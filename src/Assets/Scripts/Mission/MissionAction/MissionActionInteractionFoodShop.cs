/*
 * Spawns a food-shop interaction bubble on a named scene object. If the optional third setting is
 * true, StartAction also calls OnFinish straight after spawning it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MissionActionInteractionFoodShop : MissionAction {
	
	private GameObject interactionPrefab;
	private GameObject attachGO;
	private Vector3 toPosition;
	private bool visible;
	private PolygonCollider2D col;
	private bool continueWithNextAction;
	
	public void Set(IList data, GameObject interactionPrefab) {
		
		attachGO = missionScene.interactiveObjects[(string)data[0]];
		visible = (bool)data [1];
		// The third element is optional; without it continueWithNextAction keeps its default
		// false.
		if (data.Count > 2)
		{
			continueWithNextAction = (bool)data [2];
		}
		
		this.interactionPrefab = interactionPrefab;
	}
	
	/// <summary>
	/// Inicia la accion y la marca como finalizada al terminar.
	/// </summary>
	public void StartAction() {
		
		GameObject bubble = (GameObject)GameObject.Instantiate(interactionPrefab);
		bubble.GetComponent<ActionInteractionFoodShop> ().Init (gameObject, attachGO);
		bubble.GetComponent<UISprite> ().enabled = visible;
		// When set, OnFinish is called in the same call that created the bubble, and the bubble
		// stays in the scene.
		if (continueWithNextAction)
		{ 
			OnFinish();
		}
	}
}
