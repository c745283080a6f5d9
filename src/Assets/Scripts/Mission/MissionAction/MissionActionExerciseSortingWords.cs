/*
 * Builds a word-sorting exercise. Set turns each data group into a type-22 question and reads the
 * instructions flag from the first group. StartAction spawns the stored prefab, anchors it left or
 * right when requested, and calls ExerciseSortingWords.Init with the questions, that flag, this
 * action's GameObject and the three icon names. Set must be called first.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionActionExerciseSortingWords : MissionAction {

	private GameObject exerciseSortingWordsPrefab;
	
	private List<ExerciseData> questions;

	private bool instructions;

	private string panelPosition;

	private string icon_left, icon_center, icon_right;

	public void Set(IList data, GameObject exerciseSortingWordsPrefab, string panelPosition, string icon_center, string icon_left, string icon_right) {
		questions = new List<ExerciseData> ();
		this.exerciseSortingWordsPrefab = exerciseSortingWordsPrefab;

		// An empty data list throws here, before any question is built.
		IDictionary group = (IDictionary)data [0];
		// A single flag governs the whole exercise; it comes from the first group's
		// showInstructions entry.
		instructions = Convert.ToBoolean(group ["showInstructions"]);

		for (int i = 0; i < data.Count; i++) {
			IDictionary group2 = (IDictionary)data [i];
			ExerciseData exData = new ExerciseData ();
			// Every question from this action gets the same type and status; the remaining fields
			// are copied from the group's entries.
			exData.type = 22;
			exData.status = 1;
			exData.title = (string)group2 ["title"];
			exData.data = (IList)group2 ["options"];
			exData.audio = (string)group2 ["audio"];
			exData.showinstructions = Convert.ToBoolean (group2 ["showInstructions"]);
			exData.instructions = (string)group2 ["instructions"];
			questions.Add (exData);
		}

		this.panelPosition = panelPosition;
		this.icon_center = icon_center;
		this.icon_left = icon_left;
		this.icon_right = icon_right;
	}

	/// <summary>
	/// Inicia la accion y la marca como finalizada al terminar.
	/// </summary>
	public void StartAction() {
		
		GameObject exerciseSortingwordsNode = (GameObject)GameObject.Instantiate(exerciseSortingWordsPrefab, new Vector3(0, 0, 0), Quaternion.identity);
		// Only "left" and "right" are handled. Any other value leaves the panel at the world
		// origin with no parent.
		if (panelPosition == "left") {
			GameObject goAnchor = GameObject.Find ("AnchorLeft");
			exerciseSortingwordsNode.transform.parent = goAnchor.transform;	
			exerciseSortingwordsNode.transform.localPosition = new Vector3(512, 0, 0);
			exerciseSortingwordsNode.transform.localScale = new Vector3(1, 1, 1);
		} else if (panelPosition == "right") {
			GameObject goAnchor = GameObject.Find ("AnchorRight");
			exerciseSortingwordsNode.transform.parent = goAnchor.transform;	
			exerciseSortingwordsNode.transform.localPosition = new Vector3(-512, 0, 0);
			exerciseSortingwordsNode.transform.localScale = new Vector3(1, 1, 1);
			//*** HACK ***
			exerciseSortingwordsNode.transform.FindChild("Background/Shadow").transform.localPosition = new Vector3 (-9, 0, 0);
		}

		ExerciseSortingWords exerciseSortingwordsScript = exerciseSortingwordsNode.GetComponent<ExerciseSortingWords>();
		// The flag passed to Init is the shared one from Set, not the one stored on each question.
		exerciseSortingwordsScript.Init(questions, gameObject, instructions, false, icon_center, icon_left, icon_right);
	}

}
