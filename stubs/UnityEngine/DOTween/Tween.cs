// Stand-in for DOTween (DG.Tweening): the tween itself. A tween waits out its delay, reads its
// start value, moves its target's value to the end value over its duration with its ease, loops
// (Restart or Yoyo, -1 for ever) and runs OnComplete once at the end. A tween whose target has been
// destroyed is killed without callbacks, as DOTween's safe mode does.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>The ease curves the game names; OutQuad is the default, as in DOTween.</summary>
	public enum Ease { Linear, OutQuad, InCubic, OutCubic, OutElastic }

	public enum LoopType { Restart, Yoyo }

	public abstract class Tween
	{
		internal Object m_Target;
		internal float m_Duration;
		internal float m_Delay;
		internal Ease m_Ease = Ease.OutQuad;
		internal int m_Loops = 1;
		internal LoopType m_LoopType;
		internal TweenCallback m_OnComplete;
		internal int m_CreatedFrame;
		internal bool m_Active = true;
		bool m_Started;
		float m_Elapsed;

		/// <summary>Reads the start value from the target.</summary>
		internal abstract void Begin();

		/// <summary>Sets the target's value at the eased position t (0 start, 1 end; elastic eases go past).</summary>
		internal abstract void Apply(float t);

		bool TargetLost { get { return m_Target == null; } }

		internal void Advance(float deltaTime)
		{
			if (!m_Active) return;
			if (TargetLost)
			{
				m_Active = false;
				return;
			}
			m_Elapsed += deltaTime;
			if (!m_Started)
			{
				if (m_Elapsed < m_Delay) return;
				m_Started = true;
				Begin();
			}
			float time = m_Elapsed - m_Delay;
			if (m_Loops > 0 && time >= m_Duration * m_Loops)
			{
				Finish();
				return;
			}
			int loop = 0;
			float position = 1f;
			if (m_Duration > 0f)
			{
				loop = (int)(time / m_Duration);
				position = time / m_Duration - loop;
			}
			if (m_LoopType == LoopType.Yoyo && loop % 2 == 1) position = 1f - position;
			Apply(Easing.Evaluate(m_Ease, position));
		}

		/// <summary>Jumps to the end of the last loop and runs OnComplete; tweens that loop for ever have no end.</summary>
		internal void Complete()
		{
			if (!m_Active || m_Loops < 0) return;
			if (TargetLost)
			{
				m_Active = false;
				return;
			}
			if (!m_Started)
			{
				m_Started = true;
				Begin();
			}
			Finish();
		}

		void Finish()
		{
			bool backwards = m_LoopType == LoopType.Yoyo && m_Loops % 2 == 0;
			Apply(backwards ? 0f : 1f);
			m_Active = false;
			if (m_OnComplete == null) return;
			try
			{
				m_OnComplete();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	public abstract class Tweener : Tween { }

	/// <summary>A tween of one value of type T, read and written through a getter and a setter.</summary>
	internal sealed class TweenerCore<T> : Tweener
	{
		readonly Func<T> m_Getter;
		readonly Action<T> m_Setter;
		readonly Func<T, T, float, T> m_Interpolate;
		readonly T m_End;
		T m_Start;

		internal TweenerCore(Object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> interpolate, T end, float duration)
		{
			m_Target = target;
			m_Getter = getter;
			m_Setter = setter;
			m_Interpolate = interpolate;
			m_End = end;
			m_Duration = duration;
			TweenManager.Add(this);
		}

		internal override void Begin() { m_Start = m_Getter(); }

		internal override void Apply(float t) { m_Setter(m_Interpolate(m_Start, m_End, t)); }
	}

	/// <summary>The ease curves, from a linear position in 0..1 to an eased one; each gives 0 at 0 and 1 at 1.</summary>
	internal static class Easing
	{
		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InCubic:
					return t * t * t;
				case Ease.OutCubic:
					t -= 1f;
					return t * t * t + 1f;
				case Ease.OutElastic:
					if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
					// A sine of period 0.3 whose swings about the end value halve every tenth of the way.
					const float period = 0.3f;
					return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - period / 4f) * 2f * Mathf.PI / period) + 1f;
				default:
					return t * (2f - t);
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null) t.m_Ease = ease;
			return t;
		}

		/// <summary>Waits delay seconds before starting; the start value is read once it has passed.</summary>
		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t != null) t.m_Delay = delay;
			return t;
		}

		/// <summary>Plays loops times (-1: for ever); a Yoyo loop plays every other time backwards.</summary>
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t == null) return t;
			t.m_Loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
			t.m_LoopType = loopType;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null) t.m_OnComplete = action;
			return t;
		}
	}

	public static class TweenExtensions
	{
		/// <summary>Stops the tween where it is; with complete, first jumps to its end and runs OnComplete.</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null) return;
			if (complete) t.Complete();
			t.m_Active = false;
		}
	}
}
