// Stand-in for Unity's coroutines (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction),
// run by the Engine's frame loop: after Update (yield null, WaitForSeconds in virtual time, nested routines) and at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		enum Wait { NextFrame, Seconds, EndOfFrame, Routine }
		internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal MonoBehaviour m_Owner;
		internal bool m_Done;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		Wait m_Wait;
		double m_Until;
		Coroutine m_WaitFor;
		int m_LastFrame = -1;

		Coroutine() { }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if ((object)owner.m_GameObject != null && !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_Owner = owner };
			c.m_Stack.Push(routine);
			s_Running.Add(c);
			c.Advance();
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (var c in s_Running) if (ReferenceEquals(c.m_Owner, owner) && match(c)) c.m_Done = true;
		}

		void Advance()
		{
			m_LastFrame = Time.frameCount;
			while (!m_Done)
			{
				if (m_Stack.Count == 0) { Finish(); return; }
				var top = m_Stack.Peek();
				object cur;
				try
				{
					if (!top.MoveNext()) { m_Stack.Pop(); continue; }
					cur = top.Current;
				}
				catch (Exception e) { m_Done = true; Engine.LogScriptException(e); return; }
				if (cur is IEnumerator nested) { m_Stack.Push(nested); continue; }
				if (cur is Coroutine co) { if (co.m_Done) continue; m_WaitFor = co; m_Wait = Wait.Routine; return; }
				if (cur is WaitForSeconds w) { m_Until = Time.s_Time + w.m_Seconds - 1e-4; m_Wait = Wait.Seconds; return; }
				// Any other yielded value, null included, resumes after the next frame's Update.
				// Unity does the same for null and plain values, but there WaitForFixedUpdate
				// waits for the physics step and an AsyncOperation waits until it is done.
				m_Wait = cur is WaitForEndOfFrame ? Wait.EndOfFrame : Wait.NextFrame;
				return;
			}
		}

		// a routine waiting for this one goes on at once, as in Unity
		void Finish()
		{
			m_Done = true;
			foreach (var c in s_Running.ToArray()) if (!c.m_Done && c.m_Wait == Wait.Routine && c.m_WaitFor == this) c.Advance();
		}

		// endOfFrame=false: the pass after Update; true: the pass after LateUpdate (WaitForEndOfFrame).
		internal static void Tick(bool endOfFrame)
		{
			foreach (var c in s_Running.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed) { c.m_Done = true; continue; }
				if (endOfFrame != (c.m_Wait == Wait.EndOfFrame)) continue;
				if (!endOfFrame)
				{
					if (c.m_LastFrame == Time.frameCount) continue;
					if (c.m_Wait == Wait.Seconds && Time.s_Time < c.m_Until) continue;
					if (c.m_Wait == Wait.Routine && !c.m_WaitFor.m_Done) continue;
				}
				c.Advance();
			}
			s_Running.RemoveAll(c => c.m_Done);
		}
	}
}
