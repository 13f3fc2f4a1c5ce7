// Stand-in for the Unity engine (Coroutine and the yield instructions): a coroutine steps its
// IEnumerator stack on the frame loop and waits on what each step yields.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		object m_Wait;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_Stack.Push(routine);
		}

		internal void Stop()
		{
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
		}

		internal bool IsReady
		{
			get
			{
				switch (m_Wait)
				{
					case null: return true;
					case WaitForSeconds w: return Time.time >= w.m_ResumeAt;
					case Coroutine c: return c.m_Done;
					case AsyncOperation op: return op.isDone;
					default: return true;
				}
			}
		}

		/// <summary>Runs the top routine until it yields something to wait on, or ends.</summary>
		internal void Advance()
		{
			m_Wait = null;
			while (!m_Done)
			{
				var top = m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (m_Done) return;
				if (!more)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0) { Stop(); return; }
					continue;
				}
				var current = top.Current;
				if (current is IEnumerator nested && !(current is Coroutine))
				{
					m_Stack.Push(nested);
					continue;
				}
				if (current is WaitForSeconds w) w.m_ResumeAt = Time.time + w.m_Seconds;
				m_Wait = current;
				return;
			}
		}
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		internal float m_ResumeAt;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() { }
	}

	/// <summary>A scene load or other operation that finishes on a later frame.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;

		public bool isDone { get { return m_IsDone; } }

		public float progress { get { return m_Progress; } }

		internal void Finish()
		{
			m_Progress = 1f;
			m_IsDone = true;
		}
	}
}
