/*
 * Sets the step of an existing tutorial HUD object, then finishes at once. The object is found by
 * name during Set, so it must exist by then. If it or its ActionTutorialHUDStep is missing, only
 * OnFinish runs.
 */
using UnityEngine;
using System.Collections;

public class MissionActionTutorialHUDStep: MissionAction {
	private string name;
	private int step;
	private bool activated;
	
	private GameObject GO;

    public MissionActionTutorialHUDStep() {
    }
	
	public void Set(IList data) {
		name = (string)data[0];
		step = System.Convert.ToInt32(data[1]);
		activated = (bool)data[2];

		GO = GameObject.Find(name);
	}
	
	public void StartAction() {
		if (GO != null){
			ActionTutorialHUDStep temp = GO.GetComponent<ActionTutorialHUDStep>();
			if (temp != null){
				temp.SetStep(step, activated);
			}
		}
		
		OnFinish();	
    }
}
