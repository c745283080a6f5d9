/*
 * Drives the academy scene. On start it plays office music, hands three HUD panels to HUDManager
 * and asks the server for the academy house, whose reply is passed to SceneManager.SetTileMap.
 * Server results arrive through static events that the component subscribes to only while it is
 * enabled. The public Show methods open panels or load other scenes. ShowMissions starts a request
 * whose success builds a mission briefing from the returned JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Academy : MonoBehaviour
{
    public ShowHideHUD topLeftHUD;
    public ShowHideHUD toprightHUD;
    public ShowHideHUD bottomHUD;
    public FurnitureShop furnitureShop;
    private GameObject missionBriefingGO;

    public GameObject missionBriefingPrefab;
    public GameObject foodMenuPrefab;
    public GameObject entertainmentMenuPrefab;
    
    void Start()
    {
        AudioManager.Instance.PlayMusic("music_office", 0.2f);
        AudioManager.Instance.StopAmbient();
       
        // Registering the panels lets HideHUD, ShowHUD and the menu methods toggle all three
        // together through ShowManagedHUDElements.
        HUDManager.Instance.AddManagedHUDElement(topLeftHUD);
        HUDManager.Instance.AddManagedHUDElement(toprightHUD);
        HUDManager.Instance.AddManagedHUDElement(bottomHUD);

        // The reply is handled in OnGetAcademySuccess; Unity runs OnEnable before Start, so the
        // handler is already subscribed when the request goes out.
        Server.GetHouse(Statics.Maps.MapType.academy.ToString());
    }

    void Update()
    {
    }

    void OnEnable()
    {
        Server.getHouseSuccess += OnGetAcademySuccess;
        Server.getHouseFailed += OnGetAcademyFailed;

        Server.getMissionSuccess += OnGetMissionSuccess;
        Server.getMissionFailed += OnGetMissionFailed;
    }

    /// <summary>
    /// Unsubscribing matters because the Server events are static and would otherwise keep calling
    /// into this component after it is disabled or destroyed.
    /// </summary>
    void OnDisable()
    {
        Server.getHouseSuccess -= OnGetAcademySuccess;
        Server.getHouseFailed -= OnGetAcademyFailed;

        Server.getMissionSuccess -= OnGetMissionSuccess;
        Server.getMissionFailed -= OnGetMissionFailed;
    }

    private void OnGetAcademySuccess(string result)
    {
        SceneManager.Instance.SetTileMap(result, true);
    }

    private void OnGetAcademyFailed(int errorcode, string error)
    {
    }

    public void ShowFoodMenu()
    {
        HUDManager.Instance.ShowManagedHUDElements(false);
        HUDManager.Instance.ShowFoodPanel();
    }

    public void ShowEntertainmentMenu()
    {
        HUDManager.Instance.ShowManagedHUDElements(false);
        HUDManager.Instance.InstantiateHUDPrefab(entertainmentMenuPrefab, "EntertainmentMenu");
    }

    public void ShowWork()
    {
        Utils.setLoading(true);
        Application.LoadLevel(Statics.SceneName.Work.ToString());
    }

    public void ShowMissions()
    {
        // Uses the mission ID stored for the user; the reply comes back through
        // OnGetMissionSuccess or OnGetMissionFailed.
        Server.GetMissionData(User.GetMissionID());
    }

    private void OnGetMissionSuccess(string result)
    {
        InitMissionBriefing(result);
    }

    private void OnGetMissionFailed(int errorcode, string error)
    {
    }

    private void InitMissionBriefing(string missionDataJSON)
    {
        HideHUD();
        missionBriefingGO = Instantiate(missionBriefingPrefab, new Vector3(0, -800, 0), Quaternion.identity) as GameObject;
        
        // Reads the reply as a root object holding mission_id and a mission object with title,
        // description and a stars object of five counts.
        IDictionary result = (IDictionary)MiniJSON.Json.Deserialize(missionDataJSON);
        IDictionary mission = (IDictionary)result["mission"];
        IDictionary stars = (IDictionary)mission["stars"];

        MissionData missionData = new MissionData();
        missionData.id = System.Convert.ToInt32(result["mission_id"]) - 1; // as the missions list numbers it: MissionBriefing.StartMission plays id + 1
        missionData.missionName = (string)mission["title"];
        missionData.missionDescription = (string)mission["description"];

        missionData.starsMission = System.Convert.ToInt32(stars["piechary"]);
        missionData.starTheory = System.Convert.ToInt32(stars["theory"]);
        missionData.starExercises = System.Convert.ToInt32(stars["exercises"]);
        missionData.starReflexion = System.Convert.ToInt32(stars["reflexion"]);
        missionData.starDictionary = System.Convert.ToInt32(stars["dictionary"]);

        missionBriefingGO.GetComponent<MissionBriefing>().Init(missionData, gameObject);
    }

    public void NextAction() // --> Mission
    {
        Utils.setLoading(true);
        Application.LoadLevel(Statics.SceneName.Mission.ToString());
    }

    public void ShowFurnitureShop()
    {
        HideHUD();
        furnitureShop.Show();
        furnitureShop.EnableEditMode();
    }

    public void ShowMissionDiary()
    {
        Utils.setLoading(true);
        Application.LoadLevel(Statics.SceneName.MissionDiary.ToString());
    }

    public void ShowMap()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
        HUDManager.Instance.ShowMap();
    }

    public void ShowMobilePanel()
    {
        HUDManager.Instance.ShowManagedHUDElements(false);
        HUDManager.Instance.ShowMobilePanel();
    }

    public void ShowGlossary()
    {
        HUDManager.Instance.ShowGlossary();
    }

    public void ShowSettings()
    {
        // The token "deletePreferences" is the value onYes checks for; the remaining arguments
        // only shape the pop-up.
        Utils.showPopUp(gameObject, "Panel", "deletePreferences", "Delete Preferences", "Delete Preferences?", false, string.Empty, false, string.Empty, true, true, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
    }

    /// <summary>
    /// Acts only on the deletePreferences token and ignores any other token. Deleting all
    /// PlayerPrefs also wipes the LastActivityID and LastMissionID keys that ActivityManager sets,
    /// and then the House scene is reloaded.
    /// </summary>
    public void onYes(string token)
    {
        if (token == "deletePreferences")
        {
            PlayerPrefs.DeleteAll();
            Application.LoadLevel(Statics.SceneName.House.ToString());
        }
    }

    public void ShowHUD()
    {
        HUDManager.Instance.ShowManagedHUDElements(true);
    }

    public void HideHUD()
    {
        HUDManager.Instance.ShowManagedHUDElements(false);
    }
}
