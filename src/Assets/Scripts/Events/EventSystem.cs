/*
 * Broadcasts events, each a type string plus a parameter string, to every subscriber of the static
 * launchedEvent.
 */
using UnityEngine;
using System;

public class EventSystem : Singleton<EventSystem> {

    public static event Action<string, string> launchedEvent;

    /// <summary>
    /// Launches an event.
    /// </summary>
    /// <param name="type">Type.</param>
	public static void LaunchEvent(string type, string parameters)
    {
        // Skipped when nobody has subscribed.
        if (launchedEvent != null)
        {
            launchedEvent(type, parameters);
        }
    }
}
