using UnityEngine;

public class CharacterPortrait : MonoBehaviour 
{
	private GameObject portrait;
	
	void Awake()
	{
		Animator A = transform.GetComponentInChildren<Animator>();
		portrait = A.gameObject;
	}
	
	void Start() 
	{
	
	}
	
	void Update () 
	{
		
	}
}
