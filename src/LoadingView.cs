/*
 * Shows a loading screen with a progress slider and a random tip. Each LOADING_PROGRESS event sets
 * the slider from the event's first parameter and swaps the tip. Tips are the term keys containing
 * loading_text_ found in L.GetLanguage() and cached in the static LoadingTexts. The back button
 * quits the app once a user exists.
 */
using DashLegends;
using System.Collections.Generic;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class LoadingView : BaseView
{
    public static List<string> LoadingTexts = new List<string>();

    public Slider loadingSlider;
    public TMPro.TextMeshProUGUI loadingText;

    public override void AttachUIGameEvents()
    {
        // Clears earlier subscriptions so repeated attaches do not register handlers twice.
        this.UnsubscribeAll();
        
        this.On<UIEvent>("BACK_BUTTON", (e) =>
        {
            if (DashLegends.User.Current == null)
                return;

            Application.Quit();
        });

        this.On<ClientEvent>("LOADING_PROGRESS", (e) =>
        {
            loadingSlider.value = (float)e.eventParam1;
            L.SetText(loadingText, RandomLoadingText());
        });
    }

    public override void OnShow(object data)
    {
        L.SetText(loadingText, RandomLoadingText());
        LoadingScreen.Hide();
    }

    public static string RandomLoadingText()
    {
        string loading_text = "Loading...";
        if (L.IsInitialized == false)
            return loading_text;

        // The key list is built only while empty, so the first successful scan is reused by every
        // later call.
        if (LoadingTexts.Count == 0)
        {
            var language = L.GetLanguage();
            if (language == null)
                return loading_text;

            foreach (var term in language.terms)
            {
                if (term.Key != null && term.Key.Contains("loading_text_"))
                    LoadingTexts.Add(term.Key);
            }
        }

        if (LoadingTexts.Count == 0)
            return loading_text;

        // availableTexts is the same list object as LoadingTexts, so the shuffle reorders the
        // cached list itself.
        var availableTexts = LoadingTexts;
        
        ExtensionMethods.ShuffleWithSeed(availableTexts, Random.Range(0, 1000));

        loading_text = L.T(availableTexts[Random.Range(0, availableTexts.Count)]);

        return loading_text;
    }

    public override void OnHide()
    {
        ViewManager.DestroyView("Loading");
    }
}
