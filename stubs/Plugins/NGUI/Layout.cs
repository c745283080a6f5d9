// Stand-in for NGUI: UIGrid and UITable lay out their children, UIAnchor sticks to a side of its container or the screen, NGUIMath widget bounds.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	bool mReposition;

	// Lays the children out at the next Update.
	public bool repositionNow { get { return mReposition; } set { if (value) { mReposition = true; enabled = true; } } }

	protected virtual void Start() { Reposition(); }
	protected virtual void Update() { if (mReposition) Reposition(); }

	public List<Transform> GetChildList() { return NGUIMath.Children(transform, hideInactive); }

	// Cells of cellWidth from the grid's origin, rightwards on one line.
	public void Reposition()
	{
		mReposition = false;
		int x = 0;
		foreach (Transform t in GetChildList())
		{
			float z = t.localPosition.z;
			t.localPosition = new Vector3(cellWidth * x++, 0f, z);
		}
	}
}

public class UITable : MonoBehaviour
{
	public int columns;
	public bool hideInactive = true;
	public bool keepWithinPanel;
	bool mReposition;

	public bool repositionNow { get { return mReposition; } set { if (value) { mReposition = true; enabled = true; } } }

	protected virtual void Start() { Reposition(); }
	protected virtual void LateUpdate() { if (mReposition) Reposition(); }

	public List<Transform> GetChildList() { return NGUIMath.Children(transform, hideInactive); }

	// Children in rows of `columns` (0 = one row), each cell sized by its widgets' bounds; a column is as wide as
	// its widest cell, a row as high as its highest, cells are centred vertically in their row.
	public void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int n = list.Count;
		if (n > 0)
		{
			int nc = columns > 0 ? Mathf.Min(columns, n) : n, nr = (n + nc - 1) / nc;
			Bounds[] b = new Bounds[n], col = new Bounds[nc], row = new Bounds[nr];
			for (int i = 0; i < n; i++)
			{
				Bounds w = NGUIMath.CalculateRelativeWidgetBounds(list[i], !hideInactive);
				Vector3 s = list[i].localScale, a = Vector3.Scale(w.min, s), c = Vector3.Scale(w.max, s);
				b[i].SetMinMax(Vector3.Min(a, c), Vector3.Max(a, c));
				int ci = i % nc, ri = i / nc;
				if (ri == 0) col[ci] = b[i]; else col[ci].Encapsulate(b[i]);
				if (ci == 0) row[ri] = b[i]; else row[ri].Encapsulate(b[i]);
			}
			float xo = 0f, yo = 0f;
			for (int i = 0; i < n; i++)
			{
				int ci = i % nc, ri = i / nc;
				float centre = (b[i].size.y - row[ri].size.y) * 0.5f;
				Vector3 p = list[i].localPosition;
				p.x = xo - col[ci].min.x;
				p.y = -yo - b[i].max.y + centre;
				list[i].localPosition = p;
				xo += col[ci].size.x;
				if (ci == nc - 1) { xo = 0f; yo += row[ri].size.y; }
			}
		}
	}
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public GameObject container;
	public Side side = Side.Center;
	public bool runOnlyOnce = true;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;

	// Each Update: to the side of the container's widget bounds (in the container's parent space), or with no
	// container to the side of the screen seen through the UI camera; offsets are a fraction of its size plus pixels.
	protected virtual void Update()
	{
		Rect r; Transform space = null; Camera cam = null;
		if (container != null)
		{
			space = container.transform.parent != null ? container.transform.parent : container.transform;
			UIWidget w = container.GetComponent<UIWidget>();
			Bounds b = w != null ? w.CalculateBounds(space) : NGUIMath.CalculateRelativeWidgetBounds(space, container.transform);
			r = new Rect(b.min.x, b.min.y, b.size.x, b.size.y);
		}
		else
		{
			cam = UICamera.currentCamera;
			if (cam == null) return;
			r = new Rect(0f, 0f, Screen.width, Screen.height);
		}
		Vector3 v = new Vector3(r.x + r.width * 0.5f, r.y + r.height * 0.5f, 0f);
		if (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) v.x = r.xMin;
		else if (side == Side.TopRight || side == Side.Right || side == Side.BottomRight) v.x = r.xMax;
		if (side == Side.TopLeft || side == Side.Top || side == Side.TopRight) v.y = r.yMax;
		else if (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) v.y = r.yMin;
		v.x = Mathf.Round(v.x + pixelOffset.x + relativeOffset.x * r.width);
		v.y = Mathf.Round(v.y + pixelOffset.y + relativeOffset.y * r.height);
		if (cam != null)
		{
			v.z = cam.WorldToScreenPoint(transform.position).z;
			v = cam.ScreenToWorldPoint(v);
		}
		else
		{
			v = space.TransformPoint(v);
			v.z = transform.position.z;
		}
		transform.position = v;
		if (runOnlyOnce) enabled = false;
	}
}

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans, false); }
	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive) { return CalculateRelativeWidgetBounds(trans, trans, considerInactive); }
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) { return CalculateRelativeWidgetBounds(relativeTo, content, false); }

	// The bounds of the widgets under content (content included), in relativeTo's space; zero when there are none.
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		if (relativeTo == null || content == null) return b;
		bool any = false;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
		{
			if (!considerInactive && !w.enabled) continue;
			Bounds wb = w.CalculateBounds(relativeTo);
			if (any) b.Encapsulate(wb); else { b = wb; any = true; }
		}
		return b;
	}

	internal static List<Transform> Children(Transform t, bool hideInactive)
	{
		var list = new List<Transform>();
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
		}
		return list;
	}
}
