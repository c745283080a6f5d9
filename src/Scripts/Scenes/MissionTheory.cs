/*
 * Shows the theory entries of a MissionData one at a time with a solved/total counter and a star.
 * Init stores the data and calls SetProgression, which picks the entry to show from the status
 * values. Understand marks that entry READY, marks the next one PENDING and saves the data to
 * PlayerPrefs under "Mission_" plus the id before refreshing.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonSerializer = MiniJSON.Json;

public class MissionTheory : MonoBehaviour {

	public UILabel missionTittle;
	public UILabel theoryLabel;
	public UILabel progressionLabel;
	public UISprite progressionStar;

	MissionData md;
	GameObject listener;

	int totalExercises;
	int solvedExercises;
	int currentExerciseIndex = 0;

	IDictionary currentTheoryData;

	public void Init(MissionData md, GameObject listener)
	{
		this.missionTittle.text = md.missionName;
		this.md = md;
		this.listener = listener;
		this.SetProgression();
	}

	/// <summary>
	/// Counts READY entries and shows the last PENDING entry found. When every entry is READY, it
	/// shows the final entry and switches the star sprite to its "_on" name.
	/// </summary>
	private void SetProgression()
	{
		this.totalExercises = this.md.theoryData.Count;
		this.solvedExercises = 0;
		for (int i = 0; i < this.totalExercises; i++)
		{
			IDictionary exerciseData = (IDictionary)this.md.theoryData[i];
			if (Convert.ToInt32(exerciseData["status"]) == (int)ExerciseStatus.READY)
			{
				this.solvedExercises++;
			}
			else if (Convert.ToInt32(exerciseData["status"]) == (int)ExerciseStatus.PENDING)
			{
				this.currentTheoryData = (IDictionary)this.md.theoryData[i];
				this.currentExerciseIndex = i;
			}
		}
		if (this.solvedExercises == this.totalExercises)
		{
			this.currentExerciseIndex = this.totalExercises - 1;
			this.currentTheoryData = (IDictionary)this.md.theoryData[this.currentExerciseIndex];
		}

		this.progressionLabel.text = "[6b6956]" + this.solvedExercises + "[-][b4ac6e]/" + this.totalExercises + "[-]";
		if (this.solvedExercises >= this.totalExercises)
		{
			this.progressionStar.spriteName = this.progressionStar.spriteName.Replace("_off", "_on");
			this.progressionStar.MakePixelPerfect();
		}
		else
		{
			this.progressionStar.spriteName = this.progressionStar.spriteName.Replace("_on", "_off");
			this.progressionStar.MakePixelPerfect();
		}

		this.theoryLabel.text = (String)this.currentTheoryData["text"];
	}

	public void Back()
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		this.listener.GetComponent<MissionDiary>().ShowMissionsList();

	}

	/// <summary>
	/// For example, with 3 entries and 1 solved, entry 1 becomes READY and entry 2 PENDING. When
	/// the solved count reaches the total, starTheory is set to 1 and no next entry is marked.
	/// </summary>
	public void Understand()
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		this.currentTheoryData["status"] = (int)ExerciseStatus.READY;
		this.md.theoryData[this.currentExerciseIndex] = this.currentTheoryData;
		if (this.solvedExercises + 1 < this.totalExercises)
		{
			this.currentExerciseIndex++;
			this.currentTheoryData = (IDictionary)this.md.theoryData[this.currentExerciseIndex];
			this.currentTheoryData["status"] = (int)ExerciseStatus.PENDING;
			this.md.theoryData[this.currentExerciseIndex] = this.currentTheoryData;
		}

		if (this.solvedExercises + 1 == this.totalExercises)
		{
			this.md.starTheory = 1;
		}

		PlayerPrefsSerializer.Save("Mission_" + md.id, this.md);

		this.SetProgression();

	}


}
