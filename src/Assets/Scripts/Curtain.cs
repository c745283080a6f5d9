/*
 * Keeps this curtain GameObject alive across scene loads.
 */
using UnityEngine;

public class Curtain : MonoBehaviour {
	void Awake()
	{
		GameObject.DontDestroyOnLoad(this.gameObject);	
	}
}
