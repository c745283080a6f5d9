// Stand-in for UnityEngine.MonoBehaviour: the game's scripts; coroutines and Invoke run on the Engine's virtual-time frame loop.
using System.Collections;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_EnabledSent;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.CancelInvoke(this); }

		public static void print(object message) { Debug.Log(message); }
	}
}
