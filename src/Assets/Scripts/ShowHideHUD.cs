using UnityEngine;
using System.Collections.Generic;

public class ShowHideHUD : MonoBehaviour
{
	private List<GameObject> hiddenChildren = new List<GameObject>();
	// A panel that waits hidden until its Show() (the furniture shop).
	public bool startHidden;

	void Awake()
	{
		if (startHidden) Hide();
	}

	public void Show()
	{
		foreach (GameObject child in hiddenChildren)
		{
			if (child != null) child.SetActive(true);
		}
		hiddenChildren.Clear();
	}

	public void Hide()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject child = transform.GetChild(i).gameObject;
			if (child.activeSelf)
			{
				child.SetActive(false);
				hiddenChildren.Add(child);
			}
		}
	}
}
