// Stand-in for UnityEngine.Analytics.Analytics: custom events are dropped (no analytics service).
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
		}
	}
}
