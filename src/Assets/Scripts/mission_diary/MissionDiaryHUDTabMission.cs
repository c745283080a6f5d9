/*
 * Controls one mission's page in the diary. It shows the title and star counters, hands the
 * mission to each sub-tab, and switches which sub-tab and which button variants are active. A
 * mission with zero mission stars is treated as locked: only the main tab is initialized, and the
 * other buttons show their locked variant. The completion calls update a counter, the mission data
 * and the server, then ask the base tab to refresh this mission by index. Each tab press handler
 * shows one sub-tab and marks its own button as selected.
 */
using UnityEngine;

public class MissionDiaryHUDTabMission : MonoBehaviour
{
	#region InEditor
	public GameObject baseTab;
	public GameObject mainTab;
	public GameObject exercisesTab;
	public GameObject dictionaryTab;
	public GameObject theoryTab;
	public GameObject reflectionTab;
	public GameObject voiceTab;
	
	/// <summary>
	/// Buttons come in normal and Selected variants, plus a Locked variant for every tab but main.
	/// Initialize and the press handlers switch between these variants with SetActive.
	/// </summary>
	public GameObject mainButton;
	public GameObject mainButtonSelected;
	public GameObject exercisesButton;
	public GameObject exercisesButtonSelected;
	public GameObject exercisesButtonLocked;
	public GameObject dictionaryButton;
	public GameObject dictionaryButtonSelected;
	public GameObject dictionaryButtonLocked;
	public GameObject theoryButton;
	public GameObject theoryButtonSelected;
	public GameObject theoryButtonLocked;
	public GameObject reflectionButton;
	public GameObject reflectionButtonSelected;
	public GameObject reflectionButtonLocked;
	public GameObject voiceButton;
	public GameObject voiceButtonSelected;
	public GameObject voiceButtonLocked;
	
	public UILabel missionTitleLabel;
	public UILabel mainStarCounterLabel;
	public UILabel exercisesStarCounterLabel;
	public UILabel dictionaryStarCounterLabel;
	#endregion
	
	/// <summary>
	/// Set by Initialize and read by CompletedExercises and CompletedDictionary, so Initialize must
	/// run before either of them.
	/// </summary>
	MissionDiaryHUDTabBase tabBase = null;
	ActivityMission mission = null;
	int index = 0;
	
	public void Clear()
	{
		
	}
	
	/// <summary>
	/// mission and index are forwarded unchanged to the sub-tabs. index also numbers the title and
	/// identifies this mission to tabBase.UpdateMission.
	/// </summary>
	public void Initialize(MissionDiaryHUDTabBase tabBase, ActivityMission mission, int index)
	{
		Clear();
		
		this.tabBase = tabBase;
		this.mission = mission;
		this.index = index;
		
		// The title shows index + 1 after the localized prefix, so index 0 reads as mission 1.
		missionTitleLabel.text = Localization.instance.Get("Mission_Diary_Mission") + " " + (index + 1);
		// The "0" format writes each star count without decimals.
		mainStarCounterLabel.text = mission.missionStars.ToString("0");
		exercisesStarCounterLabel.text = mission.exerciseStars.ToString("0");
		dictionaryStarCounterLabel.text = mission.dictionaryStars.ToString("0");
		
		// Propagate info
		mainTab.GetComponent<MissionDiaryHUDTab>().Initialize(this, mission, index);
		
		// Zero mission stars leaves the other tabs uninitialized and their buttons on the locked
		// variant. Only the main tab stays usable.
		if(mission.missionStars == 0)
		{
			// Mission not unlocked
			mainButton.SetActive(false);
			mainButtonSelected.SetActive(true);
			exercisesButton.SetActive(false);
			exercisesButtonSelected.SetActive(false);
			exercisesButtonLocked.SetActive(true);
			dictionaryButton.SetActive(false);
			dictionaryButtonSelected.SetActive(false);
			dictionaryButtonLocked.SetActive(true);
			theoryButton.SetActive(false);
			theoryButtonSelected.SetActive(false);
			theoryButtonLocked.SetActive(true);
			reflectionButton.SetActive(false);
			reflectionButtonSelected.SetActive(false);
			reflectionButtonLocked.SetActive(true);
			voiceButton.SetActive(false);
			voiceButtonSelected.SetActive(false);
			voiceButtonLocked.SetActive(true);
			mainTab.SetActive(true);
		}
		else
		{
			// Mission unlocked
			exercisesButtonLocked.SetActive(false);
			dictionaryButtonLocked.SetActive(false);
			theoryButtonLocked.SetActive(false);
			reflectionButtonLocked.SetActive(false);
			voiceButtonLocked.SetActive(false);
			
			// Propagate info
			exercisesTab.GetComponent<MissionDiaryHUDTab>().Initialize(this, mission, index);
			dictionaryTab.GetComponent<MissionDiaryHUDTab>().Initialize(this, mission, index);
			theoryTab.GetComponent<MissionDiaryHUDTab>().Initialize(this, mission, index);
			reflectionTab.GetComponent<MissionDiaryHUDTab>().Initialize(this, mission, index);
			// The voice tab is reached through its concrete MissionDiaryHUDTabVoice component, the
			// same component SetVoiceURL uses.
			voiceTab.GetComponent<MissionDiaryHUDTabVoice>().Initialize(this, mission, index);

			// Shows the main tab and hides the rest, so an unlocked mission always opens on main.
			OnMainPressed();
		}		
	}

