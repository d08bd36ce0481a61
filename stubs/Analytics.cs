// Stand-in for the analytics service: prints each event.
using System.Collections.Generic;

public static class Analytics
{
	public static void LogEvent(string eventName, Dictionary<string, string> parameters = null, bool timed = false)
	{
		UnityEngine.Debug.Log("[analytics] " + eventName);
	}
}
