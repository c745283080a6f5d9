/*
 * Finds the first Animator on this object or below and keeps its GameObject.
 */
using UnityEngine;

public class CharacterPortrait : MonoBehaviour 
{
	private GameObject portrait;
	
	void Awake()
	{
		Animator animator = transform.GetComponentInChildren<Animator>();
		portrait = animator.gameObject;
	}
	
	void Start() 
	{
	
	}
	
	void Update () 
	{
		
	}
}
