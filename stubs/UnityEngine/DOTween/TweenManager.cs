// Stand-in for DOTween (DG.Tweening): the ticking. As in Unity, a hidden "[DOTween]" object kept
// with DontDestroyOnLoad advances every live tween by Time.deltaTime in its Update. It is made on
// the first tween and made again once destroyed (UnityHost.Reset), dropping the old tweens then.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	internal static class TweenManager
	{
		static readonly List<Tween> s_Tweens = new List<Tween>();
		static DOTweenComponent s_Component;

		internal static void Add(Tween t)
		{
			if (s_Component == null)
			{
				s_Tweens.Clear();
				var go = new GameObject("[DOTween]", false);
				Object.DontDestroyOnLoad(go);
				s_Component = go.AddComponent<DOTweenComponent>();
			}
			t.m_CreatedFrame = Time.frameCount;
			s_Tweens.Add(t);
		}

		/// <summary>Kills the live tweens of the target; with complete, each first jumps to its end.</summary>
		internal static int Kill(Object target, bool complete)
		{
			int killed = 0;
			foreach (var t in s_Tweens.ToArray())
				if (t.m_Active && t.m_Target == target)
				{
					t.Kill(complete);
					killed++;
				}
			return killed;
		}

		/// <summary>Advances the tweens; one made during this frame waits for the next.</summary>
		internal static void Update(float deltaTime)
		{
			int frame = Time.frameCount;
			foreach (var t in s_Tweens.ToArray())
				if (t.m_CreatedFrame != frame) t.Advance(deltaTime);
			s_Tweens.RemoveAll(t => !t.m_Active);
		}
	}

	internal sealed class DOTweenComponent : MonoBehaviour
	{
		void Update() { TweenManager.Update(Time.deltaTime); }
	}
}
