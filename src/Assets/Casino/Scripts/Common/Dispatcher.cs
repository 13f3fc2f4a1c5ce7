using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Casino.Scripts.Common
{
    /// <summary>
    /// Runs actions on the main thread on a later frame; Invoke may be called from any thread.
    /// Instance is set in Awake and kept across scene loads.
    /// </summary>
    public class Dispatcher : MonoBehaviour
    {
        public static Dispatcher Instance { get; private set; }

        private readonly Queue<Action> actions = new Queue<Action>();

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }

        public void Invoke(Action action)
        {
            lock (actions)
            {
                actions.Enqueue(action);
            }
        }

        void Update()
        {
            Action[] due;
            lock (actions)
            {
                due = actions.ToArray();
                actions.Clear();
            }
            foreach (var action in due)
            {
                action();
            }
        }
    }
}
