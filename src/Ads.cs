/*
 * Static ad manager that keeps a list of vendors, one active vendor, a persisted impression
 * counter and a list of filter predicates. Init loads the saved count, installs an impression
 * filter and creates the vendors. SetActiveVendor must then pick one of them before the
 * parameterless ShowAd does anything. Each show request bumps the counter first and then asks
 * ApplyFilters whether to skip, so filters see a count that includes the current request.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Ads
{
    private static string AD_IMPRESSION_KEY = "ad_impressions";
    private static int m_impressions = 0;

    public static int impressions
    {
        get
        {
            return m_impressions;
        }

        set
        {
            m_impressions = value;
            // Every change is written to PlayerPrefs, so the count carries over between sessions.
            PlayerPrefs.SetInt(AD_IMPRESSION_KEY, m_impressions);
        }
    }

    public static bool IsInitialized = false;

    private static List<AdVendor>           Vendors = new List<AdVendor>();
    private static List<Func<bool>>         Filters = new List<Func<bool>>();

    private static AdVendor                 ActiveVendor;
    public static bool                      Enabled = true;
  
    public static void Init()
    {
        if (IsInitialized)
        {
            return;
        }

        if (PlayerPrefs.HasKey(AD_IMPRESSION_KEY))
        {
            m_impressions = PlayerPrefs.GetInt(AD_IMPRESSION_KEY);
        }

        // Init replaces both lists, so any filter added through AddFilter before Init is dropped.
        Filters = new List<Func<bool>>() {
            FILTER_Impressions(3)
        };
        
        Vendors = new List<AdVendor>() {
            AdVendor_UnityAds.Create(),
            AdVendor_Chartboost.Create()
        };

        IsInitialized = true;
    }

    public static void SetActiveVendor(Type vendorType)
    {
        // Matches the exact runtime type, not subclasses; before Init the list is empty and this
        // only logs.
        AdVendor vendor = Vendors.Find(delegate (AdVendor item) {  return item.GetType() == vendorType; }); 
        
        if (vendor != null)
        {
            ActiveVendor = vendor;
        }
        else
        {
            Debug.Log("Invalid ad vendor type");
        }
    }

    public static void ShowAd(object options = null)
    {
        if (!IsInitialized)
        {
            return;
        }

        if (ActiveVendor == null)
        {
            return;
        }

        // The count goes up even when a filter then blocks the ad.
        impressions++;

        if (ApplyFilters())
        {
            return;
        }
        
        ActiveVendor.ShowAd(options);
    }

    public static void ShowIncAd(AdVendor vendor, object options = null, Action OnComplete = null, Action OnCancel = null)
    {
        vendor.ShowIncentivizedAd(options, OnComplete, OnCancel);
    }

    public static AdVendor GetFirstReadyVendor()
    {
        if (Application.isEditor)
        {
            return null;
        }

        // List order sets priority, so the Unity Ads vendor is tried before the Chartboost one.
        for (var i = 0; i < Vendors.Count; i++)
        {
            if (Vendors[i] == null)
            {
                continue;
            }

            if (Vendors[i].IsAvailable())
            {
                return Vendors[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Allows you to show an ad with a specific vendor
    /// </summary>
    public static void ShowAd(AdVendor vendor, object options = null)
    {
        // This overload skips the IsInitialized and active vendor checks, but ApplyFilters still
        // runs its filters only when an active vendor is set.
        impressions++;

        if (ApplyFilters())
        {
            return;
        }

        if (vendor != null)
        {
            vendor.ShowAd(options);
        }
    }

    #region Filtering
    public static void AddFilter(Func<bool> filter)
    {
        Filters.Add(filter);
    }

    public static void RemoveFilter(Func<bool> filter)
    {
        // Lookup uses delegate equality, so only an equal delegate to the one passed to AddFilter
        // is found, and only the first match is removed.
        int filterIndex = Filters.IndexOf(filter);

        if (filterIndex == -1)
        {
            return;
        }

        Filters.RemoveAt(filterIndex);
    }

    /// <summary>
    /// Returns true if an ad should not be shown
    /// </summary>
    public static bool ApplyFilters()
    {
        // With ads disabled this returns true. With no active vendor, nothing is filtered and this returns false.
        if (!Enabled)
        {
            return true;
        }

        if (ActiveVendor == null)
        {
            return false;
        }

        for (int i = 0; i < Filters.Count; i++)
        {
            // The first filter that returns true stops the loop and blocks the ad.
            if (Filters[i]())
            {
                return true;
            }
        }
        
        return false;
    }

    public static Func<bool> FILTER_Impressions(int showRate = 5)
    {
        return ()=>
        {
            // Blocks unless the count is a multiple of showRate. With showRate 3 and a count
            // starting at 0, requests one and two are blocked and the third, at count 3, is shown.
            // A showRate of 0 makes the modulo throw.
            return (impressions % showRate != 0);
        };
    }
    #endregion
}
