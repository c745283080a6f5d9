using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows or hides the avatar's effects (the "Fx_" children unless set in the inspector), e.g. while sitting.
/// </summary>
public class FxHider : MonoBehaviour
{
	public GameObject[] fx;

	public void VisibleFx(bool visible)
	{
		if (fx == null || fx.Length == 0)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (Transform t in GetComponentsInChildren<Transform>(true))
			{
				if (t.name.StartsWith("Fx_"))
				{
					found.Add(t.gameObject);
				}
			}
			fx = found.ToArray();
		}

		foreach (GameObject go in fx)
		{
			if (go != null)
			{
				go.SetActive(visible);
			}
		}
	}
}
