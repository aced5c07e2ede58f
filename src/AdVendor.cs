/*
 * Declares the ad provider contract: plain ads, rewarded ads with callbacks, and availability.
 */
using UnityEngine;
using System;

public abstract class AdVendor{

	public abstract bool ShowAd(object options = null);
	public abstract void ShowIncentivizedAd(object options = null, Action OnComplete = null, Action OnCancel = null);
	public abstract bool IsAvailable();
}
