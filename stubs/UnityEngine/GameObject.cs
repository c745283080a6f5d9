// Stand-in for UnityEngine.GameObject: components, active state, tags, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_Active = true, m_Live, m_DontDestroy;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool live)
		{
			m_Name = name ?? "";
			m_Transform = new Transform { m_GameObject = this };
			m_Components.Add(m_Transform);
			if (live) Engine.MakeLive(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any int is kept here; Unity only accepts layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is kept as the tag here, and null becomes Untagged; Unity rejects a tag that
		/// is not defined.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }

		public bool activeSelf { get { return m_Active; } }
		// a prefab template (asset) is not in the scene: never active in hierarchy, though its children are searched as if it were
		public bool activeInHierarchy { get { return !m_IsAsset && ActiveChain; } }
		internal bool ActiveChain { get { var p = m_Transform.m_Parent; return m_Active && ((object)p == null || p.m_GameObject.ActiveChain); } }
		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			m_Active = value;
			if (m_Live) Engine.SyncTree(this);
		}

		// --- components ---
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType)) { Debug.LogError("AddComponent: '" + componentType + "' is not a component that can be added"); return null; }
			if (typeof(Transform).IsAssignableFrom(componentType)) return ReplaceTransform(componentType);
			foreach (var attr in componentType.GetCustomAttributes(true))
				if (attr.GetType().Name == "RequireComponent")
					foreach (var f in attr.GetType().GetFields())
						if (f.FieldType == typeof(Type) && f.GetValue(attr) is Type req && GetComponent(req) == null) AddComponent(req);
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (m_Live && c is MonoBehaviour mb) { Engine.s_Behaviours.Add(mb); Engine.Sync(mb); }
			return c;
		}
		Transform ReplaceTransform(Type t)
		{
			var old = m_Transform;
			if (t.IsInstanceOfType(old)) return old;
			var n = (Transform)Activator.CreateInstance(t, true);
			n.m_GameObject = this; n.m_Parent = old.m_Parent; n.m_Children.AddRange(old.m_Children);
			n.m_LocalPosition = old.m_LocalPosition; n.m_LocalRotation = old.m_LocalRotation; n.m_LocalScale = old.m_LocalScale;
			foreach (var ch in n.m_Children) ch.m_Parent = n;
			if ((object)n.m_Parent != null) n.m_Parent.m_Children[n.m_Parent.m_Children.IndexOf(old)] = n;
			m_Components[0] = n; m_Transform = n;
			old.m_Destroyed = true;
			return n;
		}

		public Component GetComponent(Type type) { foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c; return null; }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { foreach (var c in m_Components) if (!c.m_Destroyed && c.GetType().Name == type) return c; return null; }
		public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !ActiveChain) return null;
			var c = GetComponent(type);
			if (c != null) return c;
			foreach (var ch in m_Transform.m_Children) { c = ch.m_GameObject.GetComponentInChildren(type, includeInactive); if (c != null) return c; }
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { var r = new List<Component>(); CollectInChildren(type, includeInactive, r); return r.ToArray(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		void CollectInChildren(Type type, bool includeInactive, List<Component> r)
		{
			if (!includeInactive && !ActiveChain) return;
			foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) r.Add(c);
			foreach (var ch in m_Transform.m_Children) ch.m_GameObject.CollectInChildren(type, includeInactive, r);
		}
		public Component GetComponentInParent(Type type)
		{
			for (var t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.ActiveChain) continue;
				var c = t.m_GameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		// --- messages ---
		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		/// <summary>
		/// Receivers are called whatever the object's active state; Unity sends no messages to
		/// inactive objects.
		/// </summary>
		public void SendMessage(string methodName, SendMessageOptions options) { Engine.SendMessage(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(this, methodName, value, true, options); }

		// --- finding (live, active objects only) ---
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool rooted = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			foreach (var go in Engine.s_Objects.ToArray())
			{
				if (go.m_Destroyed || go.m_Name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				var t = go.m_Transform;
				int i = parts.Length - 2;
				for (; i >= 0; i--) { t = t.m_Parent; if ((object)t == null || t.m_GameObject.m_Name != parts[i]) break; }
				if (i < 0 && (!rooted || (object)t.m_Parent == null)) return go;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { var a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
		/// <summary>
		/// An undefined tag gives an empty array here, or null from FindGameObjectWithTag; Unity
		/// throws instead.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.s_Objects.Where(g => !g.m_Destroyed && g.m_Tag == tag && g.activeInHierarchy).ToArray(); }
	}
}
