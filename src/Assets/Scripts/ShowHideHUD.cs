using UnityEngine;

// Hides a HUD as Unity hides one: scaled to nothing, out of sight, its objects still active.
public class ShowHideHUD : MonoBehaviour
{
	private Vector3 shownScale;
	private bool hidden;
	// A panel that waits hidden until its Show() (the furniture shop).
	public bool startHidden;

	void Awake()
	{
		if (startHidden) Hide();
	}

	public void Show()
	{
		if (hidden) transform.localScale = shownScale;
		hidden = false;
	}

	public void Hide()
	{
		if (!hidden) shownScale = transform.localScale;
		hidden = true;
		transform.localScale = Vector3.zero;
	}
}
