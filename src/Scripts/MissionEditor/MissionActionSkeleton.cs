/*
 * Holds a fixed schema for each mission action: the parameter types, the parameter labels and
 * short format hints, all looked up by the action's integer value. The three lists are parallel,
 * so entry N in each one belongs to the enum member whose value is N, and the position of an entry
 * is its only link to its action. Each list fills itself on the first call to its getter, when it
 * is found empty. After that it is read by index. For example, action 0 (CAMERA) gives the types
 * int, int, float, float, string, the labels "x", "y", "zoom", "duration", "finish type*", and the
 * hints "int", "int", "float", "float", "optional".
 */
using System.Collections;
using System.Collections.Generic;

public static class MissionActionSkeleton
{
    /// <summary>
    /// Members run from 0 through 33 with no gaps, and each list holds exactly 34 entries in the
    /// same order. A new action must be added at the same position in all three Init methods, or
    /// every later index will point at the wrong schema.
    /// </summary>
    public enum Actions
    {
        CAMERA = 0,
        EXERCISE_ROLL,
        BRIEFING,
        POPUP,
        SPEECH_BUBBLE,
        INTERACTION,
        EXERCISE_MULTI,
        EXERCISE_REWARD,
        CREATE_INTERACTIVE_OBJECTS,
        DESTROY_INTERACTIVE_OBJECTS,
        EXERCISE_SORTING,
        CURTAIN,
        EXERCISE_SORTING_LETTERS,
        LISTEN_BUBBLE,
        DESTROY_BUBBLES,
        EXERCISE_LINK,
        SPEECH_BUBBLE_BIG,
        SPEECH_TUTORIAL_BUBBLE,
        TUTORIAL,
        OPEN_TITLE,
        END_REVIEW,
        EXERCISE_MULTI_IMAGE,
        EXERCISE_SORTING_WORDS,
        WALK,
        SPEECH_BUBBLE_SCROLL,
        SET_ANIMATION,
        TUTORIAL_HUD,
        TUTORIAL_HUD_STEP,
        TUTORIAL_POINTER,
        SHOW_MAP,
        INTERACTION_GAME,
        BEGIN_TUTORIAL,
        INTERACTION_FOODSHOP,
        INTERACTION_TOURISM
    }

    /// <summary>
    /// Each element is an object[] whose items are System.Type values, one per parameter slot of
    /// the action at that index.
    /// </summary>
    static List<object[]> listTypes = new List<object[]>();

    /// <summary>
    /// Holds the labels for each action's parameters, in the same order as the types in listTypes.
    /// Labels may repeat, as with the three "rolls" slots of EXERCISE_ROLL. A trailing "*" marks a
    /// slot whose hint in listDescription reads "optional".
    /// </summary>
    static List<string[]> listDataNames = new List<string[]>();

    /// <summary>
    /// Holds a short format hint per parameter, or string.Empty when there is none. For example,
    /// "GO" marks a slot that names a game object, and "[\"word\",...]" shows the list format for a
    /// slot.
    /// </summary>
    static List<string[]> listDescription = new List<string[]>();

    /// <summary>
    /// Does not check the range. Enum.ToString on a value that is not defined returns the number as
    /// text, so 99 yields "99" and not an error.
    /// </summary>
    public static string GetActionName(int value)
    {
        return ((Actions)value).ToString();
    }

