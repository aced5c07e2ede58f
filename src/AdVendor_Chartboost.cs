/*
 * Wraps Chartboost as a lazily created singleton ad vendor. Create subscribes the SDK event
 * handlers once. Rewarded-video outcomes then go to the static OnComplete or OnCancel callbacks
 * stored by the latest ShowIncentivizedAd call. A rewarded video is cached after initialization,
 * after each completion, and whenever an availability check fails.
 */
using UnityEngine;
using System;
using ChartboostSDK;

public class AdVendor_Chartboost : AdVendor {

	/// <summary>
	/// These are shared across calls, and each ShowIncentivizedAd overwrites them, so only the
	/// latest request's callbacks fire.
	/// </summary>
	public static Action OnComplete;
	public static Action OnCancel;

	private static AdVendor_Chartboost provider;

	static bool IsInit = false;

	public static AdVendor_Chartboost Create()
	{
		// Repeat calls return the existing instance without re-subscribing handlers or re-creating
		// the SDK.
		if(IsInit){
			return provider;
		}
		SetupEvents();
		provider = new AdVendor_Chartboost();
		Chartboost.CreateWithAppId("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE");
		IsInit = true;
		
		return provider;
	}
	
	static void SetupEvents()
	{
		Chartboost.didInitialize +=Chartboost_didInitialize;
		
		Chartboost.didFailToLoadRewardedVideo+= didFailToLoadRewardedVideo;
		Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
		Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
		Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
	}
	
	static void didFailToLoadRewardedVideo (CBLocation location,CBImpressionError error) {
		if(OnCancel!=null)
			OnCancel ();
	}
	
	static void Chartboost_didInitialize (bool obj) {
		Chartboost.cacheRewardedVideo(CBLocation.Default);
	}
	
	static void didCloseRewardedVideo (CBLocation location) {
		if(OnCancel!=null)
			OnCancel();
	}
	
	static void didDismissRewardedVideo (CBLocation location)
	{
		if(OnCancel!=null)
			OnCancel();
	}

	static void didCompleteRewardedVideo (CBLocation location, int reward)
	{
		if(OnComplete!=null)
			OnComplete();
		// Caches the next rewarded video so a later IsAvailable check can succeed.
		Chartboost.cacheRewardedVideo(CBLocation.Default);	
	}

	
	public override bool ShowAd(object options = null)
	{
		// Returns false without showing when another Chartboost view is already visible.
		if(Chartboost.isAnyViewVisible ())
			return false;
		Chartboost.showInterstitial(CBLocation.HomeScreen);
		return true;
	}
	public override void ShowIncentivizedAd(object options = null, Action OnComplete = null, Action OnCancel = null)
	{	
		if(!IsInit){
			return;
		}
		AdVendor_Chartboost.OnComplete = OnComplete;
		AdVendor_Chartboost.OnCancel = OnCancel;

		Chartboost.showRewardedVideo(CBLocation.Default);
	}
	public override bool IsAvailable()
	{
		var r = Chartboost.isInitialized() && Chartboost.hasRewardedVideo(CBLocation.Default);
		if(!r){
			Chartboost.cacheRewardedVideo(CBLocation.Default);
		}
		return r;
	}


}
