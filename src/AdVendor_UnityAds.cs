/*
 * Wraps the Unity Ads SDK behind the AdVendor interface. Create is the entry point: it initializes
 * the SDK only on Android or iOS players where Unity Ads reports support, and it records success
 * in IsInit. Every show and availability method checks that flag first, so an instance built
 * anywhere else reports false or does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdVendor_UnityAds : AdVendor
{
    public const string ANDROID_GAME_ID = "YOUR_ANDROID_GAME_ID";
    public const string IOS_GAME_ID     = "YOUR_IOS_GAME_ID";

    /// <summary>
    /// Set to true only by Create after Advertisement.Initialize; instances from the public
    /// constructor keep false.
    /// </summary>
    private bool IsInit = false;

    public AdVendor_UnityAds() : base()
    {
    }

    /// <summary>
    /// Checks compatibility, initializes and then returns the instance. 
    /// </summary>
    /// <returns>a new instance</returns>
    public static AdVendor_UnityAds Create()
    {
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return new AdVendor_UnityAds();
        }

        if (!Advertisement.isSupported)
        {
            Debug.Log("Platform doesn't support UnityAds");
            return new AdVendor_UnityAds();
        }

        AdVendor_UnityAds instance = new AdVendor_UnityAds();
        // The game id is picked by runtime platform, and only Android and iOS players reach this
        // point.
        string gameId = (Application.platform == RuntimePlatform.Android) ? ANDROID_GAME_ID : IOS_GAME_ID;
        Advertisement.Initialize(gameId);
        Advertisement.debugLevel = Advertisement.DebugLevel.NONE;
        instance.IsInit = true;
        return instance;
    }

    /// <param name="options">Show options null by default</param>
    public override bool ShowAd(object options = null)
    {
        if (!IsInit)
        {
            return false;
        }

        // Even after initialization the SDK may have no ad loaded, and the caller then gets false
        // instead of a show call.
        if (!Advertisement.IsReady())
        {
            return false;
        }

        Advertisement.Show();
        return true;
    }

    /// <summary>
    /// Unlike ShowAd this does not check IsReady, so the result callback is the only signal of a
    /// failed show.
    /// </summary>
    public override void ShowIncentivizedAd(object options, Action OnComplete, Action OnCancel)
    {
        if (!IsInit)
        {
            return;
        }

        var unityOptions = new ShowOptions() { resultCallback = (UnityEngine.Advertisements.ShowResult result) =>  
        {
            switch (result)
            {
                // Any result other than Finished, including values this switch does not list,
                // counts as a cancel; either callback may be null.
                default:
                case ShowResult.Skipped:
                case ShowResult.Failed:

                    {
                        if (OnCancel != null)
                        {
                            OnCancel();
                        }
                    }
                    break;
                case ShowResult.Finished:
                    {
                        if (OnComplete != null)
                        {
                            OnComplete();
                        }
                    }
                    break;
            }

        }};

        Advertisement.Show(null, unityOptions);
    }

    public override bool IsAvailable()
    {
        if (!IsInit)
        {
            return false;
        }

        // All three SDK checks must pass, because IsInit alone does not mean an ad is loaded.
        return  Advertisement.isSupported && Advertisement.IsReady() && Advertisement.isInitialized;
    }
}
