using UnityEngine;

// The moving-house clock (MoveIn): the TimeCounter countdown, started on demand; when it runs out the listener gets OnStop.
public class UIClock : TimeCounter
{
	private GameObject listener;
	private float seconds;

	public void Init(GameObject listener, float seconds)
	{
		this.listener = listener;
		this.seconds = seconds;
	}

	public void StartClock()
	{
		StartCounter(seconds, gameObject);
	}

	void TimeCounterFinished()
	{
		if (listener != null) listener.SendMessage("OnStop", SendMessageOptions.DontRequireReceiver);
	}
}
