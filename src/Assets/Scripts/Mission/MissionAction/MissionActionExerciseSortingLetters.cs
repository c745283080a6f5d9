/*
 * Prepares a letter-sorting exercise in which each title can name the player. Set converts the
 * groups into type-12 questions, replaces "[avatar]" in each title with the player name, and reads
 * the instructions flag from the first group. StartAction then instantiates the prefab, attaches
 * it to the chosen anchor, and passes everything to ExerciseSortingLetters.Init together with this
 * action's GameObject.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionActionExerciseSortingLetters : MissionAction {

	private GameObject exerciseSortingLettersPrefab;
	
	private List<ExerciseData> questions;

	private bool instructions;

	private string panelPosition;

	private string icon_left, icon_center, icon_right;

	public void Set(IList data, GameObject exerciseSortingLettersPrefab, string panelPosition, string icon_center, string icon_left, string icon_right) {
		questions = new List<ExerciseData> ();
		this.exerciseSortingLettersPrefab = exerciseSortingLettersPrefab;

		// Requires at least one group, because the shared instructions flag is read from data[0].
		IDictionary group = (IDictionary)data [0];
		instructions = Convert.ToBoolean(group ["showInstructions"]);

		for (int i = 0; i < data.Count; i++) {
			IDictionary group2 = (IDictionary)data [i];
			ExerciseData exData = new ExerciseData ();
			exData.type = 12;
			exData.status = 1;
			// The name is fetched for each group. A null name leaves the title untouched,
			// including any "[avatar]" text.
			string name = User.GetPlayerName ();
			exData.title = (string)group2 ["title"];
			// The pattern escapes the brackets and ignores case, so with player name "P" the title
			// "Hi [Avatar]!" becomes "Hi P!". Every occurrence is replaced.
			if (name != null)
				exData.title = Regex.Replace (exData.title, "\\[avatar\\]", User.GetPlayerName (), RegexOptions.IgnoreCase);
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
		
		GameObject exerciseSortingLettersNode = (GameObject)GameObject.Instantiate(exerciseSortingLettersPrefab, new Vector3(0, 0, 0), Quaternion.identity);
		if (panelPosition == "left") {
			GameObject goAnchor = GameObject.Find ("AnchorLeft");
			// Parenting keeps the world transform, so the panel is then set 512 units right of
			// AnchorLeft at unit scale; the right branch uses -512 from AnchorRight.
			exerciseSortingLettersNode.transform.parent = goAnchor.transform;	
			exerciseSortingLettersNode.transform.localPosition = new Vector3(512, 0, 0);
			exerciseSortingLettersNode.transform.localScale = new Vector3(1, 1, 1);
		} else if (panelPosition == "right") {
			GameObject goAnchor = GameObject.Find ("AnchorRight");
			exerciseSortingLettersNode.transform.parent = goAnchor.transform;	
			exerciseSortingLettersNode.transform.localPosition = new Vector3(-512, 0, 0);
			exerciseSortingLettersNode.transform.localScale = new Vector3(1, 1, 1);
			//*** HACK ***
			exerciseSortingLettersNode.transform.FindChild("Background/Shadow").transform.localPosition = new Vector3 (-9, 0, 0);
		}

		ExerciseSortingLetters exerciseSortingLettersScript = exerciseSortingLettersNode.GetComponent<ExerciseSortingLetters>();
		// Init gets the flag from the first group, not a value per question.
		exerciseSortingLettersScript.Init(questions, gameObject, instructions, false, icon_center, icon_left, icon_right);
	}

}
