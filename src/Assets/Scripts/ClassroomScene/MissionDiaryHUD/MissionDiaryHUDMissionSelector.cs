/*
 * Renders one mission cell of the mission diary grid and passes taps on it to the owning tab.
 * MissionDiaryHUDTabBase creates each selector and calls Initialize once. Initialize picks one of
 * three looks (locked, selected or unlocked) and fills the star, title, subtitle and date widgets.
 * UpdateMissionSelector later refreshes only the stars. Each look setter writes completed back
 * into the shared ActivityMission and sets the locked flag, which decides whether OnButtonPressed
 * forwards the tap to ShowMission.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MissionDiaryHUDMissionSelector : MonoBehaviour
{
	public GameObject background;
    public GameObject starContainer;
	public UISprite icon;
    public UISprite calendarIcon;
    public UILabel title;
	public UILabel subtitle;
	public UILabel date;
    public List<GameObject> starList;
	
	private MissionDiaryHUDTabBase tabBase;
    private ActivityMission mission;
    private int index;
    private bool locked;

    public void Initialize(MissionDiaryHUDTabBase tab, ActivityMission mission, int index,  bool selected, int column)
	{
        // Padding selectors get a null mission and stop here, so tabBase stays null and
        // OnButtonPressed ignores them.
        if (mission == null)
        {
            return;
        }

        tabBase = tab;
        this.mission = mission;
        this.index = index;
        locked = true;
        title.text = Localization.instance.Get("Mission_Diary_Mission") + " " + (index + 1);
		// Odd columns mirror the background horizontally. For example, the caller puts index 9 in
		// column 3, so that cell is flipped.
		if (column % 2 == 1)
		{
			background.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
        // A mission is locked unless it is completed or is the selected one, and it is locked
        // anyway while its start time is ahead of current UTC. For example, an uncompleted,
        // unselected mission is locked, and so is a selected mission that starts tomorrow.
        locked = (!mission.completed && !selected) || mission.startTime > System.DateTime.Now.ToUniversalTime();
        if (locked)
        {
            SetLocked();
        }
        else if (selected)
        {
            SetSelected();
        }
        else
        {
            SetUnlocked();
        }
		subtitle.text = mission.description;
        int starNumber = mission.missionStars + mission.exerciseStars + mission.dictionaryStars;
        // starList holds pairs. For pair p (0-based), (i + 2) / 2 is p + 1, so a pair shows its
        // second object once starNumber reaches p + 1. For example, with 6 objects and 2 stars,
        // pairs 1 and 2 show their second object and pair 3 shows its first.
        for (int i = 0; i < starList.Count; i = i + 2)
        {
            if ((i + 2) / 2 <= starNumber)
            {
                starList[i].SetActive(false);
                starList[i + 1].SetActive(true);
            }
            else
            {
                starList[i].SetActive(true);
                starList[i + 1].SetActive(false);
            }
        }
		date.text = Utils.GetDateFromStartToEnd(mission.startTime, mission.endTime);
        // Compare is positive once current UTC is past endTime, so an expired mission gets the red
        // calendar sprite.
        if (System.DateTime.Compare(System.DateTime.Now.ToUniversalTime(), mission.endTime) > 0)
        {
            calendarIcon.spriteName = "mission_diary_mission_selector_calendar_red";
        }
    }

    /// <summary>
    /// Recounts the stars after the mission's star fields change, using the same pair rule as
    /// Initialize. Padding selectors are skipped.
    /// </summary>
    public void UpdateMissionSelector()
    {
        if (mission == null)
        {
            return;
        }
        int starNumber = mission.missionStars + mission.exerciseStars + mission.dictionaryStars;
        for (int i = 0; i < starList.Count; i = i + 2)
        {
            if ((i + 2) / 2 <= starNumber)
            {
                starList[i].SetActive(false);
                starList[i + 1].SetActive(true);
            }
            else
            {
                starList[i].SetActive(true);
                starList[i + 1].SetActive(false);
            }
        }
    }
	
	public void SetSelected()
	{
        // Writes into the shared ActivityMission, so any later reader of completed sees false.
        mission.completed = false;
        locked = false;
        starContainer.SetActive(true);
        // Two icon values map to fixed sprite names. Any other value becomes the suffix after the
        // common sprite prefix.
        if (mission.icon.Equals("clothingstore"))
        {
            icon.spriteName = "mission_icon_shop";
        }
        else if (mission.icon.Equals("friendhouse"))
        {
            icon.spriteName = "mission_icon_casaanfitriona";
        }
        else
        {
            icon.spriteName = "mission_icon_" + mission.icon;
        }
        this.icon.color = Color.white;
		background.GetComponent<UISprite>().color = new Color(0.17f, 0.62f, 0.65f);
		UIButtonColor buttonColors = background.GetComponent<UIButtonColor>();
		buttonColors.defaultColor = new Color(0.17f, 0.62f, 0.65f);
		buttonColors.hover = new Color(0.12f, 0.5f, 0.49f);
		buttonColors.pressed = new Color(0.08f, 0.31f, 0.32f);
		// OnHover(false) applies the new default colour right away instead of waiting for a hover
		// event.
		buttonColors.OnHover(false);
		this.title.color = new Color(1f, 1f, 1f);
		this.subtitle.color = new Color(1f, 1f, 1f);
		this.date.color = new Color(1f, 1f, 1f, 0.5f);
	}
	
	public void SetUnlocked()
	{
        // Writes completed = true into the shared ActivityMission.
        mission.completed = true;
        locked = false;
        starContainer.SetActive(true);
        if (mission.icon.Equals("clothingstore"))
        {
            icon.spriteName = "mission_icon_shop";
        }
        else if (mission.icon.Equals("friendhouse"))
        {
            icon.spriteName = "mission_icon_casaanfitriona";
        }
        else
        {
            icon.spriteName = "mission_icon_" + mission.icon;
        }
        this.icon.color = Color.white;
        background.GetComponent<UISprite>().color = new Color(0.89f, 0.88f, 0.79f);
		UIButtonColor buttonColors = background.GetComponent<UIButtonColor>();
		buttonColors.defaultColor = new Color(0.89f, 0.88f, 0.79f);
		buttonColors.hover = new Color(0.7f, 0.7f, 0.67f);
		buttonColors.pressed = new Color(0.47f, 0.47f, 0.44f);
		buttonColors.OnHover(false);
		this.title.color = new Color(0.37f, 0.39f, 0.37f);
		this.subtitle.color = new Color(0.41f, 0.4f, 0.33f);
	}
	
	public void SetLocked()
	{
        mission.completed = false;
        locked = true;
        starContainer.SetActive(false);
        this.icon.spriteName = "mission_icon_lock";
		this.icon.color = new Color(0.67f, 0.64f, 0.57f);
        background.GetComponent<UISprite>().color = new Color(0.83f, 0.82f, 0.68f);
		UIButtonColor buttonColors = background.GetComponent<UIButtonColor>();
		buttonColors.defaultColor = new Color(0.83f, 0.82f, 0.68f);
		// Default, hover and pressed all use one colour, so a locked cell shows no press feedback.
		buttonColors.hover = new Color(0.83f, 0.82f, 0.68f);
		buttonColors.pressed = new Color(0.83f, 0.82f, 0.68f);
		buttonColors.OnHover(false);
		this.title.color = new Color(0.68f, 0.66f, 0.58f);
		this.subtitle.color = new Color(0.68f, 0.66f, 0.58f);
		this.date.color = new Color(this.date.color.r, this.date.color.g, this.date.color.b, 0.5f);
	}

    public void OnButtonPressed()
    {
        // Locked cells and padding cells (no tabBase or mission) do nothing when tapped.
        if (locked || tabBase == null || mission == null)
        {
            return;
        }

        tabBase.ShowMission(mission, index);
    }
}
