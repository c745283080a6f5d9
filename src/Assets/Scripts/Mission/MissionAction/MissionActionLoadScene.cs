using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MissionActionLoadScene : MissionAction {
	
	private string sceneName;

	public void Set(IList data) {
		
		sceneName = (string)data[0];
	}
	
	/// <summary>
	/// Inicia la acción y la marca como finalizada al terminar.
	/// </summary>
	public void StartAction() {

		// A null or empty name returns without ever finishing the action.
		if (string.IsNullOrEmpty (sceneName)) {
			return;
		}

		// Finishes at once instead of reloading the current scene. After LoadLevel, nothing here
		// calls OnFinish.
		if (sceneName == Application.loadedLevelName) {
			OnFinish();
		} else {
			Application.LoadLevel(sceneName);
		}
	}
	
}
