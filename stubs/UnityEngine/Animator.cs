// Stand-in for Unity's Animator (Mecanim): parameters and the current state name are kept; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }

	public struct AnimatorStateInfo
	{
		internal string name, tag;
		public int fullPathHash { get { return Animator.StringToHash(name ?? ""); } }
		public int nameHash { get { return fullPathHash; } }
		public int shortNameHash { get { return Animator.StringToHash(ShortName); } }
		public int tagHash { get { return Animator.StringToHash(tag ?? ""); } }
		public float normalizedTime, length, speed;
		public bool loop;
		string ShortName { get { string n = name ?? ""; int i = n.LastIndexOf('.'); return i < 0 ? n : n.Substring(i + 1); } }
		public bool IsName(string n) { return n == name || n == ShortName; }
		public bool IsTag(string t) { return t == tag; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly Dictionary<int, string> states = new Dictionary<int, string>();
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		public bool applyRootMotion;
		public int layerCount { get { return 1; } }

		public static int StringToHash(string s)
		{
			unchecked { uint h = 2166136261; foreach (char c in s) h = (h ^ c) * 16777619; return (int)h; }
		}
		T Get<T>(string n) { object v; return parameters.TryGetValue(n, out v) && v is T ? (T)v : default(T); }
		public void SetBool(string n, bool v) { parameters[n] = v; }
		public void SetInteger(string n, int v) { parameters[n] = v; }
		public void SetFloat(string n, float v) { parameters[n] = v; }
		public void SetTrigger(string n) { parameters[n] = true; }
		public void ResetTrigger(string n) { parameters[n] = false; }
		public bool GetBool(string n) { return Get<bool>(n); }
		public int GetInteger(string n) { return Get<int>(n); }
		public float GetFloat(string n) { return Get<float>(n); }
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { states[Math.Max(layer, 0)] = stateName; }
		public void CrossFade(string stateName, float duration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateName, layer); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			string s; states.TryGetValue(layer, out s);
			return new AnimatorStateInfo { name = s, speed = speed, normalizedTime = 0, length = 0 };
		}
		public bool IsInTransition(int layer) { return false; }
		public void Rebind() { parameters.Clear(); states.Clear(); }
	}

}
