using UnityEngine;

// Hides a HUD as Unity hides one: scaled to nothing, out of sight, its objects still active.
public class ShowHideHUD : MonoBehaviour
{
	private Vector3 shownScale;
	// A panel that waits hidden until its Show() (the furniture shop).
	public bool startHidden;

	void Awake()
	{
		if (startHidden) Hide();
	}

	public void Show()
	{
		if (transform.localScale == Vector3.zero) transform.localScale = shownScale;
	}

	public void Hide()
	{
		if (transform.localScale != Vector3.zero) shownScale = transform.localScale;
		transform.localScale = Vector3.zero;
	}
}
