// Stand-in for NGUI: NGUITools helpers (activation, children, depth, destroy, sound).
using UnityEngine;

public static class NGUITools
{
	// Deactivating only clears the object's own flag. Activating sets it and, when every child is inactive
	// (the Unity 3.5 way of nesting), activates the children as well, down the hierarchy.
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform); else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
	}

	// A copy of the prefab under parent, at its origin with unit scale, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// Adds adjustment to the depth of the panels under go when go is a panel, else of the widgets under it.
	public static int AdjustDepth(GameObject go, int adjustment)
	{
		if (go == null) return 0;
		if (go.GetComponent<UIPanel>() != null)
		{
			foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true)) p.depth += adjustment;
			return 1;
		}
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
		return 2;
	}

	// A GameObject leaves its parent at once, so layouts run this frame no longer see it.
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T c = go.GetComponent<T>();
		return c != null ? c : go.AddComponent<T>();
	}

	// Played once through an AudioSource on the main camera.
	public static AudioSource PlaySound(AudioClip clip)
	{
		Camera cam = Camera.main;
		if (clip == null || cam == null) return null;
		AudioSource source = AddMissingComponent<AudioSource>(cam.gameObject);
		source.PlayOneShot(clip, 1f);
		return source;
	}
}
