/*
 * Keeps the logged-in player's state in static fields for the session: identity and courses from
 * the LTM login reply; progress, wallet, items, avatar and social lists from the game server; and
 * the mission and activity being played. LTMUpdate has to come first, because it clears everything
 * before reading the reply, and the game-server values are then set through the setters.
 * AddExperience (when saving) and UnlockWord also send their change to the server. Mission and
 * activity ids are resolved lazily, from PlayerPrefs and the ActivityManager catalogue, the first
 * time they are asked for.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

// The logged player's state: filled at login (LTM reply in LTMUpdate, game reply in LoginMenu) and kept for the session.
public static class User
{
	/// <summary>
	/// Marks "not resolved yet". It is kept apart from 0, which the catalogue lookups return when
	/// they find nothing.
	/// </summary>
	private const int NOT_SET = int.MinValue;

	// LTM
	private static int playerID = -1;
	private static string playerName;
	private static string playerSurname;
	private static string playerEmail;
	private static string ltmAccessToken;
	private static IList courses;
	/// <summary>
	/// Index into courses; -1 when there are no courses.
	/// </summary>
	private static int selectedCourse = -1;
	private static int institutionID = -1;
	private static bool interactions;

	// Game server
	private static string accessToken;
	private static int experience;
	private static int currentWork;
	private static int currentWorkStep;
	private static int[] wallet = new int[2];
	/// <summary>
	/// -1 means no gender has been chosen; GetGenderIndex then returns -1.
	/// </summary>
	private static Gender gender = (Gender)(-1);
	private static int tutorialCheckpoint;
	private static bool tutorialFinished;
	/// <summary>
	/// Their setters store these due times in UTC.
	/// </summary>
	private static DateTime onFireDueTime;
	private static DateTime movingDueTime;
	private static DateTime workDueTime;
	private static float onFireCharge;
	private static string houseToMove;
	private static List<int> appareanceSet = new List<int>();
	private static List<int> boughtItems = new List<int>();
	private static List<int> storedFurniture = new List<int>();
	private static List<int> blockedList = new List<int>();
	private static List<int> friendList = new List<int>();
	private static List<int> votedList = new List<int>();

	// Session
	private static int missionID = NOT_SET;
	private static int activityID = NOT_SET;
	private static int reviewMissionID;
	private static int previousStars;
	private static int carrerOvertimeValue;

	#region Login

	/// <summary>
	/// Reads the LTM login reply: {"id", "name", "surname", "email", "access_token", "courses":[{"id", "name", "level"}],
	/// optional "institution_id", "interactions"}. A new login starts a new player state.
	/// </summary>
	public static void LTMUpdate(string json)
	{
		// Clears first, so even an unreadable reply leaves an empty state rather than the previous
		// player's.
		Clear();
		IDictionary data = Json.Deserialize(json) as IDictionary;
		if (data == null) return;

		playerID = Convert.ToInt32(data["id"]);
		playerName = data["name"] as string;
		playerSurname = data["surname"] as string;
		playerEmail = data["email"] as string;
		ltmAccessToken = data["access_token"] as string;
		// Absent or null keys keep the defaults -1 and false.
		if (data.Contains("institution_id") && data["institution_id"] != null) institutionID = Convert.ToInt32(data["institution_id"]);
		if (data.Contains("interactions") && data["interactions"] != null) interactions = Convert.ToBoolean(data["interactions"]);

		courses = data["courses"] as IList;
		// An empty course list counts as no courses; otherwise the first course is selected.
		if (courses != null && courses.Count == 0) courses = null;
		selectedCourse = courses != null ? 0 : -1;
	}

	private static void Clear()
	{
		playerID = -1;
		playerName = playerSurname = playerEmail = ltmAccessToken = accessToken = houseToMove = null;
		courses = null;
		selectedCourse = -1;
		institutionID = -1;
		interactions = false;
		experience = currentWork = currentWorkStep = tutorialCheckpoint = 0;
		wallet[0] = wallet[1] = 0;
		gender = (Gender)(-1);
		tutorialFinished = false;
		onFireCharge = 0;
		onFireDueTime = movingDueTime = workDueTime = DateTime.MinValue;
		// These three lists are replaced, so lists handed out earlier keep their old contents; the
		// social lists are emptied in place, so earlier references to them see them empty.
		appareanceSet = new List<int>();
		boughtItems = new List<int>();
		storedFurniture = new List<int>();
		blockedList.Clear();
		friendList.Clear();
		votedList.Clear();
		missionID = activityID = NOT_SET;
		reviewMissionID = previousStars = carrerOvertimeValue = 0;
	}

	public static int GetPlayerID() { return playerID; }
	public static string GetPlayerName() { return playerName; }
	public static void SetPlayerName(string name) { playerName = name; }
	public static string GetPlayerSurname() { return playerSurname; }
	public static string GetPlayerEmail() { return playerEmail; }
	public static string GetLTMAccessToken() { return ltmAccessToken; }
	public static string GetAccessToken() { return accessToken; }
	public static void SetAccessToken(string token) { accessToken = token; }
	public static int GetInstitutionID() { return institutionID; }
	public static bool GetInteractions() { return interactions; }

	#endregion

	#region Courses

	public static IList GetCourses() { return courses; }

	public static void SetSelectedCourse(int index)
	{
		// An out-of-range index is ignored and the current selection stays.
		if (courses != null && index >= 0 && index < courses.Count) selectedCourse = index;
	}

	public static int GetCourseID()
	{
		IDictionary course = SelectedCourse();
		// -1 when no course is selected.
		return course != null ? Convert.ToInt32(course["id"]) : -1;
	}

	// Teaching level of the selected course, e.g. "A1".
	public static string GetLevel()
	{
		IDictionary course = SelectedCourse();
		// Empty string when there is no course or it has no level.
		return course != null && course["level"] != null ? course["level"].ToString() : string.Empty;
	}

	private static IDictionary SelectedCourse()
	{
		if (courses == null || selectedCourse < 0 || selectedCourse >= courses.Count) return null;
		return courses[selectedCourse] as IDictionary;
	}

	#endregion

	#region Progress

	public static void SetExperience(int value) { experience = value; }

	public static void AddExperience(int value, bool save)
	{
		experience += value;
		// Only the new total is sent; for example, 1200 plus 300 posts {"experience": 1500}.
		if (save)
		{
			IDictionary data = new Dictionary<string, object>();
			data.Add("experience", experience);
			Server.PutUser(data);
		}
	}

	/// <summary>
	/// 1000 points per level with integer division: 999 gives 0 and 2500 gives 2.
	/// </summary>
	public static int GetLevelFromExperience(int exp) { return exp / 1000; }

	// The mission to play; until one is set, the current one saved on this device (ActivityManager, MissionScene), else the first open one.
	// Kept for the session once read: the end review deletes the saved one before it posts, and Settings deletes all.
	public static int GetMissionID()
	{
		// A saved id takes precedence over the catalogue. Either way the result is cached, so
		// later PlayerPrefs changes are not seen this session.
		if (missionID == NOT_SET) missionID = PlayerPrefs.HasKey("LastMissionID") ? PlayerPrefs.GetInt("LastMissionID", 0) : OpenMissionID();
		return missionID;
	}

	// Another mission drops the activity set for the one before (the end review moves on to the next mission only).
	public static void SetMissionID(int id)
	{
		// Setting 5 again while mission 5 is current keeps the chosen activity; setting 6 makes
		// the next GetActivityID look up mission 6's activity in the catalogue.
		if (id != missionID) activityID = NOT_SET;
		missionID = id;
	}

	// The activity to post; until one is set, the mission's own in the activity catalogue.
	public static int GetActivityID()
	{
		// May resolve the mission first through GetMissionID, then caches the catalogue's answer.
		if (activityID == NOT_SET) activityID = MissionActivityID(GetMissionID());
		return activityID;
	}

	public static void SetActivityID(int id) { activityID = id; }
	public static int GetReviewMissionID() { return reviewMissionID; }
	public static void SetReviewMissionID(int id) { reviewMissionID = id; }
	public static void SetPreviousStars(int stars) { previousStars = stars; }
	public static void SetCarrerOvertimeValue(int stars) { carrerOvertimeValue = stars; }

	// The first mission of the catalogue (ActivityManager) not completed; 0 for none.
	private static int OpenMissionID()
	{
		List<ActivityMission> missions = Singleton<ActivityManager>.Instance.ActivityMissionList;
		// Takes the first uncompleted mission in catalogue order.
		ActivityMission open = missions != null ? missions.Find(m => !m.completed) : null;
		return open != null ? open.missionId : 0;
	}

	// The activity of the mission in the catalogue (ActivityManager); 0 for none.
	private static int MissionActivityID(int missionId)
	{
		List<ActivityMission> missions = Singleton<ActivityManager>.Instance.ActivityMissionList;
		ActivityMission mission = missions != null ? missions.Find(m => m.missionId == missionId) : null;
		return mission != null ? mission.activityId : 0;
	}

	public static int GetTutorialCheckpoint() { return tutorialCheckpoint; }
	public static void SetTutorialCheckpoint(int checkpoint) { tutorialCheckpoint = checkpoint; }
	public static bool IsTutorialFinished() { return tutorialFinished; }
	public static void SetTutorialFinished(bool finished) { tutorialFinished = finished; }

	public static void SetCurrentWork(int work) { currentWork = work; }
	public static void SetCurrentWorkStep(int step) { currentWorkStep = step; }
	/// <summary>
	/// ToUniversalTime treats a DateTime of unspecified kind as local time.
	/// </summary>
	public static void SetWorkDueTime(DateTime time) { workDueTime = time.ToUniversalTime(); }
	public static void SetMovingDueTime(DateTime time) { movingDueTime = time.ToUniversalTime(); }
	public static void SetHouseToMove(string house) { houseToMove = house; }

	public static void UnlockWord(string word)
	{
		DictionaryWord dictionaryWord = Singleton<DictionaryManager>.Instance.GetWord(word);
		// The local copy is unlocked only if the dictionary knows the word; the server request is
		// sent either way.
		if (dictionaryWord != null) dictionaryWord.locked = false;
		Server.UnlockGlossaryWord(word);
	}

	#endregion

	#region Avatar

	public static Gender GetGender() { return gender; }
	public static void SetGender(Gender value) { gender = value; }
	/// <summary>
	/// -1 while no gender is set.
	/// </summary>
	public static int GetGenderIndex() { return (int)gender; }

	public static List<int> GetAppareanceSet() { return appareanceSet; }
	/// <summary>
	/// Null becomes an empty list, so GetAppareanceSet does not return null.
	/// </summary>
	public static void SetAppareanceSet(List<int> set) { appareanceSet = set ?? new List<int>(); }

	#endregion

	#region Wallet and items

	// [0] coins, [1] notes
	public static int[] GetWallet() { return wallet; }
	/// <summary>
	/// GetWallet hands out this same array, so these writes show through references already taken.
	/// </summary>
	public static void SetCoins(int coins) { wallet[0] = coins; }
	public static void SetNotes(int notes) { wallet[1] = notes; }

	public static List<int> GetBoughtItems() { return boughtItems; }
	public static void SetBoughtItems(List<int> items) { boughtItems = items ?? new List<int>(); }
	public static List<int> GetStoredFurniture() { return storedFurniture; }
	public static void SetStoredFurniture(List<int> furniture) { storedFurniture = furniture ?? new List<int>(); }

	public static float GetOnFireCharge() { return onFireCharge; }
	/// <summary>
	/// Clamped to the range 0–100.
	/// </summary>
	public static void SetOnFireCharge(int charge) { onFireCharge = Mathf.Clamp(charge, 0, 100); }

	public static float AddOnFireCharge(int saciety)
	{
		// For example, 90 plus 25 gives 100.
		onFireCharge = Mathf.Clamp(onFireCharge + saciety, 0f, 100f);
		return onFireCharge;
	}

	public static void SetOnFireDueTime(DateTime time) { onFireDueTime = time.ToUniversalTime(); }
	/// <summary>
	/// Negative once the due time has passed. After Clear the due time is DateTime.MinValue, which
	/// gives a very large negative value.
	/// </summary>
	public static double GetRemainingOnFireSeconds() { return (onFireDueTime - DateTime.UtcNow).TotalSeconds; }

	#endregion

	#region Social

	/// <summary>
	/// These return the live lists, which Clear empties in place.
	/// </summary>
	public static List<int> GetFriendList() { return friendList; }
	public static List<int> GetBlockedList() { return blockedList; }
	public static List<int> GetVotedList() { return votedList; }

	#endregion
}
