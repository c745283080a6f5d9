/*
 * Lets the player write and save a reflection for a mission. Initialize fills the prompt label and
 * the input from the mission, and OnEnable and OnDisable send learning statements and hook or
 * unhook the server's mission-progress events. Saving copies the input into the mission, posts it,
 * and shows a popup with the result.
 */
using UnityEngine;

public class MissionDiaryHUDTabReflection : MissionDiaryHUDTab {
	
	public UIInput reflectionInput;
	
	public UILabel reflectionLabel;
	
	public MissionDiaryHUDTabReflection() {
	}
	
	public override void Clear()
	{
	}
	
	public override void Initialize(MissionDiaryHUDTabMission tabMission, ActivityMission mission, int index)
	{
		// Clear is empty here, so calling it only keeps the same sequence as the other tabs.
		Clear();
		this.tabMission = tabMission;
		this.mission = mission;
		this.index = index;
		
		reflectionLabel.text = Localization.instance.Get("Mission_Diary_Reflection_Write_Here");
		// The input starts from the stored reflection, so reopening the tab shows the last saved
		// or typed text.
		reflectionInput.value = mission.reflection;
	}
	
	public void OnEnable()
	{
		// This reads mission, so Initialize must have run before the component is first enabled.
		Server.LTMpostTincanStatements(mission.activityId, Server.TIN_CAN_STATEMENT_TYPE.REFLECTION, Server.TIN_CAN_VERB_TYPE.ATTEMPTED);
		Server.LTMpostTincanStatements(mission.activityId, Server.TIN_CAN_STATEMENT_TYPE.REFLECTION, Server.TIN_CAN_VERB_TYPE.ACTION);
		
		// These handlers are removed again in OnDisable, so a hidden tab shows no popups and
		// repeated enabling does not stack duplicate handlers.
		Server.postMissionProgressSuccess += OnSaveSuccess;
		Server.postMissionProgressFailed += OnSaveFailed;
	}
	
	public void OnDisable()
	{
		Server.LTMpostTincanStatements(mission.activityId, Server.TIN_CAN_STATEMENT_TYPE.REFLECTION, Server.TIN_CAN_VERB_TYPE.TERMINATED);

		Server.postMissionProgressSuccess -= OnSaveSuccess;
		Server.postMissionProgressFailed -= OnSaveFailed;
	}
	
	private void OnSavePressed()
	{
		// The mission is updated before the post, so it keeps the new text even if the save fails.
		mission.reflection = reflectionInput.value;
		Server.PostMissionProgress(User.GetPlayerID(), mission.activityId, mission.missionId, -1, -1, -1, mission.reflection, 0, 0, false);
	}
	
	private void OnSaveSuccess(string result)
	{
		Utils.showPopUp(null, "Panel", string.Empty, Localization.instance.Get("Mission_Diary_Reflection"), Localization.instance.Get("Mission_Diary_Reflection_Success"),
			false,string.Empty, false, string.Empty, true, false, string.Empty, string.Empty, false,true, Utils.PopUpAlign.CENTER);
	}
	
	private void OnSaveFailed(int errorCode, string errorMsg)
	{
		// The server error code is shown in parentheses after the message, e.g. code 404 gives
		// "...(404)".
		Utils.showPopUp(null, "Panel", string.Empty, Localization.instance.Get("Mission_Diary_Reflection"), Localization.instance.Get("Mission_Diary_Reflection_Failed") + "(" + errorCode + ")",
			false,string.Empty, false, string.Empty, true, false, string.Empty, string.Empty, false,true, Utils.PopUpAlign.CENTER);
	}
}