    /// <summary>
    /// Appends one entry per action without clearing first. It is public, so an extra call after
    /// the lazy fill grows the list to 68 entries. Index lookups still reach the first 34 entries.
    /// </summary>
    public static void InitTypes()
    /**
	* Metodo para inicializar las listas
	**/
    {
        // This is CAMERA (index 0). The types line up with the labels x, y, zoom, duration and
        // finish type.
        listTypes.Add(new object[] { typeof(int), typeof(int), typeof(float), typeof(float), typeof(string) });
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool) });
        listTypes.Add(new object[] { typeof(bool) });
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(string), typeof(string) });
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(string), typeof(bool), typeof(string) });
        listTypes.Add(new object[] { typeof(string), typeof(bool), typeof(bool) });
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool) });
        listTypes.Add(new object[] { typeof(int) });
        // This is CREATE_INTERACTIVE_OBJECTS (index 8). Its third slot is typed IList, and its
        // label describes the per-item fields: index, view, ori, x, y, z, gender, flipped and
        // start state.
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(IList) });
        listTypes.Add(new object[] { typeof(string) });
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool)});
        listTypes.Add(new object[] { typeof(bool), typeof(string) });
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool) });
        listTypes.Add(new object[] { typeof(string), typeof(string) });
        listTypes.Add(new object[] { typeof(string) });
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool) });
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(string), typeof(bool), typeof(string) });
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(string) });
        listTypes.Add(new object[] { typeof(string) });
        listTypes.Add(new object[] { typeof(string), typeof(string) });
        listTypes.Add(new object[] { typeof(int), typeof(int), typeof(int) });
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool) });
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool) });
        listTypes.Add(new object[] { typeof(string), typeof(int), typeof(int), typeof(int), typeof(bool) });
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(string), typeof(bool), typeof(string) });
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(bool) });
        listTypes.Add(new object[] { typeof(string), typeof(string) });
        listTypes.Add(new object[] { typeof(string), typeof(int), typeof(bool) });
        listTypes.Add(new object[] { typeof(string), typeof(string), typeof(string), typeof(float), typeof(float) });
        listTypes.Add(new object[] { typeof(string) });
        listTypes.Add(new object[] { typeof(string), typeof(bool), typeof(int), typeof(string), typeof(bool) });
        // This is BEGIN_TUTORIAL (index 31). It takes no parameters, so it gets an empty array,
        // matching the empty arrays in the other two lists.
        listTypes.Add(new object[] { });
        listTypes.Add(new object[] { typeof(string), typeof(bool), typeof(bool) });
        listTypes.Add(new object[] { typeof(string), typeof(bool), typeof(bool) });
    }

    /// <summary>
    /// Returns the stored array itself, not a copy, so a change made by a caller shows up in every
    /// later lookup. An actionNumber outside 0 to 33 throws ArgumentOutOfRangeException from the
    /// List indexer.
    /// </summary>
    public static object[] GetDataTypes(int actionNumber)
    {
        // The count check is the only guard. The first call fills the list, and every later call
        // skips InitTypes.
        if (listTypes.Count < 1)
        {
            InitTypes();
        }
        return listTypes[actionNumber];
    }

    /// <summary>
    /// Must add one label array per action, in enum order. Each array's length should match the
    /// length of the type array at the same index, so that callers can pair slot i of both.
    /// </summary>
    static void InitNameTypes()
    {
        //CAMERA
		listDataNames.Add (new string[]{"x", "y", "zoom", "duration", "finish type*"});
        //EXERCISE_ROLL
		listDataNames.Add (new string[]{"title", "rolls", "rolls", "rolls", "audio", "instructions", "showInstructions"});
        //BRIEFING
		listDataNames.Add (new string[]{"visibility"});
        //POPUP
		listDataNames.Add (new string[]{"title", "message", "icon", "align"});
        //SPEECH_BUBBLE
		listDataNames.Add (new string[]{"speaker", "message", "button", "permanent", "audio*"});
        //INTERACTION
		listDataNames.Add (new string[]{"speaker", "visible", "checking"});
        //EXERCISE_MULTI
		listDataNames.Add (new string[]{"title", "options", "options", "options", "options", "image", "instructions", "showInstructions"});
        //EXERCISE_REWARD
		listDataNames.Add (new string[]{"coins"});
        //CREATE_INTERACTIVE_OBJECTS
		listDataNames.Add (new string[]{"tiles palette", "name", "[index,view,ori,x,y,z,gender,flipped,start state]"});
        //DESTROY_INTERACTIVE_OBJECTS
		listDataNames.Add (new string[]{"name"});
        //EXERCISE_SORTING
		listDataNames.Add (new string[]{"title", "options", "options", "audio", "instructions", "showInstructions"});
        //CURTAIN
		listDataNames.Add (new string[]{"state", "sprite"});
        //EXERCISE_SORTING_LETTERS
		listDataNames.Add (new string[]{"title", "options", "audio", "instructions", "showInstructions"});
        //LISTEN_BUBBLE
		listDataNames.Add (new string[]{"listener", "audio"});
        //DESTROY_BUBBLES
		listDataNames.Add (new string[]{"tag"});
        //EXERCISE_LINK
        listDataNames.Add (new string[]{"title", "options", "options", "audio", "instructions", "showInstructions"});
        //SPEECH_BUBBLE_BIG
		listDataNames.Add (new string[]{"speaker", "message", "button", "permanent", "audio*"});
        //SPEECH_TUTORIAL_BUBBLE
		listDataNames.Add (new string[]{"speaker", "message", "button"});
        //TUTORIAL
		listDataNames.Add (new string[]{"id"});
        //OPEN_TITLE
		listDataNames.Add (new string[]{"icon", "title"});
        //END_REVIEW
		listDataNames.Add (new string[]{"coins", "language", "medal"});
        //EXERCISE_MULTI_IMAGE
		listDataNames.Add (new string[]{"title", "options", "options", "options", "options", "audio", "instructions", "showInstructions"});
        //EXERCISE_SORTING_WORDS
		listDataNames.Add (new string[]{"title", "options", "options", "options", "options", "audio", "instructions", "showInstructions"});
        //WALK
        listDataNames.Add (new string[]{"walker", "x", "y", "orientation", "teleport"});
        //SPEECH_BUBBLE_SCROLL
		listDataNames.Add (new string[]{"speaker", "message", "button", "permanent", "audio*"});
        //SET_ANIMATION
		listDataNames.Add (new string[]{"character", "animation", "loop"});
        //TUTORIAL_HUD
		listDataNames.Add (new string[]{"name", "parent"});
        //TUTORIAL_HUD_STEP
		listDataNames.Add (new string[]{"name", "step", "activated"});
        //TUTORIAL_POINTER
		listDataNames.Add (new string[]{"parentName", "position", "text", "offsetX", "offsetY"});
        //SHOW_MAP
		listDataNames.Add (new string[]{"buttonname"});
        //INTERACTION_GAME
		listDataNames.Add (new string[]{"speaker", "visible", "GameID", "Game Info Path", "continue"});
        //BEGIN_TUTORIAL
        listDataNames.Add(new string[]{});
        //INTERACTION_FOODSHOP
        listDataNames.Add(new string[] { "speaker", "visible", "continue" });
        //INTERACTION_TOURISM
        listDataNames.Add(new string[] { "speaker", "visible", "continue" });
    }

    /// <summary>
    /// Works like GetDataTypes but over the label list. For example, 7 (EXERCISE_REWARD) gives
    /// {"coins"}, matching the type int.
    /// </summary>
    public static string[] GetDataNames(int actionNumber)
	{
		// Fills the list on first use. After that the count is 34, so the init is skipped.
		if (listDataNames.Count < 1)
		{
			InitNameTypes();
		}
		return listDataNames[actionNumber];
	}

	/// <summary>
	/// Each array's length matches the other two lists at the same index. An empty string means the
	/// slot has no hint, not that the slot is missing.
	/// </summary>
	static void InitDescriptionList()
	/**
	* Descripcion de los parametros de las acciones
	**/
   {
        //CAMERA
		listDescription.Add (new string[]{"int", "int", "float", "float", "optional"});
        //EXERCISE_ROLL
		listDescription.Add (new string[]{string.Empty, "[\"word\",...]", "[\"word\",...]", "[\"word\",...]", string.Empty, string.Empty, string.Empty});
        //BRIEFING
		listDescription.Add (new string[]{string.Empty});
        //POPUP
		listDescription.Add (new string[]{string.Empty, string.Empty, string.Empty, "opcional"});
        //SPEECH_BUBBLE
		listDescription.Add (new string[]{"GO", string.Empty, string.Empty, string.Empty,"optional"});
        //INTERACTION
		listDescription.Add (new string[]{"GO", string.Empty, string.Empty});
        //EXERCISE_MULTI
		listDescription.Add (new string[]{string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty});
        //EXERCISE_REWARD
		listDescription.Add (new string[]{"int"});
        //CREATE_INTERACTIVE_OBJECTS
		listDescription.Add (new string[]{string.Empty, "GO", string.Empty});
        //DESTROY_INTERACTIVE_OBJECTS
		listDescription.Add (new string[]{"GO"});
        //EXERCISE_SORTING
		listDescription.Add (new string[]{string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty});
        //CURTAIN
		listDescription.Add (new string[]{string.Empty, string.Empty});
        //EXERCISE_SORTING_LETTERS
		listDescription.Add (new string[]{string.Empty, string.Empty, string.Empty, string.Empty, string.Empty});
        //LISTEN_BUBBLE
		listDescription.Add (new string[]{"GO", string.Empty});
        //DESTROY_BUBBLES
		listDescription.Add (new string[]{"tag"});
        //EXERCISE_LINK
		listDescription.Add (new string[]{string.Empty, "[[\"type\",\"data\"],...{4}]", "[[\"type\",\"data\"],...{4}]", string.Empty, string.Empty, string.Empty});
        //SPEECH_BUBBLE_BIG
		listDescription.Add (new string[]{"GO", string.Empty, string.Empty, string.Empty,"optional"});
        //SPEECH_TUTORIAL_BUBBLE
		listDescription.Add (new string[]{"GO", string.Empty, string.Empty});
        //TUTORIAL
		listDescription.Add (new string[]{string.Empty});
        //OPEN_TITLE
		listDescription.Add (new string[]{string.Empty, string.Empty});
        //END_REVIEW
		listDescription.Add (new string[]{"int", "int", "int"});
		//EXERCISE_MULTI_IMAGE
		listDescription.Add(new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty });
		//EXERCISE_SORTING_WORDS
		listDescription.Add(new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty });
        //WALK
		listDescription.Add (new string[]{"GO", "int", "int", "default -1", string.Empty});
        //SPEECH_BUBBLE_SCROLL
		listDescription.Add (new string[]{"GO", string.Empty, string.Empty, string.Empty,"optional"});
        //SET_ANIMATION
		listDescription.Add (new string[]{"GO", string.Empty, string.Empty});
        //TUTORIAL_HUD
		listDescription.Add (new string[]{"GO", "parentName"});
        //TUTORIAL_HUD_STEP
		listDescription.Add (new string[]{"GO", "stepNumber", "activated"});
        //TUTORIAL_POINTER
		listDescription.Add (new string[]{"parentName", "position", "text", "offsetX", "offsetY"});
        //SHOW_MAP
		listDescription.Add (new string[]{"buttonname"});
        //INTERACTION_GAME
		listDescription.Add (new string[]{"GO", string.Empty, string.Empty, string.Empty, string.Empty});
        //BEGIN_TUTORIAL
		listDescription.Add(new string[]{});
        //INTERACTION_FOODSHOP
        listDescription.Add(new string[] { "GO", string.Empty, string.Empty });
        //INTERACTION_TOURISM
        listDescription.Add(new string[] { "GO", string.Empty, string.Empty });
    }

    /// <summary>
    /// Follows the same lazy fill and unchecked index as the other two getters. For example, 23
    /// (WALK) gives "GO", "int", "int", "default -1" and an empty string, set next to the labels
    /// walker, x, y, orientation and teleport.
    /// </summary>
    public static string[] GetDataDescriptions(int actionNumber)
    {
        // Fills the list only while it is empty, so the descriptions are built once for all later
        // callers.
        if (listDescription.Count < 1)
        {
            InitDescriptionList();
        }
        return listDescription[actionNumber];
    }
}
