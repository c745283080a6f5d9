/*
 * Moves a mission character to an isometric cell, by walking with its PathFinder or by
 * teleporting. Set reads the walker key, a [column, row] target, an optional orientation and an
 * optional teleport flag. OnFinish restores the PathFinder state, applies the facing, then ends
 * the action.
 */
using UnityEngine;
using System.Collections;

public class MissionActionWalk: MissionAction {
	private GameObject walker;
	private int[] ISOposition;
	private bool teleportation;
	
	//We use this var to reset the pathfinder component to the initial value in OnFinish
	private bool previousState;
	
	//0 = left / 1 = right;
	private int orientation = -1;

    public MissionActionWalk() {
    }
	
    public void Set(IList data) {
		// With fewer than two entries nothing is stored. StartAction then logs an error and
		// returns because walker is still null.
		if(data.Count < 2){
			Debug.LogError("Número de parámetros de la acción incorrecto");
			return;
		}

		walker = missionScene.interactiveObjects[(string)data[0]];

		IList copyData = (IList)data[1];
		ISOposition = new int[2]; //index 0 = column; index 1 = row
		for (int i = 0; i<copyData.Count; i++){
			ISOposition[i] = System.Convert.ToInt32(copyData[i]);
		}

		if (data.Count >= 3){
			orientation = System.Convert.ToInt32(data[2]);
			// A value other than 0 or 1 picks the facing from the target column. A walker in
			// column 3 heading to column 5 gets 0; heading to column 2 or staying in 3 gets 1.
			if (orientation != 0 && orientation != 1){
				int[] currentCell = Utils.WorldToISOCell(walker.gameObject.transform.position);
				if(currentCell[0] < ISOposition[0]){
					orientation = 0;
				}
				else{
					orientation = 1;
				}
			}
		}
		
		//Porque aunque esté bien escrito en la misión se considera un texto y no un boolean;
		if (data.Count >= 4){
			teleportation = System.Convert.ToBoolean(data[3]);
		}
	}
	
	
	public void StartAction() {
		if (walker == null || ISOposition == null || walker.gameObject.GetComponent<PathFinder>() == null) {
			Debug.LogError("NO SE PUEDE MOVER: falta personaje o posición");
			return;
		}

		//Begin walk
		if (!teleportation){
			// The PathFinder is switched on for the walk even if it was off.
			previousState = walker.gameObject.GetComponent<PathFinder>().enabled;
			walker.gameObject.GetComponent<PathFinder>().enabled = true;
			walker.gameObject.GetComponent<PathFinder>().GoTo(this.gameObject, ISOposition, true);
		}
		else {
			// Teleporting has no walk to wait for, so the action finishes right away.
			walker.transform.position = Utils.IsoCellToWorld(ISOposition);
			OnFinish();
		}
	}
	
	//To block or unblock movement via action;
	public void BlockWalking(bool value = false)
	{
		walker.gameObject.GetComponent<PathFinder>().enabled = !value;
	}
	
	public void OnFinish(){
		if(!teleportation)
		{
			walker.gameObject.GetComponent<PathFinder>().enabled = previousState; 
		}
		
		// Without a third data entry, orientation stays -1 and the facing is left alone.
		if (orientation == 0 || orientation == 1){
			// Orientation 0 gives Y rotation 0 and Z scale -1. Orientation 1 gives Y rotation 180
			// and Z scale 1.
			walker.transform.localRotation = Quaternion.Euler(0.0f, (orientation * 180.0f), 0.0f);
			Vector3 newScale = walker.transform.localScale;
			float scaleMultiplyer = 1.0f;
			if (orientation == 1){
				scaleMultiplyer = 1.0f;
			}
			else{
				scaleMultiplyer = -1.0f;
			}
			walker.transform.localScale = new Vector3(newScale.x, newScale.y, scaleMultiplyer);
		}
		
		base.OnFinish();
	}
}
