// Stand-in for the ConsoliAds ad service: shows no ad; it logs and counts each interstitial asked for.
using UnityEngine;

public class ConsoliAds
{
	public static readonly ConsoliAds Instance = new ConsoliAds();
	public int interstitialsShown;

	public void ShowInterstitial(int sceneIndex)
	{
		interstitialsShown++;
		Debug.Log("Interstitial asked for (" + sceneIndex + ")");
	}
}
