/*
 * Shows a coin reward panel: Set reads the coin count and stores the prefab and side, and
 * StartAction spawns the panel, pins it with an NGUI UIAnchor and initialises it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MissionActionExerciseReward : MissionAction {


	private int coins;
	private GameObject ExerciseRewardPrefab;

	private string panelPosition;

	public void Set(IList data, GameObject root, string panelPosition) {

		// Convert.ToInt32 accepts a number or a numeric string as the first element. A fractional
		// double is rounded to the nearest integer, with ties going to the even one.
		coins = Convert.ToInt32 (data[0]);
		ExerciseRewardPrefab = root;
		this.panelPosition = panelPosition;
	}

	/// <summary>
	/// Inicia la acción y la marca como finalizada al terminar.
	/// </summary>
	public void StartAction() {
		GameObject g = (GameObject) GameObject.Instantiate(ExerciseRewardPrefab,new Vector3(0,0,0),Quaternion.identity);
		UIAnchor anchor = g.AddComponent<UIAnchor>();
		// The offset is a fraction of the anchored area, so 0.25 on the left side moves the panel
		// a quarter of that area toward the centre, and -0.25 does the same from the right.
		if (panelPosition == "left") {
			anchor.relativeOffset = new Vector2 (0.25f, 0);
			anchor.side = UIAnchor.Side.Left;
		} else if (panelPosition == "right") {
			anchor.relativeOffset = new Vector2 (-0.25f, 0);
			anchor.side = UIAnchor.Side.Right;
		} else {
			anchor.relativeOffset = new Vector2 (0, 0);
			anchor.side = UIAnchor.Side.Center;
		}

		g.GetComponent<ExerciseReward> ().Init (coins, gameObject);
		// The panel is activated only after Init has received the coin count and this action's
		// GameObject.
		NGUITools.SetActive (g, true);
	}
}
