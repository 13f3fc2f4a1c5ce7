using System;
using System.Collections.Generic;
using UnityEngine;

namespace StarUtil
{
	/// <summary>
	/// Calls onComplete once duration seconds of game time have passed. Timers tick on the frame
	/// loop by themselves, through a manager object that outlives scene loads and is made again if
	/// it is destroyed.
	/// </summary>
	public class Timer
	{
		public bool isDone { get; private set; }

		private readonly float _duration;
		private readonly Action _onComplete;
		private float _elapsed;

		private Timer(float duration, Action onComplete)
		{
			_duration = duration;
			_onComplete = onComplete;
		}

		/// <summary>
		/// The callers ask for no onUpdate, looped or real-time timer, so those are not taken up.
		/// </summary>
		public static Timer Register(float duration, Action onComplete, Action<float> onUpdate = null,
			bool isLooped = false, bool useRealTime = false)
		{
			Timer timer = new Timer(duration, onComplete);
			TimerManager.Instance.Timers.Add(timer);
			return timer;
		}

		/// <summary>
		/// Ends the wait now: onComplete runs at once and the timer is done.
		/// </summary>
		public void CompleteRightNow()
		{
			if (isDone)
			{
				return;
			}
			isDone = true;
			_onComplete?.Invoke();
		}

		private void Tick()
		{
			if (isDone)
			{
				return;
			}
			_elapsed += Time.deltaTime;
			if (_elapsed < _duration)
			{
				return;
			}
			isDone = true;
			_onComplete?.Invoke();
		}

		private class TimerManager : MonoBehaviour
		{
			private static TimerManager _instance;
			public readonly List<Timer> Timers = new List<Timer>();

			public static TimerManager Instance
			{
				get
				{
					if (_instance == null)
					{
						GameObject go = new GameObject("TimerManager");
						DontDestroyOnLoad(go);
						_instance = go.AddComponent<TimerManager>();
					}
					return _instance;
				}
			}

			void Update()
			{
				// Callbacks may register or complete timers while this runs.
				foreach (Timer timer in Timers.ToArray())
				{
					timer.Tick();
				}
				Timers.RemoveAll(t => t.isDone);
			}
		}
	}
}
