// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): widgets as plain state,
// nothing drawn. Button/Toggle answer pointer clicks (ExecuteEvents.Execute or their handler) as in Unity; Toggles keep
// their group to one on; InputField.text updates its Text and placeholder and raises onValueChanged.
// EventSystem.IsPointerOverGameObject() answers the host's Engine.PointerOverUI.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	// A call wired in the inspector; in a prefab: "onClick": { "m_PersistentCalls": [ { "m_Target": path, "m_MethodName": name, "m_Argument": path? } ] }.
	// It calls the named method (0 or 1 parameter) on the target behaviour, or on each behaviour of a target GameObject, with the
	// static argument (its GameObject or component of the parameter's type) or else the event's own value.
	[Serializable]
	public class PersistentCall
	{
		public Object m_Target;
		public string m_MethodName;
		public Object m_Argument;

		internal void Invoke(object value)
		{
			var go = m_Target as GameObject;
			var targets = go != null ? go.GetComponents<MonoBehaviour>() : m_Target is MonoBehaviour mb ? new[] { mb } : new MonoBehaviour[0];
			foreach (var t in targets)
			{
				var m = Engine.FindMethod(t.GetType(), m_MethodName, true);
				if (m == null) continue;
				object arg = value;
				var ps = m.GetParameters();
				if (ps.Length == 1 && m_Argument != null)
				{
					var ag = m_Argument as GameObject ?? ((Component)m_Argument).gameObject;
					arg = ps[0].ParameterType.IsInstanceOfType(m_Argument) ? m_Argument : ps[0].ParameterType == typeof(GameObject) ? ag : (object)ag.GetComponent(ps[0].ParameterType);
				}
				Engine.Call(t, m, arg);
			}
		}
	}

	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		protected void InvokePersistent(object value) { foreach (var c in m_PersistentCalls.ToArray()) c.Invoke(value); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> m_Calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void RemoveAllListeners() { m_Calls.Clear(); }
		public void Invoke() { InvokePersistent(null); foreach (var c in m_Calls.ToArray()) c(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		/// <summary>
		/// Only persistent calls run for typed events in this stub: UnityEvent&lt;T0&gt; has no
		/// AddListener here, unlike Unity, where code-added UnityAction&lt;T0&gt; listeners are
		/// also called.
		/// </summary>
		public void Invoke(T0 arg0) { InvokePersistent(arg0); }
	}
}

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100);
	}

	public sealed class CanvasGroup : Behaviour
	{
		public bool blocksRaycasts = true;
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		protected virtual void OnEnable() { if (current == null) current = this; }
		protected virtual void OnDisable() { if (current == this) current = null; }
		/// <summary>No pointer over UI here unless the host says so (Engine.PointerOverUI).</summary>
		public bool IsPointerOverGameObject() { return Engine.PointerOverUI; }
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system argument is ignored and no data is kept, unlike Unity, where the event
		/// data holds its event system and selection state.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	// The editor's drag handlers: no drag events are raised here.
	public interface IBeginDragHandler : IEventSystemHandler { }
	public interface IDragHandler : IEventSystemHandler { }
	public interface IEndDragHandler : IEventSystemHandler { }

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);

		/// <summary>Calls the handler on each enabled component of target that implements T; true if any did.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			var hs = target.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled)).Cast<T>().ToArray();
			foreach (T h in hs) functor(h, eventData);
			return hs.Length > 0;
		}
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font;
		public TextAnchor alignment;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1 }
		public Sprite sprite;
		public Type type;
		public bool fillCenter = true;
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor;
		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.784f, 0.784f, 0.784f) };
			}
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour
	{
		public Graphic targetGraphic;
		public ColorBlock colors = ColorBlock.defaultColorBlock;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any click on an active button fires here: there is no interactable flag and no check
			// for the left pointer button, unlike Unity, which ignores other buttons and
			// non-interactable ones.
			if (IsActive()) onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;
		public ToggleGroup group { get { return m_Group; } }
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				// Turning off a group's last on toggle is refused, as in Unity when the group's
				// allowSwitchOff is false; this stub's ToggleGroup has no allowSwitchOff.
				if (!value && m_Group != null && IsActive() && !m_Group.ActiveToggles().Any(t => t != this)) return;
				m_IsOn = value;
				if (value && m_Group != null && IsActive()) m_Group.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive()) isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		IEnumerable<Toggle> Members() { return Object.FindObjectsOfType<Toggle>().Where(t => t.group == this && t.IsActive()); }
		public IEnumerable<Toggle> ActiveToggles() { return Members().Where(t => t.isOn).ToArray(); }
		public void NotifyToggleOn(Toggle toggle) { foreach (Toggle t in Members()) if (t != toggle && t.isOn) t.isOn = false; }
	}

	public class InputField : Selectable
	{
		public enum ContentType { Standard = 0, IntegerNumber = 2, DecimalNumber = 3, Password = 7, Pin = 8 }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[SerializeField] string m_Text = "";
		public Text textComponent;
		public Graphic placeholder;
		public ContentType contentType;
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public string text
		{
			get { return m_Text; }
			set
			{
				// The value is stored as given: content type only masks Password and Pin with
				// asterisks here, unlike Unity, which also drops characters the content type does
				// not allow.
				string v = value ?? "";
				if (textComponent != null) textComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin ? new string('*', v.Length) : v;
				if (placeholder != null) placeholder.enabled = v.Length == 0;
				if (m_Text == v) return;
				m_Text = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