	public void SetVoiceURL(string voiceURL)
	{
		// voiceTab must carry a MissionDiaryHUDTabVoice component for this call to reach it.
		voiceTab.GetComponent<MissionDiaryHUDTabVoice>().SetVoiceURL(voiceURL);
	}
	
	// Mission classification
	public void CompletedExercises()
	{
		// Called by the exercises tab once its last exercise is finished. It sets the exercise
		// star to 1 both locally and on the server, passing 1 in the first star argument after
		// missionId and -1 in the next two. It then has the base tab refresh this mission.
		exercisesStarCounterLabel.text = "1";
		mission.exerciseStars = 1;
		Server.PostMissionProgress(User.GetPlayerID(), mission.activityId, mission.missionId, 1, -1, -1, string.Empty,0, 0, false);
		tabBase.UpdateMission(index);
	}
	
	public void CompletedDictionary()
	{
		// Mirrors CompletedExercises for the dictionary star: here the 1 moves to the second of
		// the three star arguments.
		dictionaryStarCounterLabel.text = "1";
		mission.dictionaryStars = 1;
		Server.PostMissionProgress(User.GetPlayerID(), mission.activityId, mission.missionId, -1, 1, -1, string.Empty, 0, 0, false);
		tabBase.UpdateMission(index);
	}
		
	#region Events
	/// <summary>
	/// Hides every sub-tab and this page, then shows the base tab.
	/// </summary>
	void OnAllPressed()
	{
		mainTab.SetActive(false);
		exercisesTab.SetActive(false);
		dictionaryTab.SetActive(false);
		theoryTab.SetActive(false);
		reflectionTab.SetActive(false);
		voiceTab.SetActive(false);
		
		this.gameObject.SetActive(false);
		baseTab.SetActive(true);
	}

	/// <summary>
	/// Each tab handler follows the same pattern: it activates its own tab and deactivates the
	/// other five. It then shows its own button's Selected variant and the normal variant of every
	/// other button. Adding a tab means adding a line to every handler.
	/// </summary>
	void OnMainPressed()
	{
		mainTab.SetActive(true);
		theoryTab.SetActive(false);
		exercisesTab.SetActive(false);
		dictionaryTab.SetActive(false);
		reflectionTab.SetActive(false);
		voiceTab.SetActive(false);
		
		mainButton.SetActive(false);
		mainButtonSelected.SetActive(true);
		exercisesButton.SetActive(true);
		exercisesButtonSelected.SetActive(false);
		dictionaryButton.SetActive(true);
		dictionaryButtonSelected.SetActive(false);
		theoryButton.SetActive(true);
		theoryButtonSelected.SetActive(false);
		reflectionButton.SetActive(true);
		reflectionButtonSelected.SetActive(false);
		voiceButton.SetActive(true);
		voiceButtonSelected.SetActive(false);
	}
	
