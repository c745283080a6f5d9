using UnityEngine;

public class WordClass : MonoBehaviour {
	
	
	private int id;
	private int Index;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void SetId(int a)
	{
		id = a;
	}
	
	public int GetId()
	{
		return id;
	}
	
	public void SetIndex(int a)
	{
		Index = a;
	}
	
	public int GetIndex()
	{
		return Index;
	}
	
	/// <summary>
	/// Index is never clamped here, so decrementing can take it below zero.
	/// </summary>
	public void IncrementIndex()
	{
		Index++;
	}
	
	public void DecrementIndex()
	{
		Index--;
	}
}
