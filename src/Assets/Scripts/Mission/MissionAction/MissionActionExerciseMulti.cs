/*
 * Turns a list of question groups into exercise data and, when started, spawns a
 * multiple-selection exercise panel that receives those questions. Set must run before
 * StartAction, because it builds the questions list and stores the prefab, panel side and icon
 * names that StartAction reads. StartAction instantiates the prefab, places it under a left or
 * right anchor if asked, and passes the questions and this action's GameObject to the panel's
 * ExerciseMultiSel component.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionActionExerciseMulti : MissionAction {

	private GameObject exerciseMultiSelPrefab;

	private List<ExerciseData> questions;

	private string panelPosition;

	private string icon_left, icon_center, icon_right;

	public void Set(IList multiInstructions, GameObject exerciseMultiSelPrefab, string panelPosition, string icon_center,
		string icon_left,
		string icon_right) {
		questions = new List<ExerciseData> ();
		for (int i = 0; i < multiInstructions.Count; i++) {
			// Each element must be an IDictionary. Its title, audio, image and instructions
			// entries are cast straight to string and options to IList, so a value of another type
			// throws InvalidCastException.
			IDictionary group = (IDictionary)multiInstructions [i];
			ExerciseData data = new ExerciseData ();
			data.type = 6;
			data.status = 1;
			data.title = (string)group ["title"];
			data.data = (IList)group ["options"];
			data.audio = (string)group ["audio"];
			data.image = (string)group ["image"];
			// Convert.ToBoolean accepts a bool or a string such as "true"; a null entry gives
			// false.
			data.showinstructions = Convert.ToBoolean (group ["showInstructions"]);
			data.instructions = (string)group ["instructions"];
			questions.Add (data);
		}

		this.exerciseMultiSelPrefab = exerciseMultiSelPrefab;
		this.panelPosition = panelPosition;
		this.icon_center = icon_center;
		this.icon_left = icon_left;
		this.icon_right = icon_right;
	}

	/// <summary>
	/// Inicia la accion y la marca como finalizada al terminar.
	/// </summary>
	public void StartAction() {
		
		// Setting transform.parent keeps the world transform, so localPosition and localScale are
		// set again afterwards. Any panelPosition other than "left" or "right" leaves the panel
		// unparented at the world origin.
		GameObject exerciseMultiSelNode = (GameObject)GameObject.Instantiate(exerciseMultiSelPrefab, new Vector3(0, 0, 0), Quaternion.identity);
		if (panelPosition == "left") {
			GameObject goAnchor = GameObject.Find ("AnchorLeft");
			exerciseMultiSelNode.transform.parent = goAnchor.transform;	
			exerciseMultiSelNode.transform.localPosition = new Vector3(512, 0, 0);
			exerciseMultiSelNode.transform.localScale = new Vector3(1, 1, 1);
		} else if (panelPosition == "right") {
			GameObject goAnchor = GameObject.Find ("AnchorRight");
			exerciseMultiSelNode.transform.parent = goAnchor.transform;	
			exerciseMultiSelNode.transform.localPosition = new Vector3(-512, 0, 0);
			exerciseMultiSelNode.transform.localScale = new Vector3(1, 1, 1);
			//*** HACK ***
			exerciseMultiSelNode.transform.FindChild("Background/Shadow").transform.localPosition = new Vector3 (-9, 0, 0);
		}

		ExerciseMultiSel exerciseMultiSelScript = exerciseMultiSelNode.GetComponent<ExerciseMultiSel>();
		// questions[0] needs Set to have received at least one group. The panel-wide instructions
		// flag comes from the first group only.
		exerciseMultiSelScript.Init(questions, gameObject, questions [0].showinstructions,false, icon_center, icon_left, icon_right);
	}

}
