/*
 * Spawns a roll exercise panel. Set only stores the raw roll instruction groups, prefab, side and
 * icons. Each StartAction call converts those groups into fresh exercise data, places the panel,
 * activates it and then initialises its ExerciseRoll component with the questions and this
 * action's GameObject.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionActionExerciseRoll : MissionAction {

	private IList rollInstructions;
	private GameObject rollPrefab;
	private string icon_left, icon_center, icon_right;
	private string panelPosition;

	public void Set(IList rollInstructions, GameObject rollPrefab, string panelPosition, string icon_center, string icon_left, string icon_right) {
		this.rollInstructions = rollInstructions;
		this.rollPrefab = rollPrefab;
		this.panelPosition = panelPosition;
		this.icon_center = icon_center;
		this.icon_left = icon_left;
		this.icon_right = icon_right;
	}

	/// <summary>
	/// Inicia la accion y la marca como finalizada al terminar.
	/// </summary>
	public void StartAction() {
		// The questions are rebuilt on every start, so changing rollInstructions after Set still
		// affects the next run.
		List<ExerciseData> questions = new List<ExerciseData>();
		for (int i = 0; i < rollInstructions.Count; i++) {
			IDictionary group = (IDictionary)rollInstructions [i];
			ExerciseData data = new ExerciseData();
			data.type = 0;
			data.status = 1;
			data.title = (string)group ["title"];
			// Unlike the other exercise actions, the per-question entries come from the "rolls"
			// key instead of "options".
			data.data = (IList)group ["rolls"];
			data.audio = (string)group ["audio"];
			data.showinstructions = Convert.ToBoolean(group ["showInstructions"]);
			data.instructions = (string)group ["instructions"];
			questions.Add(data);
		}

		GameObject exerciseSelNode = (GameObject)GameObject.Instantiate(rollPrefab, new Vector3(0, 0, 0), Quaternion.identity);

		if (panelPosition == "left") {
			GameObject goAnchor = GameObject.Find ("AnchorLeft");
			exerciseSelNode.transform.parent = goAnchor.transform;	
			exerciseSelNode.transform.localPosition = new Vector3(512, 0, 0);
			exerciseSelNode.transform.localScale = new Vector3(1, 1, 1);
		} else if (panelPosition == "right") {
			GameObject goAnchor = GameObject.Find ("AnchorRight");
			exerciseSelNode.transform.parent = goAnchor.transform;	
			exerciseSelNode.transform.localPosition = new Vector3(-512, 0, 0);
			exerciseSelNode.transform.localScale = new Vector3(1, 1, 1);
			//*** HACK ***
			exerciseSelNode.transform.FindChild("Background/Shadow").transform.localPosition = new Vector3 (-9, 0, 0);
		}

		ExerciseRoll exerciseSelScript = exerciseSelNode.GetComponent<ExerciseRoll> ();
		// Here the node is activated before Init runs, while the reward action activates its panel
		// after Init.
		NGUITools.SetActive (exerciseSelNode, true);
		// An empty rollInstructions list makes questions[0] throw, so at least one group is
		// required.
		exerciseSelScript.Init(questions, gameObject, questions[0].showinstructions ,false, icon_center, icon_left, icon_right);
	}

}
