/*
 * Forwards informational text to Unity's console through Debug.Log.
 */
using UnityEngine;

namespace Assets.Casino.Scripts.Common
{
    public class Logger
    {
        public static void LogInfo(string info)
        {
            Debug.Log(info);
        }
    }
}
