// HOST PART, not Unity's API: the stand-in's frame loop, in the Unity player's place. The host (Play/) and the tests drive it:
// Step() runs one frame of virtual time (1/30 s), Run/RunUntil run many, Reset() starts over (tests), SceneLoading asks the
// host for a scene's root prefabs on Application.LoadLevel. It also holds the live objects and sends Unity's messages
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnLevelWasLoaded) found by reflection, private too.
// Exceptions thrown by game scripts are caught and logged (Debug.LogException → LogErrors) and the frame goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static partial class Engine
	{
		public const float FrameTime = 1f / 30f;

		/// <summary>Raised by Application.LoadLevel once the old scene is gone: the host instantiates that scene's root prefabs.</summary>
		public static event Action<string> SceneLoading;
		/// <summary>Scene names in build order (Application.loadedLevel = index of the loaded name).</summary>
		public static readonly List<string> SceneNames = new List<string>();
		/// <summary>Messages of Debug.LogError and Debug.LogException since the last Reset.</summary>
		public static readonly List<string> LogErrors = new List<string>();

		internal static event Action FrameStarted, FrameEnded, ResetHooks;

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static bool s_Resetting;

		// --- work in flight (HTTP/WWW stand-ins): RunUntil lets real time pass while Busy > 0 ---
		static int s_Busy;
		static readonly object s_BusyLock = new object();
		public static int Busy { get { return Volatile.Read(ref s_Busy); } }
		public static void BeginWork() { Interlocked.Increment(ref s_Busy); }
		public static void EndWork() { Interlocked.Decrement(ref s_Busy); lock (s_BusyLock) Monitor.PulseAll(s_BusyLock); }

		// --- the frame loop ---
		public static void Step()
		{
			Time.Advance();
			FrameStarted?.Invoke();
			for (int pass = 0; pass < 10; pass++)
			{
				var toStart = s_Behaviours.Where(b => !b.m_Started && b.m_EnabledSent && !b.m_Destroyed).ToArray();
				if (toStart.Length == 0) break;
				foreach (var b in toStart) if (!b.m_Started && b.m_EnabledSent && !b.m_Destroyed) { b.m_Started = true; Send(b, "Start"); }
			}
			SendToRunning("Update");
			Coroutine.Tick(false);
			RunInvokes();
			SendToRunning("LateUpdate");
			Coroutine.Tick(true);
			RunDestroys();
			Application.RunPendingLoad();
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			FrameEnded?.Invoke();
		}
		static void SendToRunning(string message)
		{
			foreach (var b in s_Behaviours.ToArray())
				if (b.m_Started && b.m_EnabledSent && !b.m_Destroyed) Send(b, message);
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
			for (int i = 0; i < frames; i++) { Step(); WaitForWork(); }
		}

		/// <summary>Steps frames until condition() is true (checked before each frame) or maxSeconds of virtual time pass.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			int frames = (int)Math.Ceiling(maxSeconds / FrameTime - 1e-4);
			for (int i = 0; i < frames; i++)
			{
				if (condition()) return true;
				Step();
				WaitForWork();
			}
			return condition();
		}
		static void WaitForWork()
		{
			if (Busy <= 0) return;
			lock (s_BusyLock) if (Busy > 0) Monitor.Wait(s_BusyLock, 20);
		}

		/// <summary>Destroys every object (DontDestroyOnLoad ones too), clears caches, time, scene and LogErrors; reloads PlayerPrefs.</summary>
		public static void Reset()
		{
			s_Resetting = true;
			try
			{
				foreach (var go in s_Objects.ToArray()) if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null) DestroyGameObject(go);
				foreach (var go in s_Objects) { go.m_Destroyed = true; foreach (var c in go.m_Components) c.m_Destroyed = true; }
			}
			finally { s_Resetting = false; }
			s_Objects.Clear(); s_Behaviours.Clear(); Coroutine.s_Running.Clear(); s_Invokes.Clear(); s_Destroys.Clear();
			Resources.ClearCache();
			Time.Reset();
			Application.ResetState();
			ResetHooks?.Invoke();
			PlayerPrefs.Load();
			lock (LogErrors) LogErrors.Clear();
		}

		// --- lifecycle ---
		internal static void MakeLive(GameObject go)
		{
			go.m_Live = true; go.m_IsAsset = false;
			s_Objects.Add(go);
			foreach (var c in go.m_Components) if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
		}

		/// <summary>Brings a MonoBehaviour's messages in line with its state: Awake once active, OnEnable/OnDisable as it is running or not.</summary>
		internal static void Sync(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !mb.m_GameObject.m_Live) return;
			bool active = mb.m_GameObject.activeInHierarchy;
			if (active && !mb.m_Awoken) { mb.m_Awoken = true; Send(mb, "Awake"); if (mb.m_Destroyed) return; active = mb.m_GameObject.activeInHierarchy; }
			bool run = active && mb.m_Enabled;
			if (run && !mb.m_EnabledSent) { mb.m_EnabledSent = true; Send(mb, "OnEnable"); }
			else if (!run && mb.m_EnabledSent) { mb.m_EnabledSent = false; Send(mb, "OnDisable"); }
			if (!mb.m_GameObject.activeInHierarchy) Coroutine.Stop(mb, c => true);
		}
		internal static void SyncTree(GameObject go)
		{
			if (go.m_Destroyed) return;
			foreach (var c in go.m_Components.ToArray()) if (c is MonoBehaviour mb) Sync(mb);
			foreach (var ch in go.m_Transform.m_Children.ToArray()) SyncTree(ch.m_GameObject);
		}

		// --- destroying ---
		sealed class PendingDestroy { public Object obj; public double due; }
		static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();

		internal static void ScheduleDestroy(Object obj, float delay) { s_Destroys.Add(new PendingDestroy { obj = obj, due = Time.s_Time + delay - 1e-4 }); }
		static void RunDestroys()
		{
			foreach (var d in s_Destroys.ToArray())
				if (d.due <= Time.s_Time) { s_Destroys.Remove(d); DestroyNow(d.obj, false); }
		}
		internal static void DestroyNow(Object obj, bool allowAssets)
		{
			if (obj.m_Destroyed) return;
			var comp = obj as Component;
			if (!allowAssets && (obj.m_IsAsset || ((object)comp != null && (object)comp.m_GameObject != null && comp.m_GameObject.m_IsAsset)))
			{ Debug.LogError("Destroying assets is not permitted to avoid data loss (" + obj.name + ")"); return; }
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
			else if ((object)comp != null)
			{
				var mb = comp as MonoBehaviour;
				if ((object)mb != null && mb.m_EnabledSent) { mb.m_EnabledSent = false; Send(mb, "OnDisable"); }
				if ((object)mb != null && mb.m_Awoken) Send(mb, "OnDestroy");
				comp.m_Destroyed = true;
				if ((object)comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
			}
			else obj.m_Destroyed = true;
		}
		static void DestroyGameObject(GameObject root)
		{
			var all = new List<GameObject>();
			Collect(root, all);
			var mbs = all.SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToArray();
			foreach (var mb in mbs) if (mb.m_EnabledSent && !mb.m_Destroyed) { mb.m_EnabledSent = false; Send(mb, "OnDisable"); }
			foreach (var mb in mbs) if (mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnDestroy");
			foreach (var g in all) { g.m_Destroyed = true; foreach (var c in g.m_Components) c.m_Destroyed = true; }
			var p = root.m_Transform.m_Parent;
			if ((object)p != null) p.m_Children.Remove(root.m_Transform);
		}
		static void Collect(GameObject go, List<GameObject> all)
		{
			if (go.m_Destroyed) return;
			all.Add(go);
			foreach (var ch in go.m_Transform.m_Children.ToArray()) Collect(ch.m_GameObject, all);
		}
		internal static void DestroyScene()
		{
			foreach (var go in s_Objects.ToArray())
				if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && !go.m_DontDestroy) DestroyGameObject(go);
		}

		// --- Invoke / InvokeRepeating ---
		sealed class PendingInvoke { public MonoBehaviour mb; public string name; public double due; public float repeat; public bool cancelled; }
		static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();

		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat)
		{ s_Invokes.Add(new PendingInvoke { mb = mb, name = name, due = Time.s_Time + time - 1e-4, repeat = repeat }); }
		internal static void CancelInvoke(MonoBehaviour mb)
		{ foreach (var i in s_Invokes) if (ReferenceEquals(i.mb, mb)) i.cancelled = true; }
		static void RunInvokes()
		{
			foreach (var i in s_Invokes.ToArray())
			{
				if (i.cancelled || i.due > Time.s_Time) continue;
				if (i.mb.m_Destroyed) { i.cancelled = true; continue; }
				if (i.repeat > 0f) i.due += i.repeat; else i.cancelled = true;
				var m = FindMethod(i.mb.GetType(), i.name, false);
				if (m == null || m.GetParameters().Length != 0) { Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called."); continue; }
				Call(i.mb, m, null);
			}
			s_Invokes.RemoveAll(i => i.cancelled);
		}

		// --- messages ---
		static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();

		/// <summary>The instance method named so (any visibility, base classes too, 0 or 1 parameter); with withArg the 1-parameter form is preferred.</summary>
		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			var key = (type, name, withArg);
			lock (s_Methods)
			{
				if (s_Methods.TryGetValue(key, out var found)) return found;
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					var ms = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToArray();
					if (ms.Length == 0) continue;
					found = ms.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? ms[0];
					break;
				}
				return s_Methods[key] = found;
			}
		}

		internal static void Send(MonoBehaviour mb, string message)
		{
			var m = FindMethod(mb.GetType(), message, false);
			if (m != null) Call(mb, m, null);
		}

		/// <summary>Calls m on mb with arg when m takes a parameter; a returned IEnumerator starts as a coroutine. Exceptions are logged.</summary>
		internal static void Call(MonoBehaviour mb, MethodInfo m, object arg)
		{
			try
			{
				var ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1) args = new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				var r = m.Invoke(mb, args);
				if (r is IEnumerator e) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { LogScriptException(ex.InnerException ?? ex); }
			catch (Exception ex) { LogScriptException(ex); }
		}

		internal static void LogScriptException(Exception e) { if (!s_Resetting) Debug.LogException(e); }

		internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
				var m = FindMethod(mb.GetType(), name, hasValue);
				if (m == null) continue;
				received = true;
				Call(mb, m, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}

		internal static void Broadcast(string message, object arg)
		{
			foreach (var b in s_Behaviours.ToArray())
			{
				if (b.m_Destroyed || !b.m_GameObject.activeInHierarchy) continue;
				var m = FindMethod(b.GetType(), message, arg != null);
				if (m != null) Call(b, m, arg);
			}
		}
	}
}
