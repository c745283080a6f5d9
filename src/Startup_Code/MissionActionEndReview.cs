using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  Actions are events inside a mission, for example bubbling, cumple, ilustrated exercises, animations, etc.
///  The Actions class is the parent class of all actions
/// </summary>
public class MissionActionEndReview : MissionAction {
	private int coins;
	private int medal;
	private int language;

	private int correctAnswers;
	private int wrongAnswers;


	private GameObject EndReviewPrefab;

	/// <summary>
	/// Handles the posting stars success event.
	/// </summary>
	/// <param name="message">Message.</param>
	private void LTMpostStarsSuccess(string message)
	{
		Debug.Log("Stars posted with message: " + message);

		// This runs for every success event Server raises while this component is enabled, not
		// only for posts made here.
		User.AddExperience(200, true);
	}
	/// <summary>
	/// Handles the posting stars failed event.
	/// </summary>
	/// <param name="errorCode">Error code.</param>
	/// <param name="error">Error.</param>
	private void LTMpostStarsFailed(int errorCode, string error)
	{
		Debug.Log ("Error on posting stars! errorcode: " + errorCode + " error: " + error);
	}

	/// <summary>
	/// data holds coins, language and medal in that order. Each must convert to int.
	/// </summary>
	public void Set(IList data, GameObject root, int correctAnswers, int wrongAnswers) {
		coins = Convert.ToInt32(data[0]);
		language = Convert.ToInt32(data[1]);
		medal = Convert.ToInt32(data[2]);

		this.correctAnswers = correctAnswers;
		this.wrongAnswers = wrongAnswers;

		EndReviewPrefab = root;
	}
	
	public void StartAction() {
		GameObject endReview = (GameObject)Instantiate(EndReviewPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
		
		UIAnchor uia = endReview.AddComponent<UIAnchor>();
		uia.relativeOffset = new Vector2(-0.25f, 0.0f);
		uia.side = UIAnchor.Side.Center;
		
		endReview.GetComponent<MissionEndReview>().Init(this.gameObject, coins, medal, language);
		
		NGUITools.SetActive(endReview, true);
		
		//Metodo aplicado para evitar duplicidad de enviar datos al servidor
		PlayerPrefs.DeleteKey("LastActivityID");
		PlayerPrefs.DeleteKey("LastMissionID");

		int mission_id = missionScene.MissionID;

		if(mission_id >=0 ) {
			// Only non-negative IDs outside 10000–19999 are posted. For example, 12345 is skipped,
			// while 9999 and 20000 are posted.
			if (mission_id < 10000 || mission_id > 19999) {
				Server.PostMissionProgress( User.GetPlayerID(), User.GetActivityID(), mission_id, -1, 
				                           -1, -1, string.Empty, correctAnswers, wrongAnswers, true);

			}

		}
	}
	
	/// <summary>
	/// Subscribing only while enabled means a disabled or destroyed action stops reacting to server
	/// results.
	/// </summary>
	void OnEnable() {
		Server.postMissionProgressSuccess += LTMpostStarsSuccess;
		Server.postMissionProgressFailed += LTMpostStarsFailed;
	}
	
	void OnDisable() {
		Server.postMissionProgressSuccess -= LTMpostStarsSuccess;
		Server.postMissionProgressFailed -= LTMpostStarsFailed;
	}
}
