/*
 * Spawns a game interaction bubble on a named scene object and initialises it with a game ID and
 * an info path. An optional fifth setting makes StartAction call OnFinish right after the bubble
 * is created.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MissionActionInteractionGame : MissionAction {
	
	private GameObject interactionPrefab;
	private GameObject attachGO;
	private Vector3 toPosition;
	private bool visible;
	private int gameID;
	private string gameInfoPath;
	private PolygonCollider2D col;
	private bool continueWithNextAction;
	
	public void Set(IList data, GameObject interactionPrefab) {
		
		attachGO = missionScene.interactiveObjects[(string)data[0]];
		visible = (bool)data [1];
		// Convert.ToInt32 accepts the ID as a number or a numeric string. data[3] is turned into
		// text with ToString, so it must not be null.
		gameID = Convert.ToInt32(data [2]);
		gameInfoPath = data [3].ToString();
		// Requires at least four elements. The fifth is optional and, when present, must be a
		// boxed bool.
		if (data.Count > 4)
		{
			continueWithNextAction = (bool)data [4];
		}
		
		this.interactionPrefab = interactionPrefab;
	}
	
	/// <summary>
	/// Inicia la accion y la marca como finalizada al terminar.
	/// </summary>
	public void StartAction() {
		
		GameObject bubble = (GameObject)GameObject.Instantiate(interactionPrefab);
		bubble.GetComponent<ActionInteractionGame> ().Init (gameObject, attachGO, gameID, gameInfoPath);
		bubble.GetComponent<UISprite> ().enabled = visible;
		if (continueWithNextAction)
		{ 
			OnFinish();
		}
	}
}
