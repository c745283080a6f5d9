/*
 * Serializable record of one exercise. status takes an ExerciseStatus value and type an
 * ExerciseType value, both plain int constants.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class ExerciseData {

    /// <summary>
    /// id and type start at -1, outside every defined constant, until a value is assigned.
    /// </summary>
    public int id = -1;
    public int type = -1;
    public string title = string.Empty;
    public string instructions = string.Empty;
    public string audio = string.Empty;
    public string image = string.Empty;
    public int status;
    public bool showinstructions;

    /// <summary>
    /// Untyped list; nothing here fixes its element type.
    /// </summary>
    public IList data;

    [Serializable]
    public class ExerciseStatus
    {
        public const int locked = 0;
        public const int unlocked = 1; // available
        public const int done = 2;
    }

    [Serializable]
    public class ExerciseType
    {
        public const int roll = 0;
        public const int multiselect = 1;
        public const int sorting = 2;
        public const int sortingletters = 3;
        public const int link = 4;
        public const int detecterrors = 5;
        public const int truefalse = 6;
        public const int multiselectimage = 7;
        public const int sortingwords = 8;
    }
}
