// Stand-in for Firebase Analytics: logs each event's name instead of sending it.
namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public const string EventLevelUp = "level_up";

		public static void LogEvent(string name) => UnityEngine.Debug.Log("Analytics event: " + name);
	}
}
