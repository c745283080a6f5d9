using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Hands tile positions to ActionInteractiveObjects and finishes on the next frame.
/// </summary>
public class MissionActionInteractiveObjects : MissionAction {

	private Dictionary<string, int[]> objectData = new Dictionary<string, int[]>();
	private string tilesPaletteName;
	private bool finish;

	/// <summary>
	/// Actualiza la acción durante su ejecución.
	/// </summary>
	void Update() {

		if (finish) {
			finish = false;
			// OnFinish is deferred to Update, so it runs after StartAction has returned.
			OnFinish();
		}
	}

	public void Set(IList data) {
		
		tilesPaletteName = (string)data[0];
		IDictionary dict = (IDictionary)data[1];
		foreach (string key in dict.Keys) {
			IList posIDs = (IList)dict[key];
			int[] values = new int[posIDs.Count];
			for (int ipos = 0; ipos < posIDs.Count; ipos++) {
				values[ipos] = Convert.ToInt32(posIDs[ipos]);
			}		
			// Add throws on a repeated key, including when Set runs twice on the same action.
			this.objectData.Add(key, values);
		}
	}
	
	/// <summary>
	/// Inicia la accion y la marca como finalizada al terminar.
	/// </summary>
	public void StartAction() {

		ActionInteractiveObjects aio = new ActionInteractiveObjects ();
		aio.Init (missionScene, objectData, tilesPaletteName);
		finish = true;
	}
}
