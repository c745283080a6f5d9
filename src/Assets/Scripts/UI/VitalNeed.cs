using UnityEngine;

/// <summary>
/// A HUD need bar (e.g. "Entertainment"): seconds of fulfilment that run out over time, shown on the UIProgressBar beside it.
/// </summary>
public class VitalNeed : MonoBehaviour
{
	public float maxSeconds = 600f;

	private float seconds;
	private UIProgressBar progressBar;

	void Awake()
	{
		progressBar = GetComponent<UIProgressBar>();
		seconds = PlayerPrefs.GetFloat("VitalNeed_" + name, 0f);
	}

	void Update()
	{
		seconds = Mathf.Max(0f, seconds - Time.deltaTime);
		if (progressBar != null)
		{
			progressBar.value = seconds / maxSeconds;
		}
	}

	void OnDisable()
	{
		PlayerPrefs.SetFloat("VitalNeed_" + name, seconds);
	}

	public void AddSeconds(float value)
	{
		seconds = Mathf.Clamp(seconds + value, 0f, maxSeconds);
		PlayerPrefs.SetFloat("VitalNeed_" + name, seconds);
	}
}
