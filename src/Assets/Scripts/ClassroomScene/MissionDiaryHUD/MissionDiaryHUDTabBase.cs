/*
 * Drives the main mission diary page: level, overall progress, total stars, a paged grid of
 * mission selectors and three activity buttons. Awake puts every activity button in its disabled
 * look. Initialize then fills the header, rebuilds the grid from ActivityManager's mission list
 * and asks the server for LMS data. The reply arrives through the Server events subscribed in
 * OnEnable and may switch the voice and e-learning buttons on. Selector taps come back through
 * ShowMission, which hides this page and opens the mission tab, and UpdateMission refreshes one
 * selector's stars by index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MissionDiaryHUDTabBase : MonoBehaviour
{
    public GameObject missionTab;
    public GameObject rewardTab;
    public UILabel levelCounterLabel;
    public ProgressBar levelProgressBar;
    public List<UILabel> starCounterLabelList;
    public GameObject socialActivityNewIcon;
    public GameObject voiceActivityNewIcon;
    public GameObject eleActivityNewIcon;
    public GameObject socialActivityIconActive;
    public GameObject voiceActivityIconActive;
    public GameObject eleActivityIconActive;
    public GameObject socialActivityIconInactive;
    public GameObject voiceActivityIconInactive;
    public GameObject eleActivityIconInactive;
    public UILabel socialActivityTitle;
    public UILabel socialActivityDate;
    public UILabel voiceActivityTitle;
    public UILabel eleActivityTitle;
    public GameObject socialActivityButton;
    public GameObject voiceActivityButton;
    public GameObject eleActivityButton;
    public UILabel elerningSubtitle;
    /// <summary>
    /// Set only by SetEleActivityButton from the LMS reply, and opened by OnAccessPressed.
    /// </summary>
    private string eletecaUrl;
    /// <summary>
    /// Set by SetVoiceActivityButton; it is string.Empty when the reply has no voice URL, and
    /// OnVoiceActivityAccess opens it.
    /// </summary>
    private string voiceActivityURL;
    public UIGrid missionGrid;
    public UnityEngine.Object missionSelectorPrefab;
    /// <summary>
    /// Holds real missions first, in ActivityMissionList order, then padding selectors. A mission's
    /// list index therefore equals its selector index, which UpdateMission relies on.
    /// </summary>
    private List<MissionDiaryHUDMissionSelector> missionList;
	private int selectedMission;

    void Awake()
    {
        // The date label comes from GetFirstSocial(false), while SetSocialActivity later decides
        // the button state from GetFirstSocial(true).
        ActivitySocial currentActivitySocial = ActivityManager.Instance.GetFirstSocial(false);
        if (currentActivitySocial == null)
        {
            socialActivityDate.text = string.Empty;
        }
        else
        {
            socialActivityDate.text = Utils.GetDateFromStartToEnd(currentActivitySocial.startTime, currentActivitySocial.endTime);
        }
        // All three activity buttons start disabled: the collider is off so taps are ignored, the
        // colour tint is off, and the sprite and labels are greyed. SetSocialActivity and the LMS
        // reply switch them on later.
        socialActivityNewIcon.SetActive(false);
        socialActivityIconActive.SetActive(false);
        socialActivityIconInactive.SetActive(true);
        socialActivityButton.GetComponent<UIButtonColor>().enabled = false;        
        socialActivityButton.GetComponent<BoxCollider>().enabled = false;
        socialActivityButton.GetComponent<UISprite>().color = new Color32(213, 209, 174, 255);
        socialActivityTitle.color = new Color32(159, 153, 133, 255);
        socialActivityDate.color = socialActivityTitle.color;
        eleActivityNewIcon.SetActive(false);
        eleActivityIconActive.SetActive(false);
        eleActivityIconInactive.SetActive(true);
        eleActivityButton.GetComponent<UIButtonColor>().enabled = false;
        eleActivityButton.GetComponent<BoxCollider>().enabled = false;
        eleActivityButton.GetComponent<UISprite>().color = new Color32(213, 209, 174, 255);
        eleActivityTitle.color = new Color32(159, 153, 133, 255);
        elerningSubtitle.color = new Color32(159, 153, 133, 255);
        voiceActivityNewIcon.SetActive(false);
        voiceActivityIconActive.SetActive(false);
        voiceActivityIconInactive.SetActive(true);
        voiceActivityButton.GetComponent<UIButtonColor>().enabled = false;
        voiceActivityButton.GetComponent<BoxCollider>().enabled = false;
        voiceActivityButton.GetComponent<UISprite>().color = new Color32(213, 209, 174, 255);
        voiceActivityTitle.color = new Color32(159, 153, 133, 255);
    }
		
	public void Clear()
	{
	}
	
	public void Initialize()
	{
		Clear();
        levelCounterLabel.text = User.GetLevel();
        // The float casts avoid integer division. For example, 3 completed of 12 gives 0.25, where
        // int division would give 0.
        levelProgressBar.SetPercentage(((float)ActivityManager.Instance.CompletedMissions / (float)ActivityManager.Instance.ActivityMissionList.Count));
        SetTotalStars();
        SetSocialActivity();
		SetMissionList();
		// This is the last step. The reply is handled later by OnGetDataSuccess or
		// OnGetDataFailed, which are subscribed only while this object is enabled.
		Server.LTMGetUserLMSData(User.GetPlayerID(), User.GetCourseID());
	}
	
	private void InitMissionList()
	{
		// The first call only creates the list. Later calls tear down the previous grid first.
		if (missionList == null)
		{
			missionList = new List<MissionDiaryHUDMissionSelector>();
		}
		else
		{
			while (missionGrid.transform.childCount > 0)
			{
				// DestroyImmediate is needed because it removes the child at once, so childCount
				// drops. With a deferred Destroy, childCount would not change within the frame and
				// the loop would not end.
				DestroyImmediate(missionGrid.transform.GetChild(0).gameObject);
			}
			missionList.Clear();
            // Laying out the empty grid lets the grid and the page scroller drop the old layout
            // before new selectors are added.
            missionGrid.Reposition();
            missionGrid.GetComponent<PageScrollView>().RefreshMe();
        }
	}
	
	private void SetMissionList()
	{
		InitMissionList();
		
        int dailyMissionNumber = ActivityManager.Instance.ActivityMissionList.Count;
		bool selected = false;
        bool selectedAssigned = false;
        for (int i = 0; i < dailyMissionNumber; i++)
		{
            // Only the first uncompleted mission in list order is marked selected; every other
            // mission gets false.
            if (!selectedAssigned && !ActivityManager.Instance.ActivityMissionList[i].completed)
            {
                selectedAssigned = true;
                selected = true;
            }
            else
            {
                selected = false;
            }
            // Each page holds 8 cells in 2 columns, so column = 2 × page + i % 2 (here (i % 8) % 2
            // equals i % 2). For example, i = 9 is on page 1, in column 2 + 1 = 3.
            int columnNumber = ((2 * (i / 8)) + (i%8) % 2);
            GameObject missionSelectorGameObject = Instantiate(missionSelectorPrefab) as GameObject;
            // The zero-padded column comes first in the name, so name order groups selectors by
            // column and then by index, e.g. "003Mission009".
            missionSelectorGameObject.name = columnNumber.ToString("000") + "Mission" + i.ToString("000");
            missionSelectorGameObject.GetComponent<MissionDiaryHUDMissionSelector>().Initialize(this, ActivityManager.Instance.ActivityMissionList[i], i, selected, columnNumber);
            missionSelectorGameObject.transform.parent = missionGrid.transform;
            missionSelectorGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            missionList.Add(missionSelectorGameObject.GetComponent<MissionDiaryHUDMissionSelector>());
		}
        // Rounds the grid up to whole pages of 8. For example, 11 missions make 16 cells with 5
        // padding selectors, and 0 missions make no cells.
        int totalMissionNumber = Mathf.CeilToInt((dailyMissionNumber / 8f)) * 8;
        int hiddenMissionNumber = totalMissionNumber - dailyMissionNumber;
        for (int i = 0; i < hiddenMissionNumber; i++)
        {
            int columnNumber = ((2 * ((dailyMissionNumber + i) / 8)) + ((dailyMissionNumber + i) % 8) % 2);
            GameObject missionSelectorGameObject = Instantiate(missionSelectorPrefab) as GameObject;
            missionSelectorGameObject.name = columnNumber.ToString("000") + "Mission" + (dailyMissionNumber + i).ToString("000");
            // Padding selectors get a null mission, so their Initialize returns at once and leaves
            // the prefab's default content.
            missionSelectorGameObject.GetComponent<MissionDiaryHUDMissionSelector>().Initialize(this, null, (dailyMissionNumber + i), false, columnNumber);
            missionSelectorGameObject.transform.parent = missionGrid.transform;
            // Zero scale keeps each padding cell as a grid slot while hiding it.
            missionSelectorGameObject.transform.localScale = new Vector3(0f, 0f, 0f);
            missionList.Add(missionSelectorGameObject.GetComponent<MissionDiaryHUDMissionSelector>());
        }
        // Inactive children also take grid slots. The grid is then laid out and the page scroller
        // recomputes its pages.
        missionGrid.hideInactive = false;
        missionGrid.Reposition();
        missionGrid.GetComponent<PageScrollView>().RefreshMe();
    }

    public void ShowMission(ActivityMission mission, int index)
    {
        // Hiding this page runs OnDisable, so LMS replies are not handled while the mission tab is
        // open.
        this.gameObject.SetActive(false);
        missionTab.GetComponent<MissionDiaryHUDTabMission>().Initialize(this, mission, index);
        missionTab.SetActive(true);
    }

    private void SetTotalStars()
    {
        int totalStarNumber = 0;
        for (int i = 0; i < ActivityManager.Instance.ActivityMissionList.Count; i = i + 1)
        {
            totalStarNumber = totalStarNumber + ActivityManager.Instance.ActivityMissionList[i].GetTotalStars();
        }
        // Formatting to three digits gives one character per label. For example, 47 stars becomes
        // "047", shown as 0, 4 and 7.
        string totalStars = totalStarNumber.ToString("000");
        starCounterLabelList[0].text = "" + totalStars[0];
        starCounterLabelList[1].text = "" + totalStars[1];
        starCounterLabelList[2].text = "" + totalStars[2];
    }

    private void SetSocialActivity()
    {
        ActivitySocial currentActivitySocial = ActivityManager.Instance.GetFirstSocial(true);
        if (currentActivitySocial != null)
        {
            // The new-item icon shows only while the current social activity is not completed.
            socialActivityNewIcon.SetActive(!currentActivitySocial.completed);
            socialActivityIconActive.SetActive(true);
            socialActivityIconInactive.SetActive(false);
            socialActivityButton.GetComponent<UIButtonColor>().enabled = true;
            socialActivityButton.GetComponent<BoxCollider>().enabled = true;
            socialActivityButton.GetComponent<UISprite>().color = new Color32(42, 158, 166, 255);
            socialActivityTitle.color = Color.white;
            socialActivityDate.color = socialActivityTitle.color;
        }
        else
        {
            socialActivityNewIcon.SetActive(false);
            socialActivityIconActive.SetActive(false);
            socialActivityIconInactive.SetActive(true);
            socialActivityButton.GetComponent<UIButtonColor>().enabled = false;
            socialActivityButton.GetComponent<BoxCollider>().enabled = false;
            socialActivityButton.GetComponent<UISprite>().color = new Color32(213, 209, 174, 255);
            socialActivityTitle.color = new Color32(159, 153, 133, 255);
            socialActivityDate.color = socialActivityTitle.color;
        }
    }
	
	public void UpdateMission(int index)
	{
		// Out-of-range indexes are ignored. The method needs Initialize to have built missionList
		// first.
		if (index < missionList.Count)
		{
			missionList[index].UpdateMissionSelector();
		}
	}
	

    void OnGiftsPressed()
    {
        // Same hand-over pattern as ShowMission: hide this page, initialize the reward tab with
        // this page, then show it.
        this.gameObject.SetActive(false);
        rewardTab.GetComponent<MissionDiaryHUDTabReward>().Initialize(this);
        rewardTab.SetActive(true);
    }

    private void OnBuyCoursePressed()
    {
        AudioManager.Instance.PlayFX("fx_coin", 0.8f);
        GameObject buyCoursePanel = GameObject.Find("BuyCoursePanel");
        // If a panel with this name already exists, nothing new is created, so repeated taps open
        // only one panel.
        if (buyCoursePanel != null)
        {
            return;
        }
        buyCoursePanel = (GameObject)Instantiate(Resources.Load("Prefabs/Money/BuyCoursePanel"));
        // The name must match the Find above for the duplicate check to work on the next tap.
        buyCoursePanel.name = "BuyCoursePanel";
        buyCoursePanel.transform.parent = GameObject.Find("Panel").transform;
        // After reparenting, position and scale are reset so the panel sits at the parent's origin
        // at unit scale.
        buyCoursePanel.transform.localPosition = Vector3.zero;
        buyCoursePanel.transform.localScale = Vector3.one;
        NGUITools.AdjustDepth(buyCoursePanel, 500);
    }

    private void OnAccessPressed()
    {
        Application.OpenURL(eletecaUrl);
    }

    private void OnSeeInfoPressed()
    {
        Application.LoadLevel("SocialActivity");
    }

    void OnEnable()
    {
        // Subscribing in OnEnable and unsubscribing in OnDisable keeps one handler per event and
        // stops replies from reaching a hidden page.
        Server.LTMGetLMSDataSuccess += OnGetDataSuccess;
        Server.LTMGetLMSDataFailed += OnGetDataFailed;
    }

    void OnDisable()
    {
        Server.LTMGetLMSDataSuccess -= OnGetDataSuccess;
        Server.LTMGetLMSDataFailed -= OnGetDataFailed;
    }

    private void OnGetDataSuccess(string result)
    {
        if (missionTab == null)
        {
            return;
        }
        // MiniJSON yields a string-keyed dictionary. A missing key reads as null through the
        // non-generic indexer, so the score becomes 0 and the matching URL null, which leaves that
        // button disabled.
        IDictionary resultDictionary = (IDictionary)MiniJSON.Json.Deserialize(result);
        // Convert.ToSingle accepts whichever numeric type the parser produced for the score.
        float lmsScore = Convert.ToSingle(resultDictionary["lmsscore"]);
        string url_lmswork = (string)resultDictionary["url_lmswork"];
        string url_lmsvoice = (string)resultDictionary["url_lmsvoice"];
        SetVoiceActivityButton(url_lmsvoice);
        SetEleActivityButton(url_lmswork);
        elerningSubtitle.text = Localization.instance.Get("Mission_Diary_Elearning_Platform_Score") + " " + lmsScore;
    }

    private void SetEleActivityButton(string url)
    {
        // A null or empty URL keeps the e-learning button in its disabled look, and eletecaUrl
        // keeps its previous value.
        if (url != null && url != string.Empty)
        {
            eletecaUrl = url;
            eleActivityNewIcon.SetActive(true);
            eleActivityIconActive.SetActive(true);
            eleActivityIconInactive.SetActive(false);
            eleActivityButton.GetComponent<BoxCollider>().enabled = true;
            eleActivityButton.GetComponent<UISprite>().color = new Color32(42, 158, 166, 255);
            eleActivityTitle.color = Color.white;
            elerningSubtitle.color = new Color32(255, 255, 255, 200);
        }
        else
        {
            eleActivityNewIcon.SetActive(false);
            eleActivityIconActive.SetActive(false);
            eleActivityIconInactive.SetActive(true);
            eleActivityButton.GetComponent<UIButtonColor>().enabled = false;
            eleActivityButton.GetComponent<BoxCollider>().enabled = false;
            eleActivityButton.GetComponent<UISprite>().color = new Color32(213, 209, 174, 255);
            eleActivityTitle.color = new Color32(159, 153, 133, 255);
            elerningSubtitle.color = new Color32(159, 153, 133, 255);
        }
    }

    private void SetVoiceActivityButton(string voiceURL)
    {
        if (voiceURL != null && voiceURL != string.Empty)
        {
            voiceActivityURL = voiceURL;
            // The mission tab receives the same voice URL, or string.Empty when there is none.
            missionTab.GetComponent<MissionDiaryHUDTabMission>().SetVoiceURL(voiceURL);
            voiceActivityNewIcon.SetActive(false);
            voiceActivityIconActive.SetActive(true);
            voiceActivityIconInactive.SetActive(false);
            voiceActivityButton.GetComponent<BoxCollider>().enabled = true;
            voiceActivityButton.GetComponent<UISprite>().color = new Color32(42, 158, 166, 255);
            voiceActivityButton.GetComponent<UIButtonColor>().defaultColor = new Color32(42, 158, 166, 255);
            voiceActivityTitle.color = Color.white;
        }
        else
        {
            voiceActivityURL = string.Empty;
            missionTab.GetComponent<MissionDiaryHUDTabMission>().SetVoiceURL(string.Empty);
            voiceActivityNewIcon.SetActive(false);
            voiceActivityIconActive.SetActive(false);
            voiceActivityIconInactive.SetActive(true);
            voiceActivityButton.GetComponent<BoxCollider>().enabled = false;
            voiceActivityButton.GetComponent<UISprite>().color = new Color32(213, 209, 174, 255);
            voiceActivityButton.GetComponent<UIButtonColor>().defaultColor = new Color32(213, 209, 174, 255);
            voiceActivityTitle.color = new Color32(159, 153, 133, 255);
        }
    }

    public void OnVoiceActivityAccess()
    {
        // Opens whatever the last LMS reply stored, which is empty if the reply had no voice URL.
        Application.OpenURL(voiceActivityURL);
    }

    private void OnGetDataFailed(int errorCode, string errorDescription)
    {
        // Only logs the error, so the voice and e-learning buttons keep the disabled look set in
        // Awake.
        Debug.Log("Error " + errorCode + " getting LMS data: " + errorDescription);
    }
}
