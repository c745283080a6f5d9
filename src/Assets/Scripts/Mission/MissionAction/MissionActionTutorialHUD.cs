/*
 * Adds a tutorial prefab from "Prefabs/Tutorial/" under a named parent, then finishes at once.
 * Both are looked up during Set, so the parent must already exist by then.
 */
using UnityEngine;
using System.Collections;


public class MissionActionTutorialHUD: MissionAction {
    private string name;
	
    private string parent;

    private GameObject GO;
    private GameObject GOparent;
    public MissionActionTutorialHUD() {
    }
	
	
    public void Set(IList data) {
		name = (string)data[0];
		parent = (string)data[1];
		string prefabPath = "Prefabs/Tutorial/"+name;
		GO = Resources.Load<GameObject>(prefabPath);
		GOparent = GameObject.Find(parent);
    }
	
    public void StartAction() {
        if (GO != null && GOparent != null){
            GameObject temp = NGUITools.AddChild(GOparent,GO);
			// The clone takes the data name so it can later be found by name, as
			// MissionActionTutorialHUDStep does.
			temp.name = name;
		}
		
		OnFinish();	
    }
}
