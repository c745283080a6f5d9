using UnityEngine;

// An NGUI-style table that lays its children out like words in lines: left to right, each as wide as its widgets
// plus padding, starting a new line when the next one would pass maxWidth. Lines is the count of the last layout.
public class UIWordWrapTable : MonoBehaviour
{
	public delegate void OnReposition();

	public float maxWidth = 900f;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;
	public OnReposition onReposition;

	private int lines;

	public int Lines { get { return lines; } }

	void Start()
	{
		Reposition();
	}

	public void Reposition()
	{
		float x = 0f, y = 0f, lineHeight = 0f;
		lines = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (hideInactive && !child.gameObject.activeSelf) continue;

			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(child, !hideInactive);
			Vector3 s = child.localScale;
			float width = b.size.x * Mathf.Abs(s.x) + padding.x * 2f;
			if (lines == 0)
			{
				lines = 1;
			}
			else if (x > 0f && x + width > maxWidth)
			{
				x = 0f;
				y += lineHeight;
				lineHeight = 0f;
				lines++;
			}
			// Offsetting by the bounds puts each widget's left and top edges at the cursor plus
			// padding.
			child.localPosition = new Vector3(x - b.min.x * s.x + padding.x, -y - b.max.y * s.y - padding.y, child.localPosition.z);
			x += width;
			lineHeight = Mathf.Max(lineHeight, b.size.y * Mathf.Abs(s.y) + padding.y * 2f);
		}
		if (onReposition != null) onReposition();
	}
}
