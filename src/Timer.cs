using System;
using System.Collections.Generic;
using UnityEngine;

namespace StarUtil
{
	/// <summary>
	/// Calls onComplete once duration seconds have passed (game time, or real time), or every
	/// duration seconds when looped; onUpdate gets the seconds passed each frame until then. Timers
	/// tick on the frame loop by themselves, through a manager object that outlives scene loads and
	/// is made again if it is destroyed.
	/// </summary>
	public class Timer
	{
		public bool isDone { get; private set; }

		private readonly float _duration;
		private readonly bool _isLooped;
		private readonly bool _useRealTime;
		private readonly Action _onComplete;
		private readonly Action<float> _onUpdate;
		private float _elapsed;

		private Timer(float duration, Action onComplete, Action<float> onUpdate, bool isLooped, bool useRealTime)
		{
			_duration = duration;
			_isLooped = isLooped;
			_useRealTime = useRealTime;
			_onComplete = onComplete;
			_onUpdate = onUpdate;
		}

		public static Timer Register(float duration, Action onComplete, Action<float> onUpdate = null,
			bool isLooped = false, bool useRealTime = false)
		{
			Timer timer = new Timer(duration, onComplete, onUpdate, isLooped, useRealTime);
			TimerManager.Instance.Timers.Add(timer);
			return timer;
		}

		/// <summary>
		/// Ends the wait now: onComplete runs at once and the timer is done, looped or not.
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
			_elapsed += _useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
			_onUpdate?.Invoke(_elapsed);
			if (_elapsed < _duration)
			{
				return;
			}
			if (_isLooped)
			{
				_elapsed -= _duration;
			}
			else
			{
				isDone = true;
			}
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
