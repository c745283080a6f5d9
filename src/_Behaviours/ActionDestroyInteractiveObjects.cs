/*
 * Removes the given interactive objects from a mission scene. Each one registered by name is taken
 * off its tile layer, unregistered and destroyed, and walkable tiles are recomputed once at the
 * end.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionDestroyInteractiveObjects : MonoBehaviour {

	public void Init(MissionScene ms, GameObject[] objects)
	{
		foreach (GameObject go in objects)
		{
			if(go != null)
			{
				if(ms.interactiveObjects.ContainsKey(go.name))
				{
					SceneManager.Instance.RemoveTileFromLayer(go);
					ms.interactiveObjects.Remove(go.name);
					DestroyImmediate(go);
				}
			}
		}
		SceneManager.Instance.CalculateWalkableTiles();
	}

}
