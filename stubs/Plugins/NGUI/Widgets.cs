// Stand-in for NGUI: widgets (UIRect, UIWidget, UILabel, UISprite, UI2DSprite, UITexture, UIPanel) keep their state; a label estimates its printed size from its text.
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	/// <summary>
	/// NGUI has nine pivots, from TopLeft through BottomRight, with a top row, a middle row and a
	/// bottom row. This stub keeps only the middle row's three values.
	/// </summary>
	public enum Pivot { Left = 3, Center = 4, Right = 5 }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public virtual int width { get { return mWidth; } set { mWidth = Mathf.Max(2, value); } }
	public virtual int height { get { return mHeight; } set { mHeight = Mathf.Max(2, value); } }
	// (0,0) = bottom-left, (1,1) = top-right
	public Vector2 pivotOffset { get { int p = (int)mPivot; return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f); } }

	// Bounds of the widget's rectangle in its own space, or in relativeParent's space when given.
	public Bounds CalculateBounds(Transform relativeParent = null)
	{
		int w = width, h = height; Vector2 o = pivotOffset;
		float x0 = -o.x * w, y0 = -o.y * h;
		var b = new Bounds();
		for (int i = 0; i < 4; i++)
		{
			Vector3 p = new Vector3((i & 1) == 0 ? x0 : x0 + w, (i & 2) == 0 ? y0 : y0 + h, 0f);
			if (relativeParent != null) p = relativeParent.InverseTransformPoint(transform.TransformPoint(p));
			if (i == 0) b = new Bounds(p, Vector3.zero); else b.Encapsulate(p);
		}
		return b;
	}

	public virtual void MakePixelPerfect()
	{
		Transform t = transform; Vector3 p = t.localPosition, s = t.localScale;
		t.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
		t.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
	}

	protected void SizeTo(float w, float h)
	{
		if (w > 0f && h > 0f) { mWidth = Mathf.Max(2, Mathf.RoundToInt(w)); mHeight = Mathf.Max(2, Mathf.RoundToInt(h)); }
	}
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] protected string mText = "";
	[SerializeField] protected int mFontSize = 16;
	[SerializeField] protected Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] protected int mMaxLineCount;
	[SerializeField] protected Font mTrueTypeFont;

	bool mDirty = true;
	static readonly Regex Codes = new Regex(@"\[(?:[0-9a-fA-F]{6}(?:[0-9a-fA-F]{2})?|-|/?[biusc]|/?su[bp]|/?url(?:=[^\]]*)?)\]");

	public string text { get { return mText; } set { mText = value ?? ""; mDirty = true; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Max(1, value); mDirty = true; } }
	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; mDirty = true; } }
	public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; mDirty = true; } }
	public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; mDirty = true; } }
	public override int width { get { Process(); return mWidth; } set { base.width = value; mDirty = true; } }
	public override int height { get { Process(); return mHeight; } set { base.height = value; mDirty = true; } }

	// No font here: a character is taken as half the font size wide and a line as the font size high.
	void Process()
	{
		if (!mDirty) return;
		mDirty = false;
		string s = Codes.Replace(mText, "");
		float cw = mFontSize * 0.5f, lh = mFontSize;
		int perLine = mOverflow == Overflow.ResizeFreely ? int.MaxValue : Mathf.Max(1, (int)(mWidth / cw));
		int lines = 0, longest = 0;
		if (s.Length > 0)
			foreach (string para in s.Split('\n'))
			{
				int col = 0; lines++;
				foreach (string word in para.Split(' '))
				{
					if (col > 0 && col + 1 + word.Length > perLine) { longest = Mathf.Max(longest, col); lines++; col = 0; }
					col += (col > 0 ? 1 : 0) + word.Length;
					while (col > perLine) { longest = perLine; lines++; col -= perLine; }
				}
				longest = Mathf.Max(longest, col);
			}
		if (mMaxLineCount > 0 && lines > mMaxLineCount) lines = mMaxLineCount;
		Vector2 printed = new Vector2(longest * cw, lines * lh);
		if (mOverflow == Overflow.ResizeFreely) SizeTo(Mathf.Max(2f, printed.x), Mathf.Max(2f, printed.y));
		else if (mOverflow == Overflow.ResizeHeight) mHeight = Mathf.Max(2, Mathf.CeilToInt(printed.y));
	}
}

public class UISprite : UIWidget
{
	[SerializeField] protected string mSpriteName;
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UI2DSprite : UIWidget
{
	[SerializeField] protected Sprite mSprite;
	public Sprite sprite2D { get { return mSprite; } set { mSprite = value; } }
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mSprite != null) SizeTo(mSprite.rect.width, mSprite.rect.height);
	}
}

public class UITexture : UIWidget
{
	[SerializeField] protected Texture mTexture;
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture != null) SizeTo(mTexture.width, mTexture.height);
	}
}

public class UIPanel : UIRect
{
	[SerializeField] protected float mAlpha = 1f;
	[SerializeField] protected int mDepth;
	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
}
