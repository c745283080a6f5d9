/*
 * Places one tutorial pointer under a named parent, then finishes at once. Set reads the parent
 * name, placement, text and X/Y offsets, and loads the pointer prefab. StartAction removes any
 * object named "Pointer", adds a new one under that name and shifts it by the offsets.
 */
using UnityEngine;
using System.Collections;

public class MissionActionTutorialPointer: MissionAction {
	private string parentName;
	private string position;
	private string text;
	private float offsetX;
	private float offsetY;
	
	private GameObject parent;
	private GameObject pointer;
	
    public MissionActionTutorialPointer() {
    }
	
	public void Set(IList data){
		parentName = (string)data[0];
		position = (string)data[1];
		text = (string)data[2];
		offsetX = (float) System.Convert.ToDouble(data[3]);
		offsetY = (float) System.Convert.ToDouble(data[4]);

		parent = GameObject.Find(parentName);
		pointer = Resources.Load<GameObject>("Prefabs/Tutorial/TutorialPointer");
	}
	
	public void StartAction(){
		GameObject oldPointer = GameObject.Find("Pointer");
		if (oldPointer != null){
			Destroy (oldPointer);
		}
		
		if (pointer != null && parent != null){
			GameObject go = NGUITools.AddChild(parent, pointer);
			go.name = "Pointer";
			go.GetComponent<ActionTutorialPointer>().Init(position, text);
			go.transform.localPosition = new Vector3(go.transform.localPosition.x+offsetX, go.transform.localPosition.y+offsetY, go.transform.localPosition.z);
			
		}
		
		OnFinish();
		
	}
}
