/*
 * Opens an external voice page for the mission, using the base URL given to SetVoiceURL with the
 * mission id added as a query parameter.
 */
using UnityEngine;

public class MissionDiaryHUDTabVoice : MissionDiaryHUDTab {
	
	private string voiceURL;
	
	public MissionDiaryHUDTabVoice() {
	}
	
	public override void Clear()
	{
	}
	
	public override void Initialize(MissionDiaryHUDTabMission tabMission, ActivityMission mission, int index)
	{
		Clear();
		this.tabMission = tabMission;
		this.mission = mission;
		this.index = index;
	}
	
	public void SetVoiceURL(string url)
	{
		this.voiceURL = url;
	}
	
	private void OnVoicePressed()
	{
		// An empty or unset URL does nothing; the id is joined with "&", so the base URL already
		// carries a query string.
		if(voiceURL != null && voiceURL.Length > 0)
			Application.OpenURL(voiceURL + "&mission_id=" + mission.missionId);
	}
}
