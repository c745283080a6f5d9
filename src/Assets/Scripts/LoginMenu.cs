/*
 * Drives a login screen that switches between login, register and password-recovery panels, checks
 * the typed fields, and calls Server methods whose results come back through static Server events.
 * A login runs as a chain: the LTM login fills User, then Server.Login is called, its JSON reply
 * is copied into User, then the dictionary and the activity list are requested in turn before a
 * scene is loaded. loginMode is the shared state set by whichever login button was pressed and
 * read only at the end of that chain. Input and server failures show the alert panel, and typing
 * in any field hides it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System;

public class LoginMenu : MonoBehaviour
{
    public GameObject loginPanel;
    public GameObject registerPanel;
    public GameObject recoverPanel;
    public GameObject alertPanel;
    public GameObject messagePanel;

    public UIInput nameInput;
    public UIInput passwordInput;
    public UIInput registernameInput;
    public UIInput registerpasswordInput;
    public UIInput registerpassword2Input;
    public UIInput recoverInput;
    public UILabel alertLabel;
    public UILabel messageLabel;
    public UISprite bgProgressBar;
    public UISprite progressBar;
    public GameObject SceneEditorButton;
    public GameObject MissionEditorButton;

    /// <summary>
    /// Set by the three login buttons before the request goes out and read in OnActivitiesEnded
    /// once the whole async chain has finished.
    /// </summary>
    private int loginMode = 0; // 0 Normal Login; //1 Mission Editor //2 Scene Editor

    /// <summary>
    /// When true, Update copies downloadprogress into the progress bar every frame.
    /// </summary>
    private bool downloading = false;
    /// <summary>
    /// Used directly as the bar sprite's width, so it is a size in widget units rather than a
    /// percentage.
    /// </summary>
    private int downloadprogress = 0;
    private string platform;
    private IList assetbundles;

    void Awake()
    {

        // Screen.sleepTimeout is global, so the screen stays awake after this scene unloads as
        // well.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Fills each input's label with its localized prompt text when the menu loads.
        nameInput.GetComponent<UILabel>().text = Localization.instance.Get("Login_Name");
        passwordInput.GetComponent<UILabel>().text = Localization.instance.Get("Login_Password");
        recoverInput.GetComponent<UILabel>().text = Localization.instance.Get("Login_Name_Or_Email");
        registernameInput.GetComponent<UILabel>().text = Localization.instance.Get("Register_Name");
        registerpasswordInput.GetComponent<UILabel>().text = Localization.instance.Get("Register_Password");
        registerpassword2Input.GetComponent<UILabel>().text = Localization.instance.Get("Register_Password_Repeat");

        // Creates the AmazonS3Manager from its prefab only if none exists yet, so returning to
        // this menu does not add a second one.
        AmazonS3Manager amazonManager = FindObjectOfType<AmazonS3Manager>();
        if (amazonManager == null)
        {
            Instantiate(Resources.Load("Prefabs/AmazonS3/AmazonS3Manager"), Vector3.zero, Quaternion.identity);
        }
    }

    /// <summary>
    /// Facebook SDK init callback: the app is activated only when initialization succeeded,
    /// otherwise only a log line is written.
    /// </summary>
    void InitCallback()
    {
        if (!Facebook.Unity.FB.IsInitialized)
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
        else
        {
            // Continue with Facebook SDK
            Facebook.Unity.FB.ActivateApp();
        }

    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (downloading)
        {
            // The width is written only while the bar's parent is active, so a hidden bar is not
            // updated.
            if (progressBar.transform.parent.gameObject.GetActive())
            {

                progressBar.width = downloadprogress;
            }
        }
    }

    /// <summary>
    /// Server events are static and keep a reference to this component, so each handler added here
    /// must be removed in OnDisable. Each of the six inputs also calls OnInput whenever its text
    /// changes.
    /// </summary>
    void OnEnable()
    {
        Server.LTMregisterUserSuccess += OnLTMRegisterUserSuccess;
        Server.LTMregisterUserFailed += OnLTMRegisterUserFailed;

        Server.LTMUserLoginSuccess += OnLTMLoginSuccess;
        Server.LTMUserLoginFailed += OnLTMLoginFailed;

        Server.loginSuccess += OnLoginSuccess;
        Server.loginFailed += OnLoginFailed;

        Server.LTMResetPaswordSuccess += OnRecoverSuccess;
        Server.LTMResetPaswordFailed += OnRecoverFailed;

        EventDelegate.Add(nameInput.onChange, OnInput);
        EventDelegate.Add(passwordInput.onChange, OnInput);
        EventDelegate.Add(recoverInput.onChange, OnInput);
        EventDelegate.Add(registernameInput.onChange, OnInput);
        EventDelegate.Add(registerpasswordInput.onChange, OnInput);
        EventDelegate.Add(registerpassword2Input.onChange, OnInput);
    }

    /// <summary>
    /// Undoes every subscription made in OnEnable, one for one.
    /// </summary>
    void OnDisable()
    {
        Server.LTMregisterUserSuccess -= OnLTMRegisterUserSuccess;
        Server.LTMregisterUserFailed -= OnLTMRegisterUserFailed;

        Server.LTMUserLoginSuccess -= OnLTMLoginSuccess;
        Server.LTMUserLoginFailed -= OnLTMLoginFailed;

        Server.loginSuccess -= OnLoginSuccess;
        Server.loginFailed -= OnLoginFailed;

        Server.LTMResetPaswordSuccess -= OnRecoverSuccess;
        Server.LTMResetPaswordFailed -= OnRecoverFailed;

        EventDelegate.Remove(nameInput.onChange, OnInput);
        EventDelegate.Remove(passwordInput.onChange, OnInput);
        EventDelegate.Remove(recoverInput.onChange, OnInput);
        EventDelegate.Remove(registernameInput.onChange, OnInput);
        EventDelegate.Remove(registerpasswordInput.onChange, OnInput);
        EventDelegate.Remove(registerpassword2Input.onChange, OnInput);
    }

    /// <summary>
    /// Leaves only the register panel visible, clearing any alert or message.
    /// </summary>
    public void OnRequestRegisterPressed()
    {
        alertPanel.SetActive(false);
        messagePanel.SetActive(false);
        recoverPanel.SetActive(false);
        loginPanel.SetActive(false);
        registerPanel.SetActive(true);
    }

    /// <summary>
    /// Checks run in order: empty name, empty password, then mismatched passwords. The first
    /// failure shows its alert and nothing is sent. For example, name "a" with passwords "x" and
    /// "y" gives the mismatch alert. Only when all checks pass is the loading indicator shown and
    /// registration sent, with the last four arguments empty.
    /// </summary>
    public void OnRegisterPressed()
    {
        if (registernameInput.value.Length == 0)
        {
            alertLabel.text = Localization.instance.Get("Login_Alert_Name_Empty");
            alertPanel.SetActive(true);
        }
        else if (registerpasswordInput.value.Length == 0)
        {
            alertLabel.text = Localization.instance.Get("Login_Alert_Password_Empty");
            alertPanel.SetActive(true);
        }
        else if (registerpasswordInput.value != registerpassword2Input.value)
        {
            alertLabel.text = Localization.instance.Get("Register_Alert_Password_Do_Not_Match");
            alertPanel.SetActive(true);
        }
        else
        {
            Utils.setLoading(true);
            Server.LTMRegisterUser(registernameInput.value, registerpasswordInput.value, string.Empty, string.Empty, string.Empty, string.Empty);
        }
    }
       
    /// <summary>
    /// Needs a non-empty name and password, then sets loginMode 0 and starts the LTM login. The
    /// reply arrives in OnLTMLoginSuccess or OnLTMLoginFailed.
    /// </summary>
    public void OnLoginPressed()
    {
        if (nameInput.value.Length == 0)
        {
            alertLabel.text = Localization.instance.Get("Login_Alert_Name_Empty");
            alertPanel.SetActive(true);
        }
        else if (passwordInput.value.Length == 0)
        {
            alertLabel.text = Localization.instance.Get("Login_Alert_Password_Empty");
            alertPanel.SetActive(true);
        }
        else
        {
            loginMode = 0;
            Utils.setLoading(true);
            Server.LTMUserLogin(nameInput.value, passwordInput.value);
        }
    }

    /// <summary>
    /// Same checks as OnLoginPressed, but loginMode 2 makes the chain end in the SceneEditor scene.
    /// </summary>
    public void OnLoginPressedSceneEditor()
    {
        if (nameInput.value.Length == 0)
        {
            alertLabel.text = Localization.instance.Get("Login_Alert_Name_Empty");
            alertPanel.SetActive(true);
        }
        else if (passwordInput.value.Length == 0)
        {
            alertLabel.text = Localization.instance.Get("Login_Alert_Password_Empty");
            alertPanel.SetActive(true);
        }
        else
        {
            loginMode = 2;
            Utils.setLoading(true);
            Server.LTMUserLogin(nameInput.value, passwordInput.value);
        }
    }

    /// <summary>
    /// Same checks again, with loginMode 1 so the chain ends in the MissionEditor scene.
    /// </summary>
    public void OnLoginPressedMissionEditor()
    {
        if (nameInput.value.Length == 0)
        {
            alertLabel.text = Localization.instance.Get("Login_Alert_Name_Empty");
            alertPanel.SetActive(true);
        }
        else if (passwordInput.value.Length == 0)
        {
            alertLabel.text = Localization.instance.Get("Login_Alert_Password_Empty");
            alertPanel.SetActive(true);
        }
        else
        {
            loginMode = 1;
            Utils.setLoading(true);
            Server.LTMUserLogin(nameInput.value, passwordInput.value);
        }
    }
       
    /// <summary>
    /// Hides the loading indicator and shows a popup on this gameObject with the token
    /// "RegisterOK", the same token onYes checks for.
    /// </summary>
    void OnLTMRegisterUserSuccess(string result)
    {
        Utils.setLoading(false);
        Utils.showPopUp(gameObject,
                        "Panel",
                        "RegisterOK",
                        Localization.instance.Get("Register_Title"),
                        Localization.instance.Get("Login_Alert_Correct_Register"),
                        false,
                        string.Empty,
                        false,
                        string.Empty,
                        true,
                        false,
                        Localization.instance.Get("Popup_Accept"),
                        string.Empty,
                        false,
                        true,
                        Utils.PopUpAlign.CENTER);
    }

    /// <summary>
    /// Every error code gets the same generic alert; errorcode and result are not shown to the
    /// user.
    /// </summary>
    void OnLTMRegisterUserFailed(int errorcode, string result)
    {
        Utils.setLoading(false);
        alertLabel.text = Localization.instance.Get("Login_Alert_Incorrect_Register");
        alertPanel.SetActive(true);
    }

    /// <summary>
    /// After registration, copies the new name and password into the login fields and runs a normal
    /// login, so the new user always goes through loginMode 0.
    /// </summary>
    public void onYes(string token)
    {
        if (token == "RegisterOK")
        {
            nameInput.value = registernameInput.value;
            passwordInput.value = registerpasswordInput.value;
            OnLoginPressed();
        }
    }
        
        
    /// <summary>
    /// Stores the LTM reply in User and then needs both a course ID of zero or more and a course
    /// list. Without them it stops with a popup and turns loading off. Otherwise it sends a second
    /// login with the same credentials plus User's player ID and names, and the loading indicator
    /// stays on for the rest of the chain.
    /// </summary>
    void OnLTMLoginSuccess(string result)
    {
        User.LTMUpdate(result);

        if (User.GetCourseID() < 0 || User.GetCourses() == null) //didn't found course or doesn't has any courses signed in
        {
            Utils.setLoading(false);
            Utils.showPopUp(
                null,
                "Panel",
                 "no_course",
                 Localization.instance.Get("Login_Error_No_Course_Title"),
                 Localization.instance.Get("Login_Error_No_Course_Description"),
                false,
                string.Empty,
                false,
                string.Empty,
                true,
                false,
                Localization.instance.Get("Popup_Accept"),
                string.Empty,
                false,
                true,
                Utils.PopUpAlign.CENTER);

        }
        else
        {
            // Both branches make the same Server.Login call. The only difference is that course 0
            // is selected when there is more than one course.
            if (User.GetCourses().Count > 1) // if has more than one course, select the first one
            {
                User.SetSelectedCourse(0);
                Server.Login(nameInput.value, passwordInput.value, User.GetPlayerID(), User.GetPlayerName(), User.GetPlayerSurname());
            }
            else
            {
                Server.Login(nameInput.value, passwordInput.value, User.GetPlayerID(), User.GetPlayerName(), User.GetPlayerSurname());
            }

        }

    }

    /// <summary>
    /// Clears loading and shows the generic login alert whatever error came back.
    /// </summary>
    void OnLTMLoginFailed(int errorcode, string result)
    {
        Utils.setLoading(false);
        alertLabel.text = Localization.instance.Get("Login_Alert_Incorrect_Login");
        alertPanel.SetActive(true);
    }       

    /// <summary>
    /// Parses the Server.Login JSON reply as a dictionary and copies its fields into User, then
    /// requests the dictionary to continue the chain.
    /// </summary>
    void OnLoginSuccess(string result)
    {
        
        IDictionary ListUser = (IDictionary) Json.Deserialize(result);

        User.SetAccessToken((string) ListUser["access_token"]);
        User.SetExperience(Convert.ToInt32(ListUser["experience"]));

        IList appareance_set = (IList) ListUser["appareance_sets"];
        IList bought_items = (IList) ListUser["inventory"];
        IList blocked_users = (IList) ListUser["blocked_users"];
        IList stored_furniture = (IList) ListUser["furniture_storage"];
        IDictionary work = (IDictionary) ListUser["work"];

        // The work id comes from the nested work object, but work_step is read from the top-level
        // reply. Each one is applied only when it is positive, so 0 leaves User's current value as
        // it is.
        if (work != null) {

            int work_id = Convert.ToInt32(work["work_id"]);
            int work_step = Convert.ToInt32(ListUser["work_step"]);
            if (work_id > 0) User.SetCurrentWork(work_id);
            if (work_step > 0) User.SetCurrentWorkStep(work_step);
        }

        // Replaces the stored furniture only when the reply has entries; null or empty keeps the
        // previous list.
        if (stored_furniture != null && stored_furniture.Count > 0) {
            List<int> furniture = new List<int>();
            for (int i = 0; i < stored_furniture.Count; i++) {
                furniture.Add(Convert.ToInt32(stored_furniture[i]));
            }

            User.SetStoredFurniture(furniture);
        }



        // The appearance set and the bought items follow the same rule (replaced only when
        // non-empty) but have no null check.
        if (appareance_set.Count > 0) {
            List<int> appareanceSet = new List<int>();
            for (int i = 0; i < appareance_set.Count; i++) {
                appareanceSet.Add(Convert.ToInt32(appareance_set[i]));             
            }
            User.SetAppareanceSet(appareanceSet);
        }
               
        if (bought_items.Count > 0) {
            List<int> boughtItems = new List<int>();
            for (int i = 0; i < bought_items.Count; i++) {
                boughtItems.Add(Convert.ToInt32(bought_items[i]));
            }
            User.SetBoughtItems(boughtItems);
        }   
            
        // The blocked list is cleared and refilled in place only when the reply has entries; an
        // empty reply keeps the old entries.
        if (blocked_users.Count > 0) {
            User.GetBlockedList().Clear();
            for (int i = 0; i < blocked_users.Count; i++) {
                User.GetBlockedList().Add(Convert.ToInt32( blocked_users[i]));
            }
        }

        // Friend ids are appended to the existing list without clearing it first, so every id in
        // the reply is added even if it is already present.
        foreach (object friend in (IList) ListUser["friends"]) User.GetFriendList().Add(Convert.ToInt32(friend));

        string nickname = (string) ListUser["nickname"];
        User.SetPlayerName(nickname);

        // The raw integer is cast straight to Gender, with no range check.
        int gender = Convert.ToInt32(ListUser["gender"]);
        User.SetGender((Gender) gender);

        // A negative checkpoint means the tutorial is finished: -1 marks it finished, while 3
        // leaves it unfinished, and OnActivitiesEnded later resumes the tutorial at checkpoint 3.
        int tutCheckpoint = Convert.ToInt32(ListUser["tutorial_checkpoint"]);
        User.SetTutorialCheckpoint(tutCheckpoint);
        User.SetTutorialFinished(tutCheckpoint < 0 ? true : false);

        string onfire_due_time = (string) ListUser["on_fire_due_time"];
        // An empty string gives a UTC time 300 seconds in the past, so the timer counts as already
        // expired. For example, at 12:00:00 UTC it gives 11:55:00. Any other value is parsed and
        // converted to UTC.
        DateTime onfireDueTime = DateTime.Now.ToUniversalTime().AddSeconds(-300);
        if (onfire_due_time != string.Empty ) onfireDueTime = DateTime.Parse(onfire_due_time).ToUniversalTime();
        User.SetOnFireDueTime(onfireDueTime);

        string moving_due_time = (string) ListUser["moving_due_time"];
        // Same fallback, but one hour (3600 seconds) in the past.
        DateTime movingDueTime = DateTime.Now.ToUniversalTime().AddSeconds(-3600);
        if (moving_due_time != string.Empty ) movingDueTime = DateTime.Parse(moving_due_time).ToUniversalTime();
        User.SetMovingDueTime(movingDueTime);

        string work_due_time = (string)ListUser["work_due_time"];
        // Same one-hour-past fallback, for the work timer.
        DateTime workDueTime = DateTime.Now.ToUniversalTime().AddSeconds(-3600);
        if (work_due_time != string.Empty ) workDueTime = DateTime.Parse(work_due_time).ToUniversalTime();
        User.SetWorkDueTime(workDueTime);

        User.SetCoins(Convert.ToInt32(ListUser["coins"]));
        User.SetNotes(Convert.ToInt32(ListUser["notes"]));
        User.SetHouseToMove((string) ListUser["house_to_move"]);

        // Continues the chain: dictionary, then OnDictionaryEnded, then activities, then
        // OnActivitiesEnded.
        Singleton<DictionaryManager>.Instance.RequestDictionary(OnDictionaryEnded);
    }
       
    /// <summary>
    /// Clears loading and shows the same alert as a failed LTM login.
    /// </summary>
    void OnLoginFailed(int errorcode, string error)
    {
        Utils.setLoading(false);
        alertLabel.text = Localization.instance.Get("Login_Alert_Incorrect_Login");
        alertPanel.SetActive(true);
    }

    void OnDictionaryEnded()
    {
        Singleton<ActivityManager>.Instance.RequestActivityList(OnActivitiesEnded);
    }

    /// <summary>
    /// Final step of the login chain, choosing the scene from loginMode. Any other loginMode value
    /// loads nothing.
    /// </summary>
    void OnActivitiesEnded()
    {
        switch(loginMode) {

            case 0: // normal login

                // In a normal login, a null or empty player name or a negative gender index sends
                // the player to the Mission scene with mission -1. Otherwise an unfinished
                // tutorial resumes at its saved checkpoint, and a finished one loads House.
                if (User.GetPlayerName() == null || User.GetPlayerName() == string.Empty || User.GetGenderIndex() < 0) {
                    User.SetMissionID(-1);
                    Application.LoadLevel("Mission");
                
                } else if (! User.IsTutorialFinished()) {

                    Singleton<TutorialManager>.Instance.BeginTutorial(User.GetTutorialCheckpoint());
                
                } else {
                
                    Application.LoadLevel("House");
                }

                break;

            case 1: // mission editor login

                // The editor modes load their scene straight away, without the name or tutorial
                // checks.
                Application.LoadLevel("MissionEditor");

                break;

            case 2: // scene editor login

                Application.LoadLevel("SceneEditor");

                break;

        }
    }       

    /// <summary>
    /// Opens the recovery panel with the login name already filled in.
    /// </summary>
    public void OnRequestRecoverPressed()
    {
        alertPanel.SetActive(false);
        messagePanel.SetActive(false);
        loginPanel.SetActive(false);
        registerPanel.SetActive(false);

        recoverInput.value = nameInput.value;

        recoverPanel.SetActive(true);
    }

    public void OnRecoverPressed()
    {
        // An empty field shows an alert. Otherwise the reset request is sent with no loading
        // indicator, and the result arrives in OnRecoverSuccess or OnRecoverFailed.
        if (recoverInput.value.Length == 0) {

            alertLabel.text = Localization.instance.Get("Login_Alert_Name_Or_Email_Empty");
            alertPanel.SetActive(true);

        } else {

            Server.LTMResetUserPasword(recoverInput.value);
        }
    }

    /// <summary>
    /// Returns to the login panel and shows the recovery success message there.
    /// </summary>
    void OnRecoverSuccess(string result)
    {
        alertPanel.SetActive(false);
        recoverPanel.SetActive(false);
        registerPanel.SetActive(false);
        loginPanel.SetActive(true);

        messageLabel.text = Localization.instance.Get("Login_Message_Recover_Success");
        messagePanel.SetActive(true);
    }
        
    /// <summary>
    /// Leaves the recovery panel open and shows the error alert over it.
    /// </summary>
    void OnRecoverFailed(int errorcode, string result)
    {
        alertLabel.text = Localization.instance.Get("Login_Alert_Recover_Error");
        alertPanel.SetActive(true);
    }

    /// <summary>
    /// Hides everything except the login panel.
    /// </summary>
    public void OnBackPressed()
    {
        alertPanel.SetActive(false);
        messagePanel.SetActive(false);
        recoverPanel.SetActive(false);
        registerPanel.SetActive(false);
        loginPanel.SetActive(true);
    }

    /// <summary>
    /// Linked to every input's change event, so any edit hides a stale alert or message.
    /// </summary>
    public void OnInput()
    {
        alertPanel.SetActive(false);
        messagePanel.SetActive(false);
    }
}
