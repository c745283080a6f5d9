using UnityEngine;

/// <summary>
///  Actions are events inside a mission, for example bubbling, cumple, ilustrated exercises, animations, etc.
///  The Actions class is the parent class of all actions
/// </summary>
public class MissionAction : MonoBehaviour {
	
	public MissionScene missionScene;

	public void OnInit(MissionScene missionSceneEntry) {
		missionScene = missionSceneEntry;
	}

	public void Set() {

	}
	
	//----------------------------------------------------------------------
	public void StartAction() {
		
	}
	//----------------------------------------------------------------------
	public void OnFinish() {
		missionScene.NextAction();
	}

	public class FinishExerciseResult
	{
		public bool donePerfectly = true;
		public int correctAnswerCount;
		public int incorrectAnswerCount;
	}

	public void OnFinishExercise(MissionAction.FinishExerciseResult result) {

		// Only if don't missed ...
		if (missionScene.LastExerciseDonePerfect) {
			missionScene.LastExerciseDonePerfect = result.donePerfectly;
		}

		missionScene.AddExerciseAnswersResults(result.correctAnswerCount, result.incorrectAnswerCount);

		missionScene.NextAction();
	}
}
