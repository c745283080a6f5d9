/*
 * Holds one mission exercise as plain public fields, set through the full constructor or one by
 * one after the parameterless constructor; the icon strings start empty, not null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActivityMissionExercise
{
    public int exerciseID;
    public bool isDone;
    public int exerciseType;
    public IList exerciseData;
    public string panelPosition;
    public string iconCenter;
    public string iconLeft;
    public string iconRight;

    public ActivityMissionExercise()
    {
        exerciseID = 0;
        isDone = false;
        exerciseType = 0;
        exerciseData = null;
        panelPosition = string.Empty;
        iconCenter = string.Empty;
        iconLeft = string.Empty;
        iconRight = string.Empty;
    }

    /// <summary>
    /// The three icon parameters are optional and default to empty strings, so callers without
    /// icons get the same icon values as the parameterless constructor.
    /// </summary>
    public ActivityMissionExercise(int id, bool isDone, int type, IList data, string position, string iconCenter = "", string iconLeft = "", string iconRight = "")
    {
        exerciseID = id;
        this.isDone = isDone;
        exerciseType = type;
        exerciseData = data;
        panelPosition = position;
        this.iconCenter = iconCenter;
        this.iconLeft = iconLeft;
        this.iconRight = iconRight;
    }
}
