/*
 * Switches the food HUD button between normal and on-fire art from the user's remaining on-fire
 * seconds, and starts a countdown whose finish, TimeCounterFinished, switches it back.
 */
using UnityEngine;

public class HUDButtonFood : MonoBehaviour {

		
	public TimeCounter onFireTimeCounter;	
	public UISprite onFireSprite;
	public UISprite normalSprite;
	
	private void Start()
	{
		ActiveOnFire();		
	}
	
	public void ActiveOnFire()
	{
		double remainingTime = User.GetRemainingOnFireSeconds();
		SetOnFire(remainingTime>0);
		this.onFireTimeCounter.StartCounter(remainingTime, this.gameObject);	
	}
	
	public void TimeCounterFinished()
	{
		SetOnFire(false);
	}
	
	private void SetOnFire(bool value)
	{
		this.normalSprite.gameObject.SetActive(!value);
		this.onFireSprite.gameObject.SetActive(value);
		this.onFireTimeCounter.gameObject.SetActive(value);		
	}
}
