// Stand-in for NGUI: UICamera (event statics set by the host), EventDelegate, buttons, toggles, inputs, progress/scroll bars.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// Host-set: the NGUI object under the pointer (null = the pointer is over the world).
	public static GameObject hoveredObject;
	/// <summary>
	/// This is a plain field in this stub. In NGUI, assigning it sends OnSelect(false) to the old
	/// object and OnSelect(true) to the new one, so UIInput.isSelected raises no selection events
	/// here.
	/// </summary>
	public static GameObject selectedObject;

	// The camera of the UI: the first UICamera's camera, else Camera.main.
	public static Camera currentCamera
	{
		get
		{
			UICamera uc = FindObjectOfType<UICamera>();
			Camera c = uc != null ? uc.GetComponent<Camera>() : null;
			return c != null ? c : Camera.main;
		}
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	[NonSerialized] Callback mCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; target = call.Target as MonoBehaviour; methodName = call.Method.Name; }

	bool Matches(Callback call)
	{
		if (mCallback != null) return mCallback.Equals(call);
		return call != null && (object)target == call.Target && methodName == call.Method.Name;
	}

	public bool Execute()
	{
		if (mCallback != null)
		{
			// a method of a destroyed behaviour is not called (NGUI re-binds through the target)
			UnityEngine.Object o = mCallback.Target as UnityEngine.Object;
			if (!ReferenceEquals(o, null) && o == null) return false;
			mCallback();
			return true;
		}
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		// the method on the target, else on another behaviour of the target's object
		var behaviours = new List<MonoBehaviour> { target };
		behaviours.AddRange(target.GetComponents<MonoBehaviour>());
		foreach (MonoBehaviour mb in behaviours)
		{
			MethodInfo m = null;
			for (Type t = mb.GetType(); t != null && m == null; t = t.BaseType)
				m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m == null) continue;
			try { m.Invoke(mb, null); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			return true;
		}
		Debug.LogWarning("EventDelegate: no method " + methodName + " on " + target.name);
		return false;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null || callback == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.Matches(callback)) return d;
		var ed = new EventDelegate(callback);
		list.Add(ed);
		return ed;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++) if (list[i] != null && list[i].Matches(callback)) { list.RemoveAt(i); return true; }
		return false;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++)
		{
			EventDelegate d = list[i];
			if (d == null) continue;
			d.Execute();
			int j = list.IndexOf(d); // a delegate may have removed itself or others
			i = j >= 0 ? j : i - 1;
		}
	}
}

public class UIButtonColor : MonoBehaviour
{
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	Color mColor;
	bool mInit;

	public Color defaultColor { get { Init(); return mColor; } set { Init(); mColor = value; } }

	void Init()
	{
		if (mInit) return;
		mInit = true;
		UIWidget w = GetComponent<UIWidget>();
		mColor = w != null ? w.color : Color.white;
	}

	protected virtual void Start() { Init(); }

	// The colour is set at once (NGUI fades to it).
	protected void SetColor(Color c)
	{
		Init();
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = c;
	}

	public virtual void OnHover(bool isOver) { if (enabled) SetColor(isOver ? hover : defaultColor); }
}

public class UIButton : UIButtonColor
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// Enabled, and its collider (if it has one) enabled.
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider c = GetComponent<Collider>();
			if (c != null) return c.enabled;
			Collider2D c2 = GetComponent<Collider2D>();
			return c2 == null || c2.enabled;
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); } finally { current = null; }
	}

	public override void OnHover(bool isOver) { if (isEnabled) base.OnHover(isOver); }
	/// <summary>
	/// Here immediate is ignored and the disabled colour is fixed at grey. NGUI takes its
	/// disabledColor field, grey by default, and fades to the colour unless immediate is set.
	/// </summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate) { SetColor(shouldBeEnabled ? defaultColor : Color.grey); }
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	protected virtual void OnClick() { Send(); }

	// The message goes to the target (none = this object), with this object as its argument.
	void Send()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject t = target != null ? target : gameObject;
		t.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIToggle : MonoBehaviour
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group;
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mIsActive = true, mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set { if (!mStarted) startsActive = value; else if (group == 0 || value) Set(value); }
	}

	protected virtual void OnEnable() { list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }
	protected virtual void Start()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}
	protected virtual void OnClick() { if (enabled) value = !value; }

	void Set(bool state)
	{
		if (!mStarted) { mIsActive = startsActive = state; return; }
		if (mIsActive == state) return;
		if (state && group != 0)
		{
			list.RemoveAll(t => t == null);
			foreach (UIToggle t in list.ToArray()) if (t != this && t.group == group) t.Set(false);
		}
		mIsActive = state;
		UIToggle prev = current;
		current = this;
		try { EventDelegate.Execute(onChange); } finally { current = prev; }
	}
}

public class UIInput : MonoBehaviour
{
	public enum InputType { Standard, Password }
	public static UIInput current;

	public UILabel label;
	public InputType inputType;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected string mValue = "";
	string mDefaultText = "";
	bool mInit;

	void Init()
	{
		if (mInit) return;
		if (label == null) label = GetComponentInChildren<UILabel>();
		// not found while hidden: looked for again, at the latest when Start shows the value
		if (label == null) return;
		mInit = true;
		mDefaultText = label.text;
	}

	protected virtual void Start() { Init(); if (!string.IsNullOrEmpty(mValue)) UpdateLabel(); }

	public string value
	{
		get { Init(); return mValue ?? ""; }
		set
		{
			Init();
			value = value ?? "";
			if (value == mValue) return;
			mValue = value;
			UpdateLabel();
			Run(onChange);
		}
	}

	public bool isSelected
	{
		get { return UICamera.selectedObject == gameObject; }
		set { if (value) UICamera.selectedObject = gameObject; else if (isSelected) UICamera.selectedObject = null; }
	}

	public void Submit() { Run(onSubmit); }

	void Run(List<EventDelegate> list)
	{
		UIInput prev = current;
		current = this;
		try { EventDelegate.Execute(list); } finally { current = prev; }
	}

	void UpdateLabel()
	{
		if (label == null) return;
		label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : inputType == InputType.Password ? new string('*', mValue.Length) : mValue;
	}
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;
	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float before = this.value;
			// This stub never resizes or redraws foregroundWidget, unlike NGUI, which updates it
			// whenever the value changes. Here only mValue and the onChange delegates react.
			mValue = Mathf.Clamp01(value);
			if (before == this.value) return;
			UIProgressBar prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); } finally { current = prev; }
		}
	}
}

public class UIScrollBar : UIProgressBar { }

public class UIScrollView : MonoBehaviour
{
	// Back to the start of the content: no scroll offset is kept here, so there is nothing to move.
	public void ResetPosition() { }
}
