/*
 * Plays a scripted mission as a chain of server callbacks. Start requests the mission record. Its
 * "scene" name is used to fetch and build the tile map, and then InitMission starts the music,
 * takes the "actions" list and asks for the missions list to find a saved checkpoint. Both
 * handlers of that list prepare the actions with SetActionList and call NextAction, which replaces
 * the host object and attaches the component for the entry at nextActionIndex. Each reward entry
 * posts progress built from the answer counts gathered through AddExerciseAnswersResults, and
 * running past the last entry loads the House level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonSerializer = MiniJSON.Json;

public class MissionScene : MonoBehaviour
{
    public Dictionary<string, GameObject> interactiveObjects = new Dictionary<string, GameObject>();
    public GameObject missionBriefingPrefab;
    public GameObject exerciseMultiSelImagePrefab;
    public GameObject exerciseRollPrefab;
    public GameObject exerciseMultiSelPrefab;
    public GameObject actionInteractionPrefab;
	public GameObject actionInteractionGamePrefab;
	public GameObject actionInteractionFoodShopPrefab;
	public GameObject actionInteractionTourismPrefab;
	public GameObject actionListenPrefab;
    public GameObject actionSpeechPrefab;
    public GameObject actionSpeechBigPrefab;
	public GameObject actionSpeechTutorialPrefab;
    public GameObject actionTutorialPrefab;
	public GameObject actionTutorialLocatorPrefab;
    public GameObject MissionEndReviewPrefab;
    public GameObject exerciseRewardPrefab;
    public GameObject exerciseSortingPrefab;
    public GameObject exerciseSortingLettersPrefab;
    public GameObject exerciseSortingWordsPrefab;
    public GameObject exerciseLinkPrefab;
    public GameObject actionOpenTitlePrefab;
    public GameObject actionSpeechPrefabScroll;

    private int ExerciseCoins = 0;
    private int coins = 0;
    private int medal = 0;
    private int language;

    private GameObject RewardPanel;
    private GameObject missionBriefingGO;

    /// <summary>
    /// Parsed mission entries. Each is a dictionary with an int "type" and an IList "data", and may
    /// also hold "panelPosition" and "icons". SetActionList edits this list in place before
    /// playback starts.
    /// </summary>
    private IList actionList;
    /// <summary>
    /// Empty GameObject that hosts the component of the running action; NextAction destroys it and
    /// creates a new one on every call.
    /// </summary>
    private GameObject actionGameObject;
    /// <summary>
    /// Index of the entry NextAction will start next. It is incremented before that entry starts,
    /// so during an action it already points one past it.
    /// </summary>
    private int nextActionIndex;
    /// <summary>
    /// Non-zero only when this load replays a mission chosen for review; it is copied from User in
    /// Start.
    /// </summary>
    private int reviewMissionID;
    /// <summary>
    /// Mission id that was fetched, also used to find this mission's checkpoint in the missions
    /// list.
    /// </summary>
    private int actualID;

    private IDictionary missionData;

    /// <summary>
    /// Index in actionList at which playback resumes; 0 means play the whole list from the
    /// beginning and leaves SetActionList without effect.
    /// </summary>
    private int startAction = 0;

    /// <summary>
    /// Maps a progress percentage to the actionList index of a reward entry, as built by
    /// GetTotalRewardActions. Checkpoints from the server are looked up by these keys.
    /// </summary>
    private IDictionary rewardActions = new Dictionary<int, int>();
    /// <summary>
    /// Number of reward entries already reached. NextAction increments it at each reward and
    /// divides it by the reward count to get the posted percentage.
    /// </summary>
    private int actualReward = 0;

    /// <summary>
    /// Answers added since the last reward or end-review entry; both of those entries read the
    /// totals and then set them back to zero.
    /// </summary>
    private int correctAnswerCount = 0;
    private int incorrectAnswerCount = 0;

    /// <summary>
    /// Set from outside through the property and read at the next reward entry to choose between
    /// homework_add and homework_remove; only the homework_add path sets it back to true.
    /// </summary>
    private bool lastExerciseDonePerfect = true;
    public bool LastExerciseDonePerfect
    {
        get
        {
            return lastExerciseDonePerfect;
        }
        set
        {
            lastExerciseDonePerfect = value;
        }
    }

    // the mission played: the one reviewed, else the player's own
    public int MissionID
    {
        get
        {
            return reviewMissionID == 0 ? User.GetMissionID() : reviewMissionID;
        }
    }

    /// <summary>
    /// Adds to the running totals; the totals are sent, and then cleared, by the next reward entry
    /// or handed to the next end-review entry.
    /// </summary>
    public void AddExerciseAnswersResults(int corrects, int incorrects)
    {
        Debug.Log("adding exercise " + nextActionIndex + " results: " + corrects + " corrects, " + incorrects + " incorrects");
        this.correctAnswerCount += corrects;
        this.incorrectAnswerCount += incorrects;
    }

    /// <summary>
    /// Skips all loading in the MissionEditor level; there, playback is driven only by calls to
    /// NextAction from outside.
    /// </summary>
    void Start()
    {
        if (Application.loadedLevelName == "MissionEditor")
        {
            return;
        }

        Utils.setCurtain(true);

        // The review id is read and then cleared in User, so a review request affects only this
        // load and later loads fall back to the player's own mission.
        this.reviewMissionID = User.GetReviewMissionID();
        User.SetReviewMissionID(0);

        if (this.reviewMissionID == 0)
        {
            this.actualID = User.GetMissionID();
            Server.GetMissionData(this.actualID);
        }
        else
        {
            this.actualID = this.reviewMissionID;
            Server.GetMissionData(this.reviewMissionID);
        }

        if (this.actualID == -1)
        {
            GameObject obj = GameObject.Find("Btn_Exit");

            if (obj != null)
            {
                DestroyImmediate(obj);
            }
        }

        PlayerPrefs.SetInt("LastActivityID", User.GetActivityID());
        PlayerPrefs.SetInt("LastMissionID", this.actualID);
    }


    void Update()
    {


    }


    /// <summary>
    /// Subscribes to static Server events. OnDisable removes the same pairs, so a disabled or
    /// destroyed scene leaves no handler on them.
    /// </summary>
    void OnEnable()
    {
        Server.getMissionSuccess += OnGetMissionSuccess;
        Server.getMissionFailed += OnGetMissionFailed;

        Server.getHouseSuccess += OnGetSceneSuccess;
        Server.getHouseFailed += OnGetSceneFailed;

        Server.postMissionProgressSuccess += OnPostMissionProgressSuccess;
        Server.postMissionProgressFailed += OnPostMissionProgressFailed;

        Server.getMissionsListSuccess += this.OnGetMissionsListSuccess;
        Server.getMissionsListFailed += this.OnGetMissionsListFailed;
    }



    void OnDisable()
    {
        Server.getMissionSuccess -= OnGetMissionSuccess;
        Server.getMissionFailed -= OnGetMissionFailed;

        Server.getHouseSuccess -= OnGetSceneSuccess;
        Server.getHouseFailed -= OnGetSceneFailed;

        Server.postMissionProgressSuccess -= this.OnPostMissionProgressSuccess;
        Server.postMissionProgressFailed -= this.OnPostMissionProgressFailed;

        Server.getMissionsListSuccess -= this.OnGetMissionsListSuccess;
        Server.getMissionsListFailed -= this.OnGetMissionsListFailed;
    }

    /// <summary>
    /// An empty response sends the player back to House. Any other response must be a JSON object
    /// whose "scene" string picks the map to fetch and whose "actions" list InitMission reads
    /// later.
    /// </summary>
    public void OnGetMissionSuccess(string result)
    {
        if (result == String.Empty)
        {
            Application.LoadLevel("House");
            return;
        }

        this.missionData = (IDictionary)JsonSerializer.Deserialize(result);
        Server.GetHouse((String)this.missionData["scene"]);
    }

    private void OnGetMissionFailed(int errorcode, string error)
    {
        Debug.LogError(error);
    }

    private void OnGetSceneSuccess(string result)
    {
        // InitMission runs only after the tile map is set, so the actions are prepared on a built
        // scene.
        SceneManager.Instance.SetTileMap(result, false);
        this.InitMission();
    }

    private void OnGetSceneFailed(int errorcode, string error)
    {
        Debug.LogError(error);
    }

    public void ExitMission()
    {
        Utils.setLoading(true);
        Application.LoadLevel("House");
    }

    /// <summary>
    /// Chooses music by scene name; a name outside the switch leaves both strings empty. It then
    /// reads the actions, builds the reward checkpoints and requests the missions list, which
    /// continues the chain.
    /// </summary>
    private void InitMission()
    {
        String missionScene = (String)missionData["scene"];

        String ambientMusic = String.Empty;
        String backgroundMusic = String.Empty;

        switch (missionScene)
        {
            case "academiaFinal":
                ambientMusic = "ambient_academy";
                backgroundMusic = "music_academy";
                break;
            case "airport":
                ambientMusic = "ambient_office";
                backgroundMusic = "music_office";
                break;
            case "casaanfitriona":
                ambientMusic = "ambient_house";
                backgroundMusic = "music_house";
                break;
            case "cinema":
                ambientMusic = String.Empty;
                backgroundMusic = "music_coffeeshop";
                break;
            case "clothingstore":
                ambientMusic = String.Empty;
                backgroundMusic = "music_shops";
                break;
            case "coffeeshop":
                ambientMusic = "ambient_coffeeshop";
                backgroundMusic = "music_coffeeshop";
                break;
            case "friendhouse":
                ambientMusic = "ambient_house";
                backgroundMusic = "music_house";
                break;
            case "hospital":
                ambientMusic = "ambient_office";
                backgroundMusic = "music_office";
                break;
            case "lounge":
                ambientMusic = "ambient_house";
                backgroundMusic = "music_shops";
                break;
            case "museum":
                ambientMusic = String.Empty;
                backgroundMusic = "music_coffeeshop";
                break;
            case "office":
                ambientMusic = "ambient_office";
                backgroundMusic = "music_office";
                break;
            case "park":
                ambientMusic = "ambient_house";
                backgroundMusic = "music_shops";
                break;
            case "square":
                ambientMusic = "ambient_house";
                backgroundMusic = "music_shops";
                break;
            case "supermarket":
                ambientMusic = "ambient_coffeeshop";
                backgroundMusic = "music_shops";
                break;
            case "travelagency":
                ambientMusic = "ambient_office";
                backgroundMusic = "music_office";
                break;
        }


        AudioManager.Instance.PlayMusic(backgroundMusic, 0.1f);
        AudioManager.Instance.PlayAmbient(ambientMusic, 0.15f);

        // This must be assigned before GetTotalRewardActions, which scans it.
        this.actionList = (IList)this.missionData["actions"];

        this.GetTotalRewardActions();

        Server.GetMissionsList();
    }

    /// <summary>
    /// Collects the indices of the reward entries and spreads them evenly over 1..100 as percentage
    /// keys, so a server checkpoint can be turned back into a position in the list.
    /// </summary>
    public void GetTotalRewardActions()
    {
        IList actionRewards = new List<int>();
        for (int i = 0; i < this.actionList.Count; i++ )
        {
            IDictionary actionData = (IDictionary)this.actionList[i];
            if (System.Convert.ToInt32(actionData["type"]) == (int)MissionActionSkeleton.Actions.EXERCISE_REWARD)
            {
                actionRewards.Add(i);
            }
        }

        // Integer division, for example with 3 rewards at indices 5, 12 and 20: keys 100/3=33→5,
        // 200/3=66→12, 300/3=100→20. The last reward always gets key 100.
        for (int i = 1; i <= actionRewards.Count; i++)
        {
            var position = i * 100 / actionRewards.Count;
            this.rewardActions.Add(position, actionRewards[i - 1]);
        }
    }

    /// <summary>
    /// Finds this mission's saved checkpoint. If several entries match, the last one wins; if none
    /// matches, the checkpoint stays 0.
    /// </summary>
    private void OnGetMissionsListSuccess(string result)
    {
        var list = (IList)JsonSerializer.Deserialize(result);

        int checkpoint = 0;
        for (int i = 0; i < list.Count; i++)
        {
            var data = (IDictionary)list[i];
            if (Convert.ToInt32(data["mission_id"]) == this.actualID)
            {
                checkpoint = Convert.ToInt32(data["checkpoint"]);
            }
        }

        // A checkpoint of 0 or of 100 (the last reward's key) plays from the start. Continuing the
        // example above, a checkpoint of 66 resumes at index 13, just after the reward at 12, and
        // sets actualReward to 2.
        if (checkpoint > 0 && checkpoint < 100)
        {
            // Expects the checkpoint to be one of the keys built in GetTotalRewardActions.
            this.SetStartAction(System.Convert.ToInt32(this.rewardActions[checkpoint]) + 1);
            int cont = 1;
            // Counts keys in enumeration order up to the matching one. This restores the reward
            // count, because the rewards before the resume point are removed from the list and
            // never run.
            foreach (int position in this.rewardActions.Keys)
            {
                if (position == checkpoint)
                {
                    actualReward = cont;
                    break;
                }
                ++cont;
            }
        }

        this.SetActionList();
        this.NextAction();
    }

    /// <summary>
    /// Without the missions list, startAction stays at its value (0 unless set from outside), so
    /// the mission normally plays from the beginning.
    /// </summary>
    private void OnGetMissionsListFailed(int errorcode, string error)
    {
        Debug.LogError(error);
        this.SetActionList();
        this.NextAction();
        return;
    }

    /// <summary>
    /// Prepares a resumed mission. It keeps only the scene-setup entries before startAction, so
    /// objects, camera, walks and animations are replayed, and it puts a curtain entry between them
    /// and the first resumed action.
    /// </summary>
    public void SetActionList()
    {
        if (startAction == 0)
        {
            return;
        }

        IDictionary curtainData = new Dictionary<string, System.Object>();
        curtainData.Add("type", (int)MissionActionSkeleton.Actions.CURTAIN);
        IList data = new List<System.Object>();
        data.Add(false);
        data.Add("curtain");
        curtainData.Add("data", data);
        // Inserted before the trimming. Removals below it only shift it down, so it always ends up
        // right after the kept setup entries.
        actionList.Insert(startAction, curtainData);

        // Walks backward, so removing entry i shifts only higher indices and the entries still to
        // visit keep their positions. For example, with startAction 13 and four setup entries
        // kept, the curtain ends at index 4 and the former entry 13 at index 5.
        for (int i = startAction - 1; i >= 0; i--)
        {
            IDictionary actionData = (IDictionary)this.actionList[i];
            int type = System.Convert.ToInt32(actionData["type"]);

            // Every other entry before the resume point, including exercises, speech and rewards,
            // is dropped.
            if (type != (int)MissionActionSkeleton.Actions.CREATE_INTERACTIVE_OBJECTS && type != (int)MissionActionSkeleton.Actions.DESTROY_INTERACTIVE_OBJECTS && type != (int)MissionActionSkeleton.Actions.CAMERA && type != (int)MissionActionSkeleton.Actions.WALK && type != (int)MissionActionSkeleton.Actions.SET_ANIMATION)
            {
                this.actionList.RemoveAt(i);
            }
            else if (type == (int)MissionActionSkeleton.Actions.CAMERA)
            {
                IList paramsData = (IList)actionData["data"];
                // Third camera parameter forced to 0 for the replay.
                paramsData[2] = 0;
            }
            else if (type == (int)MissionActionSkeleton.Actions.WALK)
            {
                IList paramsData = (IList)actionData["data"];
                // Fourth walk parameter forced to true, appended when the list holds fewer than
                // four items.
                if (paramsData.Count < 4)
                {
                    paramsData.Add(true);
                }
                else
                {
                    paramsData[3] = true;
                }
            }
        }
    }

    private void OnPostMissionProgressSuccess(string result)
    {
        Debug.Log(result);
    }

    private void OnPostMissionProgressFailed(int errorcode, string error)
    {
        Debug.LogError(error);
    }

    /// <summary>
    /// Index of the running entry, because NextAction increments the counter before starting it.
    /// </summary>
    public int GetCurrentActionIndex()
    {
        return nextActionIndex - 1;
    }

    public void SetStartAction(int sa)
    {
        this.startAction = sa;
    }

    /// <summary>
    /// Starts the entry at nextActionIndex, or ends the mission when the list is exhausted. Each
    /// call first removes the previous action's host.
    /// </summary>
    public void NextAction()
    {
        if (actionGameObject != null)
        {
            // DestroyImmediate removes the old action at once, before the new component is added.
            GameObject.DestroyImmediate(actionGameObject);
        }

        actionGameObject = new GameObject();

        if (nextActionIndex >= actionList.Count)
        {
            // Advances the player's own mission only on a normal run or when reviewing the current
            // mission. In the MissionEditor level the id is still advanced before the early
            // return.
            if (reviewMissionID == 0 || reviewMissionID == User.GetMissionID())
            {
                User.SetMissionID(User.GetMissionID() + 1);
            }

            if (Application.loadedLevelName == "MissionEditor") {
                return;
            }

            Utils.setLoading(true);

            Application.LoadLevel("House");
        }
        else
        {
            IDictionary actionInfo = (IDictionary)actionList[nextActionIndex];
            // Each branch below adds the matching component to the host and calls OnInit(this),
            // Set and StartAction. A type with no branch starts nothing and leaves the host empty.
            var type = System.Convert.ToInt32(actionInfo["type"]);
            IList data = (IList)actionInfo["data"];

            // Layout values are passed only to the exercise branches; the panel position defaults
            // to "center".
            string position = "center";
            if (actionInfo.Contains("panelPosition"))
            {
                position = (String)actionInfo["panelPosition"];
            }

			IList icons;
			string leftIcon = String.Empty;
			string rightIcon = String.Empty;
			string centerIcon = String.Empty;

			// Read by position as left, right and center, so an "icons" list needs at least three
			// strings.
			if (actionInfo.Contains ("icons"))
			{
				icons = (IList)actionInfo ["icons"];
				leftIcon = (String)icons [0];
				rightIcon = (String)icons [1];
				centerIcon = (String)icons [2];
			}

            // Incremented before the action starts, so GetCurrentActionIndex reports this entry
            // and the next call moves past it.
            nextActionIndex++;

            // Camera action
            if (type == (int)MissionActionSkeleton.Actions.CAMERA)
            {
                MissionActionCamera actionCamera = actionGameObject.AddComponent<MissionActionCamera>();
                actionCamera.OnInit(this);
                actionCamera.Set(data);
                actionCamera.StartAction();

                // Exercise Roll (dice) action
            }
            else if (type == (int)MissionActionSkeleton.Actions.EXERCISE_ROLL)
            {
                MissionActionExerciseRoll actionExerciseRoll = actionGameObject.AddComponent<MissionActionExerciseRoll>();
                actionExerciseRoll.OnInit(this);
                actionExerciseRoll.Set(data, exerciseRollPrefab, position, leftIcon, rightIcon, centerIcon);
                actionExerciseRoll.StartAction();

                // Story briefing action
            }
            else if (type == (int)MissionActionSkeleton.Actions.BRIEFING)
            {
                MissionActionBriefing actionBriefing = actionGameObject.AddComponent<MissionActionBriefing>();
                actionBriefing.OnInit(this);
                actionBriefing.Set(data, missionBriefingPrefab);
                actionBriefing.StartAction();

                // Pop Up action
            }
            else if (type == (int)MissionActionSkeleton.Actions.POPUP)
            {
                MissionActionPopUp actionPopUp = actionGameObject.AddComponent<MissionActionPopUp>();
                actionPopUp.OnInit(this);
                actionPopUp.Set(data);
                actionPopUp.StartAction();

                // Speech and bubble action
            }
            else if (type == (int)MissionActionSkeleton.Actions.SPEECH_BUBBLE)
            {
                MissionActionSpeechBubble actionSpeechBubble = actionGameObject.AddComponent<MissionActionSpeechBubble>();
                actionSpeechBubble.OnInit(this);
                actionSpeechBubble.Set(data, actionSpeechPrefab);
                actionSpeechBubble.StartAction();

                // Interaction action
            }
            else if (type == (int)MissionActionSkeleton.Actions.INTERACTION)
            {
                MissionActionInteraction actionInteraction = actionGameObject.AddComponent<MissionActionInteraction>();
                actionInteraction.OnInit(this);
                actionInteraction.Set(data, actionInteractionPrefab);
                actionInteraction.StartAction();

                // Interaction Game action
            }
            else if (type == (int)MissionActionSkeleton.Actions.INTERACTION_GAME)
            {
                MissionActionInteractionGame actionInteraction = actionGameObject.AddComponent<MissionActionInteractionGame>();
                actionInteraction.OnInit(this);
                actionInteraction.Set(data, actionInteractionGamePrefab);
                actionInteraction.StartAction();
			}else if (type == (int)MissionActionSkeleton.Actions.INTERACTION_FOODSHOP) {
				MissionActionInteractionFoodShop actionInteraction = actionGameObject.AddComponent<MissionActionInteractionFoodShop>();
				actionInteraction.OnInit (this);
				actionInteraction.Set (data, actionInteractionFoodShopPrefab);
				actionInteraction.StartAction();
			}else if (type == (int)MissionActionSkeleton.Actions.INTERACTION_TOURISM) {
				MissionActionInteractionTourism actionInteraction = actionGameObject.AddComponent<MissionActionInteractionTourism>();
				actionInteraction.OnInit (this);
				actionInteraction.Set (data, actionInteractionTourismPrefab);
				actionInteraction.StartAction();
				// Exercise Multi action
            }
            else if (type == (int)MissionActionSkeleton.Actions.EXERCISE_MULTI)
            {
                MissionActionExerciseMulti actionExerciseMulti = actionGameObject.AddComponent<MissionActionExerciseMulti>();
                actionExerciseMulti.OnInit(this);
                actionExerciseMulti.Set(data, exerciseMultiSelPrefab, position, leftIcon, rightIcon, centerIcon);
                actionExerciseMulti.StartAction();

                // Exercise Reward action
            }
            else if (type == (int)MissionActionSkeleton.Actions.EXERCISE_REWARD)
            {
                MissionActionExerciseReward actionExerciseReward = actionGameObject.AddComponent<MissionActionExerciseReward>();
                actionExerciseReward.OnInit(this);
                actionExerciseReward.Set(data, exerciseRewardPrefab, position);
                actionExerciseReward.StartAction();

                // With 3 rewards the posts carry 1*100/3=33, 66 and 100, matching the keys from
                // GetTotalRewardActions, so a later load can resume from any of them.
                this.actualReward++;

                // If reward action set progress data
                var progress = this.actualReward * 100 / this.rewardActions.Count;

                IDictionary progressData = new Dictionary<string, System.Object>();
                progressData.Add("user_id", User.GetPlayerID());
                progressData.Add("activity_id", User.GetActivityID());
                progressData.Add("mission_id", this.MissionID);
                progressData.Add("course_id", User.GetCourseID());
                progressData.Add("mission_correctanswers", this.correctAnswerCount);
                progressData.Add("mission_wronganswers", this.incorrectAnswerCount);
                progressData.Add("checkpoint", progress);

                // An imperfect last exercise adds homework for this reward number and resets the
                // flag; otherwise homework for it is removed.
                if (!this.lastExerciseDonePerfect)
                {
                    progressData.Add("homework_add", this.actualReward);
                    this.lastExerciseDonePerfect = true;
                }
                else
                {
                    progressData.Add("homework_remove", this.actualReward);
                }

                Server.PostMissionProgress(progressData);

                // Cleared so the next post counts only the answers after this reward.
                this.correctAnswerCount = 0;
                this.incorrectAnswerCount = 0;

                // Interactive Object action
            }
            else if (type == (int)MissionActionSkeleton.Actions.CREATE_INTERACTIVE_OBJECTS)
            {
                MissionActionInteractiveObjects actionInteractiveObjects = actionGameObject.AddComponent<MissionActionInteractiveObjects>();
                actionInteractiveObjects.OnInit(this);
                actionInteractiveObjects.Set(data);
                actionInteractiveObjects.StartAction();

                // Destroy Interactive Object action
            }
            else if (type == (int)MissionActionSkeleton.Actions.DESTROY_INTERACTIVE_OBJECTS)
            {
                MissionActionDestroyInteractiveObjects actionDestroyInteractiveObject = actionGameObject.AddComponent<MissionActionDestroyInteractiveObjects>();
                actionDestroyInteractiveObject.OnInit(this);
                actionDestroyInteractiveObject.Set(data);
                actionDestroyInteractiveObject.StartAction();

                // Exercise Sorting action
            }
            else if (type == (int)MissionActionSkeleton.Actions.EXERCISE_SORTING)
            {
                MissionActionExerciseSorting actionExerciseSorting = actionGameObject.AddComponent<MissionActionExerciseSorting>();
                actionExerciseSorting.OnInit(this);
                actionExerciseSorting.Set(data, exerciseSortingPrefab, position, leftIcon, rightIcon, centerIcon);
                actionExerciseSorting.StartAction();

                // Curtain action
            }
            else if (type == (int)MissionActionSkeleton.Actions.CURTAIN)
            {
                MissionActionCurtain actionCurtain = actionGameObject.AddComponent<MissionActionCurtain>();
                actionCurtain.OnInit(this);
                actionCurtain.Set(data);
                actionCurtain.StartAction();

                // Exercise Sorting Letters action
            }
            else if (type == (int)MissionActionSkeleton.Actions.EXERCISE_SORTING_LETTERS)
            {
                MissionActionExerciseSortingLetters actionExerciseSorting = actionGameObject.AddComponent<MissionActionExerciseSortingLetters>();
                actionExerciseSorting.OnInit(this);
                actionExerciseSorting.Set(data, exerciseSortingLettersPrefab, position, leftIcon, rightIcon, centerIcon);
                actionExerciseSorting.StartAction();

                // Listen and bubble action
            }
            else if (type == (int)MissionActionSkeleton.Actions.LISTEN_BUBBLE)
            {
                MissionActionListenBubble actionListenBubble = actionGameObject.AddComponent<MissionActionListenBubble>();
                actionListenBubble.OnInit(this);
                actionListenBubble.Set(data, actionListenPrefab);
                actionListenBubble.StartAction();

                // Destroy dialog bubbles action
            }
            else if (type == (int)MissionActionSkeleton.Actions.DESTROY_BUBBLES)
            {
                MissionActionDestroyBubbles actionDestroyBubbles = actionGameObject.AddComponent<MissionActionDestroyBubbles>();
                actionDestroyBubbles.OnInit(this);
                actionDestroyBubbles.Set(data);
                actionDestroyBubbles.StartAction();

                // Exercise Link action
            }
            else if (type == (int)MissionActionSkeleton.Actions.EXERCISE_LINK)
            {
                MissionActionExerciseLink actionExerciseLink = actionGameObject.AddComponent<MissionActionExerciseLink>();
                actionExerciseLink.OnInit(this);
                actionExerciseLink.Set(data, exerciseLinkPrefab, position, leftIcon, rightIcon, centerIcon);
                actionExerciseLink.StartAction();

                // Big Speech and bubble action
            }
            else if (type == (int)MissionActionSkeleton.Actions.SPEECH_BUBBLE_BIG)
            {
                // Same component as SPEECH_BUBBLE, told apart only by the larger prefab.
                MissionActionSpeechBubble actionSpeechBubble = actionGameObject.AddComponent<MissionActionSpeechBubble>();
                actionSpeechBubble.OnInit(this);
                actionSpeechBubble.Set(data, actionSpeechBigPrefab);
                actionSpeechBubble.StartAction();

                // Tutorial Speech and bubble action
            }
            else if (type == (int)MissionActionSkeleton.Actions.SPEECH_TUTORIAL_BUBBLE)
            {
                MissionActionSpeechTutorialBubble actionSpeechTutorialBubble = actionGameObject.AddComponent<MissionActionSpeechTutorialBubble>();
                actionSpeechTutorialBubble.OnInit(this);
                actionSpeechTutorialBubble.Set(data, actionSpeechTutorialPrefab);
                actionSpeechTutorialBubble.StartAction();

                // Opening Tutorial action
            }
            else if (type == (int)MissionActionSkeleton.Actions.TUTORIAL)
            {
                MissionActionTutorial actionTutorial = actionGameObject.AddComponent<MissionActionTutorial>();
                actionTutorial.OnInit(this);
                actionTutorial.Set(data, actionTutorialPrefab);
                actionTutorial.StartAction();

                // Open title action
            }
            else if (type == (int)MissionActionSkeleton.Actions.OPEN_TITLE)
            {
                MissionActionOpenTitle actionOpenTitle = actionGameObject.AddComponent<MissionActionOpenTitle>();
                actionOpenTitle.OnInit(this);
                actionOpenTitle.Set(data, actionOpenTitlePrefab);
                actionOpenTitle.StartAction();

                // End Review action
            }
            else if (type == (int)MissionActionSkeleton.Actions.END_REVIEW)
            {
                MissionActionEndReview actionEndReview = actionGameObject.AddComponent<MissionActionEndReview>();
                actionEndReview.OnInit(this);
                // Receives the totals gathered since the last reward, which are then cleared.
                actionEndReview.Set(data, MissionEndReviewPrefab, correctAnswerCount, incorrectAnswerCount);
                actionEndReview.StartAction();
                this.correctAnswerCount = 0;
                this.incorrectAnswerCount = 0;

                // Exercise Multi image action
            }
            else if (type == (int)MissionActionSkeleton.Actions.EXERCISE_MULTI_IMAGE)
            {
                MissionActionExerciseMultiImage actionExerciseMulti = actionGameObject.AddComponent<MissionActionExerciseMultiImage>();
                actionExerciseMulti.OnInit(this);
                actionExerciseMulti.Set(data, exerciseMultiSelImagePrefab, position, leftIcon, rightIcon, centerIcon);
                actionExerciseMulti.StartAction();

                // Exercise Sorting Words action
            }
            else if (type == (int)MissionActionSkeleton.Actions.EXERCISE_SORTING_WORDS)
            {
                MissionActionExerciseSortingWords actionExerciseSorting = actionGameObject.AddComponent<MissionActionExerciseSortingWords>();
                actionExerciseSorting.OnInit(this);
                actionExerciseSorting.Set(data, exerciseSortingWordsPrefab, position, leftIcon, rightIcon, centerIcon);
                actionExerciseSorting.StartAction();

                // Walk action
            }
            else if (type == (int)MissionActionSkeleton.Actions.WALK)
            {
                MissionActionWalk actionWalk = actionGameObject.AddComponent<MissionActionWalk>();
                actionWalk.OnInit(this);
                actionWalk.Set(data);
                actionWalk.StartAction();

                // Speech and bubble scroll go up action
            }
            else if (type == (int)MissionActionSkeleton.Actions.SPEECH_BUBBLE_SCROLL)
            {
                MissionActionSpeechBubbleScroll actionSpeechBubbleScroll = actionGameObject.AddComponent<MissionActionSpeechBubbleScroll>();
                actionSpeechBubbleScroll.OnInit(this);
                actionSpeechBubbleScroll.Set(data, actionSpeechPrefabScroll);
                actionSpeechBubbleScroll.StartAction();

                // Set Animation action
            }
            else if (type == (int)MissionActionSkeleton.Actions.SET_ANIMATION)
            {
                MissionActionSetAnimation actionPlayAnimation = actionGameObject.AddComponent<MissionActionSetAnimation>();
                actionPlayAnimation.OnInit(this);
                actionPlayAnimation.Set(data);
                actionPlayAnimation.StartAction();

                // Show tutorial action
            }
            else if (type == (int)MissionActionSkeleton.Actions.TUTORIAL_HUD)
            {
                MissionActionTutorialHUD actionTutorialHUD = actionGameObject.AddComponent<MissionActionTutorialHUD>();
                actionTutorialHUD.OnInit(this);
                actionTutorialHUD.Set(data);
                actionTutorialHUD.StartAction();

                // Show tutorial step action
            }
            else if (type == (int)MissionActionSkeleton.Actions.TUTORIAL_HUD_STEP)
            {
                MissionActionTutorialHUDStep actionTutorialHUDStep = actionGameObject.AddComponent<MissionActionTutorialHUDStep>();
                actionTutorialHUDStep.OnInit(this);
                actionTutorialHUDStep.Set(data);
                actionTutorialHUDStep.StartAction();

                // Show tutorial pointer action
            }
            else if (type == (int)MissionActionSkeleton.Actions.TUTORIAL_POINTER)
            {
                MissionActionTutorialPointer actionTutorialPointer = actionGameObject.AddComponent<MissionActionTutorialPointer>();
                actionTutorialPointer.OnInit(this);
                actionTutorialPointer.Set(data);
                actionTutorialPointer.StartAction();

                // Show map action
            }
            else if (type == (int)MissionActionSkeleton.Actions.SHOW_MAP)
            {
                MissionActionShowMap actionShowMap = actionGameObject.AddComponent<MissionActionShowMap>();
                actionShowMap.OnInit(this);
                actionShowMap.Set(data);
                actionShowMap.StartAction();

                // Begin tutorial action
            }
            else if (type == (int)MissionActionSkeleton.Actions.BEGIN_TUTORIAL)
            {
                // The only branch that starts its action without calling Set.
                MissionActionBeginTutorial actionBeginTutorial = actionGameObject.AddComponent<MissionActionBeginTutorial>();
                actionBeginTutorial.OnInit(this);
                actionBeginTutorial.StartAction();
            }

        }
    }
}
