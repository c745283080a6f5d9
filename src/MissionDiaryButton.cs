/*
 * Drives one entry row in a mission diary list. Init fills the label, works out how many stars to
 * light, records the lock state and builds the colour palette. RefreshMe then applies one of three
 * looks (locked, normal or selected) to the icon, label position, star row and colours.
 * SetSelected re-runs RefreshMe with the new flag, and a click on an unlocked row hands this
 * button to the owning diary through SetCurrentMission.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionDiaryButton : MonoBehaviour 
{
    public UISprite icon;
    public UILabel missionName;
    public UISprite background;
    public GameObject starsRoot;
    public UISprite[] stars;
    
    private int starCount;
    private float normalY;
    private bool selected;
    private MissionDiary parentDiary;

    /// <summary>
    /// Maps a look name to a pair of colours: index 0 for the mission label, index 1 for the
    /// background.
    /// </summary>
    private Dictionary<string,Color32[]> ColorsPalette = new Dictionary<string, Color32[]>();

    private MissionData missionData;

    private bool locked = true;
    private float lockedOffsetY = -26;
    private string lockedIconName = "hud_dictionary_entry_icon_locked";
    private Color32 LockedIconColor = new Color32(141,133,72,255);

    public void Init(MissionData missionData, bool isLocked, MissionDiary parentDiary)
    {
        this.missionData = missionData;
        this.missionName.text = missionData.missionName; 
        
        // Missions with an id below the user's current mission id minus one get full mission
        // stars; with a current id of 5, ids 0 to 3 get 3.
        if(missionData.id < User.GetMissionID()-1)
            missionData.starsMission = 3;

        // The lit star count is the sum of all five scores, so 3 + 1 + 0 + 1 + 0 lights the first
        // five stars.
        this.starCount = missionData.starsMission + missionData.starDictionary + missionData.starExercises + missionData.starReflexion + missionData.starTheory;
        this.normalY = this.missionName.transform.localPosition.y;
        for (int i = 0; i < this.stars.Length; i++)
        {
            if (i < this.starCount)
            {
                // Swapping the suffix keeps each sprite's base name, and a name already carrying
                // the wanted suffix stays as it is.
                this.stars[i].spriteName = stars[i].spriteName.Replace("_off", "_on");
            }
            else
            {
                this.stars[i].spriteName = stars[i].spriteName.Replace("_on", "_off");
            }
            stars[i].MakePixelPerfect();
        }
        this.SetLocked(isLocked);
        // RefreshMe indexes the palette by key, so the palette has to be filled before the
        // RefreshMe call below.
        SetColorDictionary();

        this.parentDiary = parentDiary;
        this.RefreshMe();
        Debug.Log("ISLOCKED: " + locked);
    }
    
    public MissionData GetMissionData()
    {
        return this.missionData;
    }
    
    private void SetColorDictionary()
    {
        // The count check fills the palette once, so a repeated Init does not add a duplicate key.
        if (ColorsPalette.Count < 1)
        {
            // normal
            Color32 missionName_normal  = new Color32(108,105,86,255);
            Color32 background_normal   = new Color32(212,207,173,255);
            ColorsPalette.Add("normal", new Color32[] { missionName_normal, background_normal});
            
            // selected
            Color32 missionName_selected  = new Color32(255,255,255,255);
            Color32 background_selected   = new Color32(108,105,86,255);
            ColorsPalette.Add("selected", new Color32[] { missionName_selected, background_selected});
            
            // Locked
            Color32 missionName_locked  = new Color32(180,172,110, 255);
            // The alpha of zero makes the background invisible for locked rows.
            Color32 background_locked   = new Color32(255,255,255,0);
            ColorsPalette.Add("locked", new Color32[]{missionName_locked, background_locked});
        }
    }
    
    private bool GetLocked()
    {
        return this.locked;
    }

    private int GetStarCount()
    {
        return this.starCount;
    }

    private void SetLocked(bool locked)
    {
        this.locked = locked;
    }

    public void SetSelected(bool value)
    {
        this.selected = value;
        this.RefreshMe();
    }
    
    public void RefreshMe()
    {
        // Locked rows sit lockedOffsetY (-26) below the label height that Init recorded.
        float labelPosY = this.normalY;
        bool  areStarsVisible = true; 
        icon.color = Color.white;
       
        string type = "normal";
        if (this.locked)
        {
            type = "locked";
            this.icon.spriteName = this.lockedIconName;
            this.icon.color = LockedIconColor;
            this.icon.MakePixelPerfect();
            labelPosY += this.lockedOffsetY;
            areStarsVisible = false;
        }

        NGUITools.SetActive(this.starsRoot, areStarsVisible);
        this.missionName.transform.localPosition = new Vector3(this.missionName.transform.localPosition.x, labelPosY,this.missionName.transform.localPosition.z);
        // Selection replaces only the colour set; a locked row still keeps its locked icon,
        // lowered label and hidden stars.
        if (this.selected)
            type = "selected";

        this.missionName.color = ColorsPalette[type][0];
        this.background.color = ColorsPalette[type][1];
    }

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnClick()
    {
        // Locked rows ignore clicks, so the diary never receives them as the current mission.
        if(this.locked)
            return;

        this.parentDiary.SetCurrentMission(this);
        
    }
}
