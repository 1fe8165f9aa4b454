using UnityEngine;
using Firebase.Analytics;

/// <summary>
/// Analytics hook; gameplay reaches it through f_base.
/// </summary>
public class firebase : MonoBehaviour {

	public static firebase f_base;

	void Awake () 
	{
		f_base = this;
	}

	public void AnalyticsLevelUp()
	{
		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelUp);
	}
}
