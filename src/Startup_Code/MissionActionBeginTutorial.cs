using UnityEngine;

/// <summary>
///  Actions are events inside a mission, for example bubbling, cumple, ilustrated exercises, animations, etc.
///  The Actions class is the parent class of all actions
/// </summary>

public class MissionActionBeginTutorial : MissionAction {
	
	public void StartAction() {
		Singleton<TutorialManager>.Instance.BeginTutorial(0);
	}
	
}
