// Stand-in for Unity's Animator (Mecanim): parameters are kept; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		T Get<T>(string n) { object v; return parameters.TryGetValue(n, out v) && v is T ? (T)v : default(T); }
		public void SetBool(string n, bool v) { parameters[n] = v; }
		public void SetInteger(string n, int v) { parameters[n] = v; }
		/// <summary>
		/// Triggers stay set here; Unity resets a trigger once a transition consumes it.
		/// </summary>
		public void SetTrigger(string n) { parameters[n] = true; }
		public bool GetBool(string n) { return Get<bool>(n); }
		public int GetInteger(string n) { return Get<int>(n); }
	}
}
