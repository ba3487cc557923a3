/*
 * Shows rewarded videos through Unity Ads and always answers through the callback. A VIP pass
 * counts as a watched ad without showing one. A watched ad records the current time under its
 * AdTimerType in the save.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{
	public static AdManager inst = null;
	public string rewardedPlacement = "rewardedVideo";
	public bool skipInterstitial = false;

	void Awake()
	{
		inst = this;
	}

	public bool IsAdAvailable
	{
		get { return Advertisement.IsReady(rewardedPlacement); }
	}

	// Always calls back: true once the ad was watched to the end (VIPs skip the ad).
	public void PlayVideoAd(AdTimerType type, Action<bool> callback)
	{
		if (GM.inst.currentSaveData.vipPass)
		{
			OnAdFinished(type, callback, true);
			return;
		}
		if (!IsAdAvailable)
		{
			// With no ad ready, the caller hears false and no time is recorded.
			callback(false);
			return;
		}
		ShowOptions options = new ShowOptions();
		// Only ShowResult.Finished counts; a skipped or failed ad reports false.
		options.resultCallback = result => OnAdFinished(type, callback, result == ShowResult.Finished);
		Advertisement.Show(rewardedPlacement, options);
	}

	void OnAdFinished(AdTimerType type, Action<bool> callback, bool watched)
	{
		if (watched)
			GM.inst.currentSaveData.SetLastAdTime(type, GM.inst.GetNowTime());
		callback(watched);
	}
}
