/*
 * Shows remaining health as heart icons under the children of healthGrid; healthIndex is the child
 * whose heart is hidden next, starting at 5.
 */
using UnityEngine;

public class HealthBarManager : MonoBehaviour 
{
	public UIGrid healthGrid;
	
	int healthIndex = healthMaxCapacity;
	const int healthMaxCapacity = 5;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	/// <summary>
	/// Starting from 5, this hides child 5's heart and sets the index to 4; gainhealth then shows
	/// child 5 again and sets the index back to 5.
	/// </summary>
	public void LooseHealth()
	{
		if(healthGrid != null && healthIndex >= 0)
		{
			Transform icon = healthGrid.transform.GetChild(healthIndex);
			icon.FindChild("HearthIcon").gameObject.SetActive(false);
			healthIndex--;
		}
	}
	
	public void gainhealth()
	{
		if(healthGrid != null && healthIndex < healthMaxCapacity)
		{
			Transform icon = healthGrid.transform.GetChild(healthIndex + 1);
			icon.FindChild("HearthIcon").gameObject.SetActive(true);
			healthIndex++;
		}
	}
}
