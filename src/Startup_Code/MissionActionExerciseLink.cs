/*
 * Turns mission data into link exercises (type 15), then instantiates the exercise prefab, docks
 * it to a side anchor and passes the questions to its ExerciseLink script. Set must run before
 * StartAction, since StartAction reads the prefab, questions, icons and position that Set stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
///  Actions are events inside a mission, for example bubbling, cumple, ilustrated exercises, animations, etc.
///  The Actions class is the parent class of all actions
/// </summary>
public class MissionActionExerciseLink : MissionAction {

	GameObject exerciseLinkPrefab;
	List<ExerciseData> questions;
	bool instructions;

	string panelPosition;
	string icon_left;
	string icon_center;
	string icon_right;

	public void Set(IList data, GameObject exerciseLinkPrefab, string panelPosition, string icon_center, string icon_left, string icon_right) {
		questions = new List<ExerciseData>();
		
		this.exerciseLinkPrefab = exerciseLinkPrefab;

		// The exercise-wide instructions flag comes from the first entry only; an empty data list
		// throws here.
		IDictionary dataAux = (IDictionary)data[0];
		instructions = Convert.ToBoolean(dataAux["showInstructions"]);

		// Each entry must be a dictionary with title, options, audio, showInstructions and
		// instructions, and becomes one question in order.
		for(int i=0;i<data.Count;i++) {
			IDictionary values = (IDictionary)data[i];
			
			ExerciseData currentQ = new ExerciseData();
			
			currentQ.type = 15;
			currentQ.status = 1;
			currentQ.title = (string)values["title"];
			currentQ.data = (IList)values["options"];
			currentQ.audio = (string)values["audio"];
			currentQ.showinstructions = Convert.ToBoolean(values["showInstructions"]);
			currentQ.instructions = (string)values["instructions"];
			
			questions.Add(currentQ);
		}

		this.icon_center = icon_center;
		this.icon_left = icon_left;
		this.icon_right = icon_right;

		this.panelPosition = panelPosition;

	}

	public void StartAction() {

		GameObject panelGO = (GameObject)Instantiate(exerciseLinkPrefab, new Vector3(0, 0, 0), Quaternion.identity);

		// "left" parents the panel under AnchorLeft 512 units inward, and "right" mirrors this
		// under AnchorRight and moves the shadow; any other value leaves the panel unparented at
		// the origin.
		if (panelPosition == "left") {
			GameObject anchorLeft = GameObject.Find ("AnchorLeft");
			panelGO.transform.parent = anchorLeft.transform;
			panelGO.transform.localPosition = new Vector3(256 * 2, 0, 0);
			panelGO.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else if (panelPosition == "right") {
			GameObject anchorRight = GameObject.Find ("AnchorRight");
			panelGO.transform.parent = anchorRight.transform;
			panelGO.transform.localPosition = new Vector3(-256 * 2, 0, 0);
			panelGO.transform.localScale = new Vector3(1f, 1f, 1f);
			panelGO.transform.FindChild("Background/Shadow").transform.localPosition = new Vector3(-9, 0, 0);
		}
		ExerciseLink exerciseLinkScript = panelGO.GetComponent<ExerciseLink>();
		// This action's GameObject is passed so ExerciseLink has an object to report back to.
		exerciseLinkScript.Init(questions, gameObject, instructions, false, 
		                                icon_center, icon_left, icon_right);

	}
}
