// Stand-in for UnityEngine.Object: name, Unity's overloaded == (a destroyed object equals null), Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		static int s_NextId;
		internal string m_Name = "";
		internal bool m_Destroyed;
		internal bool m_IsAsset;   // loaded through Resources (prefab template, asset, placeholder): never live
		readonly int m_Id = System.Threading.Interlocked.Increment(ref s_NextId);

		Object NameOwner { get { var c = this as Component; return (object)c != null && (object)c.m_GameObject != null ? c.m_GameObject : this; } }
		public string name { get { return NameOwner.m_Name; } set { NameOwner.m_Name = value ?? ""; } }

		public override int GetHashCode() { return m_Id; }
		public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = (object)x == null, yn = (object)y == null;
			if (xn && yn) return true;
			if (yn) return x.m_Destroyed;
			if (xn) return y.m_Destroyed;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return o != null; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if ((object)obj != null) Engine.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if ((object)obj != null) Engine.DestroyNow(obj, allowDestroyingAssets); }

		public static Object Instantiate(Object original) { return Prefab.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Prefab.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Prefab.Clone(original, null, null); }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? ((target as Component) != null ? ((Component)target).gameObject : null);
			// Here a child object marks the root of its hierarchy, so the whole tree is kept;
			// Unity keeps only root objects this way and warns when given a child.
			if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static Object FindObjectOfType(Type type) { var a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { var a = FindObjectsOfType(typeof(T)); var r = new T[a.Length]; Array.Copy(a, r, a.Length); return r; }
		public static Object[] FindObjectsOfType(Type type)
		{
			var r = new List<Object>();
			foreach (var go in Engine.s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (var c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) r.Add(c);
			}
			return r.ToArray();
		}
	}
}
