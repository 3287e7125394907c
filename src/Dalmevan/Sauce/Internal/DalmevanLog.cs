/*
 * Writes each message to the Unity console, prefixed by its tag in square brackets.
 */
using UnityEngine;

namespace Dalmevan.Sauce.Internal
{
    internal static class DalmevanLog
    {
        public static void Log(string tag, string message)
        {
            Debug.Log("[" + tag + "] " + message);
        }
    }
}
