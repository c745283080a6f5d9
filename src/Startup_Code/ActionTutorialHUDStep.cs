/*
 * Shows or hides one entry of TutorialSteps, with steps counted from one.
 */
using UnityEngine;

public class ActionTutorialHUDStep :MonoBehaviour {

	public GameObject[] TutorialSteps;

	public void SetStep(int step, bool activate){

		if(TutorialSteps.Length >= step)
			TutorialSteps[step-1].SetActive(activate);
	}


}
