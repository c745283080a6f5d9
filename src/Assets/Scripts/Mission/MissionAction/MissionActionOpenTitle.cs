/*
 * Adds a title prefab under the scene object named "Panel" and initialises its OpenTitle component
 * with this action's GameObject and the icon and title names from Set.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MissionActionOpenTitle : MissionAction {
	
	private GameObject titlePrefab;

	private string icon_name;
	private string title_name;

	public void Set(IList data, GameObject titlePrefab) {
		
		this.titlePrefab = titlePrefab;
		icon_name = (string)data [0];
		title_name = (string)data [1];
	}
	
	/// <summary>
	/// Inicia la accion y la marca como finalizada al terminar.
	/// </summary>
	public void StartAction() {
		
		GameObject goPanel = GameObject.Find("Panel");

		// NGUITools.AddChild parents the new instance to goPanel, resets its local transform and
		// gives it the parent's layer.
		GameObject titleNode = NGUITools.AddChild(goPanel, titlePrefab);

		OpenTitle script = titleNode.GetComponent<OpenTitle> ();
		script.Init (gameObject, icon_name, title_name);
	}
	
}
