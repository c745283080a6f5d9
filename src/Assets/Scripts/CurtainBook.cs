/*
 * A curtain that persists across scenes and is driven by four scale tweens. OnCurtain plays the
 * opening pair, and OffCurtain plays the closing pair and marks the object for destruction. Finish
 * sends OnFinish to the last listener and then destroys the object if it was marked.
 */
using UnityEngine;

public class CurtainBook : MonoBehaviour {
	public TweenScale back_on;
	public TweenScale top_on;
	public TweenScale back_off;
	public TweenScale top_off;
	
	GameObject listener;
	bool destroy = false;
	
	void Awake()
	{
		GameObject.DontDestroyOnLoad(this.gameObject);	
	}
	
	public void OnCurtain(GameObject listener)
	{
		back_on.PlayForward();
		top_on.PlayForward();
		
		this.listener = listener;
	}
	
	public void OffCurtain(GameObject listener)
	{
		back_off.PlayForward();
		top_off.PlayForward();
		
		this.listener = listener;
		destroy = true;
	}
	
	
	public void Finish()
	{
		if(listener != null)
			listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
		
		if(destroy)
			GameObject.Destroy(this.gameObject);
	}
}
