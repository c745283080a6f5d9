/*
 * Keeps the player's current missions and social activities across scene loads and refreshes them
 * in two chained server requests. RequestActivityList asks for the activity collection. The
 * success handler rebuilds both lists and then requests the missions list, whose handler fills in
 * each matching mission's content and exercises. The optional callback fires after the missions
 * list succeeds or after either request fails, and is then cleared. Other code reads the lists
 * through the getters and lookup methods, and GetFirstSocial also prunes expired social
 * activities.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Plain record for one social activity; ActivityManager compares its times against UTC now and
/// fills location with a fixed value.
/// </summary>
public class ActivitySocial
{
    public int activityId;
    public bool completed;
    public string name;
    public string description;
    public int minUserCount;
    public int maxUserCount;
    public int duration;
    public System.DateTime startTime;
    public System.DateTime endTime;
    public string location;

    public ActivitySocial(int activityId, bool completed, string name, string description, int minUserCount, int maxUserCount, int duration, System.DateTime startTime, System.DateTime endTime, string location)
    {
        this.activityId = activityId;
        this.completed = completed;
        this.name = name;
        this.description = description;
        this.minUserCount = minUserCount;
        this.maxUserCount = maxUserCount;
        this.duration = duration;
        this.startTime = startTime;
        this.endTime = endTime;
        this.location = location;
    }
}


public class ActivityManager : Singleton<ActivityManager>
{
    /// <summary>
    /// Acts as a single callback slot rather than a growing list, because each request assigns it.
    /// A second request before the first finishes replaces the earlier caller's callback, so that
    /// callback is never called.
    /// </summary>
    private event Action completedCallback;

    private List<ActivityMission> activityMissionList;
    private List<ActivitySocial> activitySocialList;
    
    private bool hasPendingSocialActivities; // Tiene actividades pendientes?
    /// <summary>
    /// Counts missions whose state is nonzero in the latest activity collection; it is reset to
    /// zero on each successful reply.
    /// </summary>
    private int completedMissions;

    public List<ActivityMission> ActivityMissionList
    {
        get { return activityMissionList; }
    }

    public List<ActivitySocial> ActivitySocialList
    {
        get { return activitySocialList; }
    }

    public bool HasPendingSocialActivities
    {
        get { return hasPendingSocialActivities; }
        set {  hasPendingSocialActivities = value; }
    }

    public int CompletedMissions
    {
        get { return completedMissions; }
        set { completedMissions = value; }
    }

    void Awake()
    {
        DontDestroyOnLoad(this);
        activityMissionList = new List<ActivityMission>();
        activitySocialList = new List<ActivitySocial>();
        completedCallback = null;
    }

    void OnEnable()
    {
        Server.LTMgetActivitiesCollectionSuccess += OnGetSuccess;
        Server.LTMgetActivitiesCollectionFailed += OnGetFailed;
        Server.getMissionsListSuccess += OnGetMissionsListSuccess;
        Server.getMissionsListFailed += OnGetMissionsListFailed;
    }

    void OnDisable()
    {
        Server.LTMgetActivitiesCollectionSuccess -= OnGetSuccess;
        Server.LTMgetActivitiesCollectionFailed -= OnGetFailed;
        Server.getMissionsListSuccess -= OnGetMissionsListSuccess;
        Server.getMissionsListFailed -= OnGetMissionsListFailed;
    }

    /// <summary>
    /// Everything is reset first, so the lists reflect only this reply. The missions list request
    /// at the end is what eventually fires the callback, not this handler.
    /// </summary>
    private void OnGetSuccess(string result)
    {
        hasPendingSocialActivities = false;
        completedMissions = 0;
        activityMissionList.Clear();
        activitySocialList.Clear();
        IDictionary data = (IDictionary)MiniJSON.Json.Deserialize(result);
        IList types = (IList)data["types"];
        foreach (IDictionary type in types)
        {
            IList activities = (IList)type["activities"];
            // The unboxing cast needs MiniJSON to have parsed type_id as a long, which it does for
            // integer literals; unknown type IDs fall through the switch untouched.
            long activityType = (long)type["type_id"];
            switch(activityType)
            {
                case 1: // mission
                    foreach (IDictionary activity in activities)
                    {
                        string date_start = (string)activity["date_start"];
                        string date_end = (string)activity["date_end"];
                        System.DateTime startTime = System.DateTime.Parse(date_start);
                        System.DateTime endTime = System.DateTime.Parse(date_end);
                        bool completed = (System.Convert.ToInt32(activity["state"]) == 0) ? false : true;
                        if (completed) 
                        {
                            completedMissions++;
                        }
                        else
                        {
                            // Both keys default to -1 when absent. The first incomplete mission in
                            // reply order is therefore remembered only while neither key exists,
                            // and later replies never overwrite it until PlayerPrefs is cleared.
                            // For example, with both keys unset and incomplete activities 7 then
                            // 9, only activity 7 and its mission_id are saved.
                            int lastActivityID = PlayerPrefs.GetInt("LastActivityID", -1);
                            int lastMissionID = PlayerPrefs.GetInt("LastMissionID", -1);
                            if (lastActivityID < 0 && lastMissionID < 0)
                            {
                                PlayerPrefs.SetInt("LastActivityID", System.Convert.ToInt32(activity["id"]));
                                PlayerPrefs.SetInt("LastMissionID", System.Convert.ToInt32(activity["mission_id"]));
                            }
                        }
                            // Every mission, completed or not, is added here; its content fields
                            // are left for OnGetMissionsListSuccess to fill.
                            activityMissionList.Add(new ActivityMission(System.Convert.ToInt32(activity["id"]),
                                                                        System.Convert.ToInt32(activity["mission_id"]),
                                                                        completed, 
                                                                        (string)activity["name"],
                                                                        (string)activity["description"],
                                                                        0,
                                                                        0,
                                                                        0,
                                                                        startTime,
                                                                        endTime,
																		null));
                    }
                    break;
                case 2: // social
                    foreach (IDictionary activity in activities)
                    {
                        string date_start = (string)activity["date_start"];
                        string date_end = (string)activity["date_end"];
                        System.DateTime startTime = System.DateTime.Parse(date_start);
                        System.DateTime endTime = System.DateTime.Parse(date_end);
                        bool completed = (System.Convert.ToInt32(activity["state"]) == 0) ? false : true;
						System.DateTime now = DateTime.Now.ToUniversalTime();
						//endDate received in UTC time
						if (!completed && System.DateTime.Compare(endTime, now) > 0)
                        {
                            hasPendingSocialActivities = true;
                        }
                        // Only activities whose end lies after now are kept, whether completed or
                        // not. Among these, only unfinished ones set the pending flag above. For
                        // example, at 10:00 UTC an incomplete activity ending at 09:00 is skipped
                        // and does not set the flag, while a completed one ending at 12:00 is
                        // added without setting it.
                        if (System.DateTime.Compare(endTime, now) > 0)
                        {
                            activitySocialList.Add(new ActivitySocial(System.Convert.ToInt32(activity["id"]),
                                                                      completed, 
                                                                      (string)activity["name"],
                                                                      (string)activity["description"],
                                                                      System.Convert.ToInt32(activity["min_participants"]),
                                                                      System.Convert.ToInt32(activity["max_participants"]),
                                                                      System.Convert.ToInt32(activity["duration"]),
                                                                      startTime,
                                                                      endTime,
                                                                      "lounge"));
                        }
                    }
                    break;
                case 3: // minigame
                    break;
            }
        }
        // The callback waits for this second reply, so success of the first request alone never
        // triggers it.
        Server.GetMissionsList();
    }

    /// <summary>
    /// The lists keep whatever the previous successful reply left in them, because nothing is
    /// cleared on this path.
    /// </summary>
    private void OnGetFailed(int errorCode, string result)
    {
        Debug.LogError("ActivityManager. On get activities failed: " + errorCode);
        if (completedCallback != null)
        {
            // Carga igualmente la siguiente pantalla aunque haya error
            completedCallback();
            completedCallback = null;
        }
    }

    /// <summary>
    /// Matches each mission in the reply against every activity mission with the same missionId
    /// that is not yet marked updated. Several activities sharing a mission all receive the
    /// content, while an entry already filled is not overwritten by a later duplicate in the reply.
    /// Activity missions with no match keep their empty content.
    /// </summary>
    private void OnGetMissionsListSuccess(string result)
    {
        IList missionList = (IList)MiniJSON.Json.Deserialize(result);
        foreach (IDictionary mission in missionList)
        {
            int missionId = System.Convert.ToInt32(mission["mission_id"]);
            for (int i = 0; i < activityMissionList.Count; i++)
            {
                ActivityMission iMission = activityMissionList[i];
                if (iMission != null && activityMissionList[i].updated == false && activityMissionList[i].missionId == missionId)
                {
                    string playerName = User.GetPlayerName();
                    // Without a player name the texts are stored raw, since Regex.Replace does not
                    // accept a null replacement.
                    if (playerName != null)
                    {
                        // The pattern escapes the brackets, so it matches the literal placeholder
                        // [avatar] in any letter case. For example, "Hi [Avatar]!" becomes "Hi ",
                        // then the player name, then "!".
                        iMission.context = System.Text.RegularExpressions.Regex.Replace((string)mission["context"], 
                                                                                         "\\[avatar\\]", 
                                                                                         User.GetPlayerName(), 
                                                                                         System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        iMission.description = System.Text.RegularExpressions.Regex.Replace((string)mission["description"], 
                                                                                         "\\[avatar\\]", 
                                                                                         User.GetPlayerName(), 
                                                                                         System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                    else
                    {
                        iMission.context = (string)mission["context"];
                        iMission.description = (string)mission["description"];
                    }
                    iMission.name = (string)mission["title"];
                    iMission.lexicalContent = (string)mission["lexical_content"];
                    iMission.grammarContent = (string)mission["grammar_content"];
                    iMission.functionalContent = (string)mission["functional_content"];
                    iMission.objectives = (string)mission["objectives"];
                    iMission.missionStars = System.Convert.ToInt32(mission["mission_stars"]);
                    iMission.exerciseStars = System.Convert.ToInt32(mission["exercises_stars"]);
                    iMission.dictionaryStars = System.Convert.ToInt32(mission["dictionary_stars"]);
                    iMission.checkpoint = System.Convert.ToInt32(mission["checkpoint"]);
                    iMission.max_checkpoint = System.Convert.ToInt32(mission["max_checkpoint"]);
                    iMission.reflection = (string)mission["reflection"];
                    iMission.icon = (string)mission["scene"];

                    // Fill theory entry:
                    iMission.theory = (IList)mission["theory"];

                    // Fill exercises list:
                    IList exercises = (IList)mission["exercises"];
                    foreach (IDictionary exercise in exercises)
                    {
                        ActivityMissionExercise iExercise = new ActivityMissionExercise();

                        iExercise.exerciseID = System.Convert.ToInt32(exercise["id"]);
                        iExercise.isDone = System.Convert.ToBoolean(exercise["isDone"]);
                        iExercise.exerciseType = System.Convert.ToInt32(exercise["type"]);
                        iExercise.exerciseData = (IList)exercise["data"];
                        
                        // Every exercise gets the right-hand panel position regardless of the
                        // reply.
                        iExercise.panelPosition = "right";

                      
                            // Icons are optional. When present, the list must hold at least three
                            // strings, read in the order center, left, right; otherwise the index
                            // access throws.
                            if (exercise.Contains("icons"))
                            {                  
                                IList icons = (IList)exercise["icons"];
                                iExercise.iconCenter = (string)icons[0];
                                iExercise.iconLeft = (string)icons[1];
                                iExercise.iconRight = (string)icons[2];
                            }

                        iMission.exerciseList.Add(iExercise);
                    }

                    iMission.updated = true;
                }
            }
        }

        // Fires the callback once and clears it, so a later reply with no new request does not
        // call it again.
        if (completedCallback != null)
        {
            // Carga igualmente la siguiente pantalla aunque haya error
            completedCallback();
            completedCallback = null;
        }
    }

    private void OnGetMissionsListFailed(int errorCode, string result)
    {
        Debug.LogError("ActivityManager. On get missions list failed: " + errorCode);
        if (completedCallback != null)
        {
            // Carga igualmente la siguiente pantalla aunque haya error
            completedCallback();
            completedCallback = null;
        }
    }

    public void RequestActivityList()
    {
        // Clearing the slot keeps a callback left over from an earlier request from firing on this
        // reply.
        completedCallback = null;
        Server.LTMGetActivitiesCollection(User.GetPlayerID(), User.GetCourseID());
    }

    public void RequestActivityList(Action callback)
    {
        completedCallback = callback;
        Server.LTMGetActivitiesCollection(User.GetPlayerID(), User.GetCourseID());
    }

    /// <summary>
    /// Find returns null when no activity mission has this ID; the same holds for the two lookups
    /// below.
    /// </summary>
    public ActivityMission GetMission(int activityId)
    {
        return activityMissionList.Find(x => x.activityId == activityId);
    }

    public ActivityMission GetMissionByMissionId(int missionId)
    {
        return activityMissionList.Find(x => x.missionId == missionId);
    }

    public ActivitySocial GetSocial(int activityId)
    {
        return activitySocialList.Find(x => x.activityId == activityId);
    }

    /// <summary>
    /// Picks the social activity with the earliest start. Any whose end is at or before UTC now is
    /// removed and the pick is repeated, so calling this mutates ActivitySocialList. On equal start
    /// times the later list entry wins, since the comparison is strict. With checkStart, an
    /// earliest activity that has not started yet yields null. For example, at 11:30 UTC an
    /// activity from 10:00 to 11:00 is removed and one starting at 12:00 is chosen, but null is
    /// returned unless checkStart is false.
    /// </summary>
    public ActivitySocial GetFirstSocial(bool checkStart = true)
    {
        if (activitySocialList.Count == 0)
            return null;
        ActivitySocial first = activitySocialList.Aggregate((x, y) => (x.startTime < y.startTime) ? x : y);
        while (first.endTime <= System.DateTime.Now.ToUniversalTime())
        {
            activitySocialList.Remove(first);
            if (activitySocialList.Count == 0)
                return null;
            first = activitySocialList.Aggregate((x, y) => (x.startTime < y.startTime) ? x : y);
        }

		if (checkStart) {
			if (first.startTime > System.DateTime.Now.ToUniversalTime ()) 
			{
				return null;
			}
		}

		return first;
    }

    /// <summary>
    /// Uses the default checkStart, so only an activity that has already started is removed; the
    /// GetFirstSocial call may also have dropped expired entries.
    /// </summary>
    public void DeleteFirstSocial()
    {
        ActivitySocial first = GetFirstSocial();
        if (first != null)
            activitySocialList.Remove(first);
    }
}
