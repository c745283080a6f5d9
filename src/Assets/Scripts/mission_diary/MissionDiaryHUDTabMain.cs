/*
 * Fills the mission summary tab with the icon sprite, the mission star pairs, a progress bar from
 * the mission's max checkpoint and the description labels, then resets the table layout and scroll
 * position. The play handler records the mission's IDs on User and loads the Mission scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionDiaryHUDTabMain : MissionDiaryHUDTab
{
	public UILabel missionDescriptionLabel;
	public UILabel objectivesDescriptionLabel;
	public UILabel functionalContentsDescriptionLabel;
	public UILabel gramaticalContentsDescriptionLabel;
	public UILabel lexicalContentsDescriptionLabel;
	public UISprite icon;
	public List<GameObject> starList;
	public ProgressBar progressBar;
	public UITable table;
	public UIScrollBar scrollBar;

	public override void Clear()
	{
	}
	
	public override void Initialize(MissionDiaryHUDTabMission tabMission, ActivityMission mission, int index)
	{
		Clear();
		this.tabMission = tabMission;
		this.mission = mission;
		this.index = index;
		
		// Icon
		if(mission.icon == "clothingstore")
		{
			// We don't have equivalence between icons and sprites and there are only a few cases
			icon.spriteName = "mission_icon_shop";
		}
		else if(mission.icon == "friendhouse")
		{
			// We don't have equivalence between icons and sprites and there are only a few cases
			icon.spriteName = "mission_icon_casaanfitriona";
		}
		else
		{
			// Other icon values map by prefix, so the sprite name is "mission_icon_" followed by
			// the icon value.
			icon.spriteName = "mission_icon_" + mission.icon;
		}
		icon.color = Color.white;
		
		// Stars
		for (int i = 0; i < starList.Count; i += 2)
		{
			// Same pairing as the exercise stars. With missionStars = 2 and six entries, entries
			// 1, 3 and 4 are turned on and entries 0, 2 and 5 are turned off.
			if ((i + 2) / 2 <= mission.missionStars)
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
		
		// Progress bar
		progressBar.SetPercentage(Mathf.Clamp(mission.max_checkpoint / 100f, 0f, 1f));
		
		// Descriptions
		missionDescriptionLabel.text = mission.description;
		// Empty fields show a dash. These strings must not be null, because their Length is read.
		objectivesDescriptionLabel.text = mission.objectives.Length == 0 ? "-" : mission.objectives;
		functionalContentsDescriptionLabel.text = mission.functionalContent.Length == 0 ? "-" : mission.functionalContent;
		gramaticalContentsDescriptionLabel.text = mission.grammarContent.Length == 0 ? "-" : mission.grammarContent;
		lexicalContentsDescriptionLabel.text = mission.lexicalContent.Length == 0 ? "-" : mission.lexicalContent;
		
		// Reposition and reset scrollbar
		table.hideInactive = false;
		table.repositionNow = true;
		// The value goes to 1 and then to 0, so the final assignment is a change even when the bar
		// already sat at 0.
		scrollBar.value = 1.0f;
		scrollBar.value = 0.0f;
	}	
	
	#region Events
	
	/// <summary>
	/// Stores the activity and mission IDs on User before loading the Mission scene, which replaces
	/// the current scene.
	/// </summary>
	void OnPlayMissionPressed()
	{
		User.SetActivityID(mission.activityId);
		User.SetMissionID(mission.missionId);
		
		Application.LoadLevel("Mission");
	}
	
	#endregion
}
