/*
 * A button script that plays a rewarded ad and grants the "watch_ad" store reward in the ad's
 * completion callback. Awake caches the Button component.
 */
using UnityEngine;
using UnityEngine.UI;

using EltaDex.Utils;
using EltaDex.Economy;

using DashLegends;

public class WatchAdButton : MonoBehaviour {

    Button b;

    void Awake() {

        b = GetComponent<Button>();

    }

    public void WatchAd() {

        UserEconomy.ShowIncentivizedAd(() => {

            Store.GiveReward("watch_ad");

        });

    }
}