	/// <summary>
	/// Exercises follows the same pattern. The Locked variants are not touched by any handler, only
	/// by Initialize.
	/// </summary>
	void OnExercisesPressed()
	{
		exercisesTab.SetActive(true);
		mainTab.SetActive(false);
		dictionaryTab.SetActive(false);
		theoryTab.SetActive(false);
		reflectionTab.SetActive(false);
		voiceTab.SetActive(false);
		
		mainButton.SetActive(true);
		mainButtonSelected.SetActive(false);
		exercisesButton.SetActive(false);
		exercisesButtonSelected.SetActive(true);
		dictionaryButton.SetActive(true);
		dictionaryButtonSelected.SetActive(false);
		theoryButton.SetActive(true);
		theoryButtonSelected.SetActive(false);
		reflectionButton.SetActive(true);
		reflectionButtonSelected.SetActive(false);
		voiceButton.SetActive(true);
		voiceButtonSelected.SetActive(false);
	}
	
	void OnDictionaryPressed()
	{
		dictionaryTab.SetActive(true);
		mainTab.SetActive(false);
		exercisesTab.SetActive(false);
		theoryTab.SetActive(false);
		reflectionTab.SetActive(false);
		voiceTab.SetActive(false);
		
		mainButton.SetActive(true);
		mainButtonSelected.SetActive(false);
		exercisesButton.SetActive(true);
		exercisesButtonSelected.SetActive(false);
		dictionaryButton.SetActive(false);
		dictionaryButtonSelected.SetActive(true);
		theoryButton.SetActive(true);
		theoryButtonSelected.SetActive(false);
		reflectionButton.SetActive(true);
		reflectionButtonSelected.SetActive(false);
		voiceButton.SetActive(true);
		voiceButtonSelected.SetActive(false);
	}
	
	void OnTheoryPressed()
	{
		theoryTab.SetActive(true);
		mainTab.SetActive(false);
		exercisesTab.SetActive(false);
		dictionaryTab.SetActive(false);
		reflectionTab.SetActive(false);
		voiceTab.SetActive(false);
		
		mainButton.SetActive(true);
		mainButtonSelected.SetActive(false);
		exercisesButton.SetActive(true);
		exercisesButtonSelected.SetActive(false);
		dictionaryButton.SetActive(true);
		dictionaryButtonSelected.SetActive(false);
		theoryButton.SetActive(false);
		theoryButtonSelected.SetActive(true);
		reflectionButton.SetActive(true);
		reflectionButtonSelected.SetActive(false);
		voiceButton.SetActive(true);
		voiceButtonSelected.SetActive(false);
	}
	
	void OnReflectionPressed()
	{
		reflectionTab.SetActive(true);
		mainTab.SetActive(false);
		exercisesTab.SetActive(false);
		dictionaryTab.SetActive(false);
		theoryTab.SetActive(false);
		voiceTab.SetActive(false);
		
		mainButton.SetActive(true);
		mainButtonSelected.SetActive(false);
		exercisesButton.SetActive(true);
		exercisesButtonSelected.SetActive(false);
		dictionaryButton.SetActive(true);
		dictionaryButtonSelected.SetActive(false);
		theoryButton.SetActive(true);
		theoryButtonSelected.SetActive(false);
		reflectionButton.SetActive(false);
		reflectionButtonSelected.SetActive(true);
		voiceButton.SetActive(true);
		voiceButtonSelected.SetActive(false);
	}
		
	/// <summary>
	/// Voice follows the same pattern, leaving voiceButtonSelected as the only active variant of
	/// the voice button.
	/// </summary>
	void OnVoicePressed()
	{
		voiceTab.SetActive(true);
		mainTab.SetActive(false);
		exercisesTab.SetActive(false);
		dictionaryTab.SetActive(false);
		theoryTab.SetActive(false);
		reflectionTab.SetActive(false);
		
		mainButton.SetActive(true);
		mainButtonSelected.SetActive(false);
		exercisesButton.SetActive(true);
		exercisesButtonSelected.SetActive(false);
		dictionaryButton.SetActive(true);
		dictionaryButtonSelected.SetActive(false);
		theoryButton.SetActive(true);
		theoryButtonSelected.SetActive(false);
		reflectionButton.SetActive(true);
		reflectionButtonSelected.SetActive(false);
		voiceButton.SetActive(false);
		voiceButtonSelected.SetActive(true);
	}
	#endregion
}
