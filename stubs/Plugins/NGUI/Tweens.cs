// Stand-in for NGUI: UITweener and its tweens (position, scale, rotation, alpha, colour, ortho size) run over the engine's
// virtual time; at the end they disable themselves, run onFinished and send callWhenFinished to eventReceiver.
using System.Collections.Generic;
using UnityEngine;

// NGUI's clock for tweens that ignore the time scale: the engine's unscaled (virtual) clock.
public static class RealTime
{
	public static float time { get { return Time.unscaledTime; } }
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseOut, EaseInOut, BounceIn }
	public enum Style { Once, PingPong }
	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;

	bool mStarted;
	float mStartTime, mFactor, mDir = 1f;

	protected virtual void Update()
	{
		float dt = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime, now = ignoreTimeScale ? RealTime.time : Time.time;
		// NGUI takes no time step on the frame a tween starts, but this stub adds that frame's dt
		// at once. So with no delay, a 1 s tween at 60 fps is at about 1/60 on its first sampled
		// frame rather than 0.
		if (!mStarted) { mStarted = true; mStartTime = now + delay; }
		if (now < mStartTime) return;
		mFactor += mDir * (duration > 0f ? dt / duration : 1000f);
		if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 2f - mFactor; mDir = -mDir; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDir = -mDir; }
			mFactor = Mathf.Clamp01(mFactor);
		}
		if (style == Style.Once && (duration == 0f || (mDir > 0f ? mFactor >= 1f : mFactor <= 0f)))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			UITweener prev = current;
			current = this;
			try
			{
				EventDelegate.Execute(onFinished);
				if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
					eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
			finally { current = prev; }
		}
		else Sample(mFactor, false);
	}

	protected virtual void OnDisable() { mStarted = false; }

	public void Sample(float factor, bool isFinished)
	{
		float v = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseOut: v = Mathf.Sin(0.5f * Mathf.PI * v); break;
			case Method.EaseInOut: v -= Mathf.Sin(2f * Mathf.PI * v) / (2f * Mathf.PI); break;
			case Method.BounceIn: v = Bounce(v); break;
		}
		OnUpdate(v, isFinished);
	}

	static float Bounce(float v)
	{
		const float k = 7.5625f, d = 2.75f;
		if (v < 1f / d) return k * v * v;
		if (v < 2f / d) { v -= 1.5f / d; return k * v * v + 0.75f; }
		if (v < 2.5f / d) { v -= 2.25f / d; return k * v * v + 0.9375f; }
		v -= 2.625f / d; return k * v * v + 0.984375f;
	}

	public void Play(bool forward = true) { mDir = forward ? 1f : -1f; enabled = true; }
	public void PlayForward() { Play(true); }

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDir < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	// The first tween of type T outside any tween group (added if none), restarted forward, once, with no receiver.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = null;
		foreach (T c in go.GetComponents<T>()) if (c.tweenGroup == 0) { comp = c; break; }
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDir = 1f;
		comp.duration = duration;
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.enabled = true;
		return comp;
	}

	protected static T Finish<T>(T comp, float duration) where T : UITweener
	{
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }
	protected override void OnUpdate(float f, bool isFinished) { position = from * (1f - f) + to * f; }
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition c = UITweener.Begin<TweenPosition>(go, duration);
		c.from = c.position;
		c.to = pos;
		return Finish(c, duration);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }
	protected override void OnUpdate(float f, bool isFinished) { scale = from * (1f - f) + to * f; }
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale c = UITweener.Begin<TweenScale>(go, duration);
		c.from = c.scale;
		c.to = scale;
		return Finish(c, duration);
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float f, bool isFinished) { transform.localRotation = Quaternion.Euler(from * (1f - f) + to * f); }
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	public float alpha
	{
		get { UIRect r = GetComponent<UIRect>(); return r != null ? r.alpha : 1f; }
		set { UIRect r = GetComponent<UIRect>(); if (r != null) r.alpha = value; }
	}
	protected override void OnUpdate(float f, bool isFinished) { alpha = Mathf.Lerp(from, to, f); }
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha c = UITweener.Begin<TweenAlpha>(go, duration);
		c.from = c.alpha;
		c.to = alpha;
		return Finish(c, duration);
	}
}

// Colours a widget, else a SpriteRenderer, on the same object.
public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;
	public Color color
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>(); if (w != null) return w.color;
			SpriteRenderer sr = GetComponent<SpriteRenderer>(); return sr != null ? sr.color : Color.white;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>(); if (w != null) { w.color = value; return; }
			SpriteRenderer sr = GetComponent<SpriteRenderer>(); if (sr != null) sr.color = value;
		}
	}
	protected override void OnUpdate(float f, bool isFinished) { color = Color.Lerp(from, to, f); }
}

public class TweenOrthoSize : UITweener
{
	public float from = 1f, to = 1f;
	protected override void OnUpdate(float f, bool isFinished)
	{
		Camera cam = GetComponent<Camera>();
		if (cam != null) cam.orthographicSize = from * (1f - f) + to * f;
	}
}
