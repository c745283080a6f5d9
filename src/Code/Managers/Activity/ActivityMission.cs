/*
 * Holds one mission of an activity: its text content, star counts, times, checkpoints, exercises
 * and theory. Only the completion check derives anything from the stored fields.
 */
using System;
using System.Collections.Generic;
using System.Collections;


public class ActivityMission
{
	public int activityId;
	public int missionId;
	public bool completed;
	public string name;
	public string description;
	public string lexicalContent;
	public string grammarContent;
	public string functionalContent;
	public string objectives;
	public string context;
	public int missionStars;
	public int exerciseStars;
	public int dictionaryStars;
	public int max_checkpoint;
	public int checkpoint;
	public string reflection;
	public string icon;
	public System.DateTime startTime;
	public System.DateTime endTime;
	public List<ActivityMissionExercise> exerciseList;
	public bool updated;
    public IList theory;

	/// <summary>
	/// Only the passed values come from arguments; the content fields, objectives, context,
	/// reflection and icon start empty, and both checkpoints start at zero.
	/// </summary>
	public ActivityMission(int activityId, int missionId, bool completed, string name, string description, int missionStars, int exerciseStars, int dictionaryStars,
        System.DateTime startTime, System.DateTime endTime, IList theory)
	{
		this.activityId = activityId;
		this.missionId = missionId;
        this.completed = completed;
        this.name = name;
		this.description = description;
		lexicalContent = string.Empty;
		grammarContent = string.Empty;
		functionalContent = string.Empty;
		objectives = string.Empty;
		context = string.Empty;
		this.missionStars = missionStars;
		this.exerciseStars = exerciseStars;
		this.dictionaryStars = dictionaryStars;
		this.startTime = startTime;
		this.endTime = endTime;
        checkpoint = 0;
        max_checkpoint = 0;
        reflection = string.Empty;
        icon = string.Empty;
		// Created empty so exercises can be added without a null check.
		exerciseList = new List<ActivityMissionExercise>();
		updated = false;
        // Stored as passed, with no copy and no null check.
        this.theory = theory;
	}

	/// <summary>
	/// Stars count only after completion: for 3, 2 and 1 stars, an incomplete mission returns 0 and
	/// a completed one returns 6.
	/// </summary>
	public int GetTotalStars()
	{
		if (!completed)
			return 0;
		return missionStars + exerciseStars + dictionaryStars;
	}
}
