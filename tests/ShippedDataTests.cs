using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DashLegends;
using EltaDex.Economy;
using EltaDex.Utils;
using UnityEngine;
using Xunit;

/// <summary>What the data shipped under Assets/ gives the screens of the booted game: English terms and rewards.</summary>
[Collection("Booted game")]
public class ShippedDataTests
{
    [Fact]
    public void EveryTermTheCodeAndTheShippedDefinitionsLookUpHasEnglishText()
    {
        // The literal keys the code looks up with no text of its own to fall back on: L.T("key"),
        // L.T("key", null or ""), "key".T(). Keys are lowercase ids (a test scene passes display text).
        var literal = new Regex(@"L\s*\.\s*T\s*\(\s*""([a-z0-9_]+)""\s*(?:,\s*(?:\(string\)\s*)?(?:null|"""")\s*)?\)|""([a-z0-9_]+)""\.T\(\)");
        var keys = Directory.GetFiles(Path.Combine(Application.dataPath, "..", "src"), "*.cs", SearchOption.AllDirectories)
            .SelectMany(file => literal.Matches(File.ReadAllText(file))).Select(m => m.Groups[1].Value + m.Groups[2].Value).ToList();
        Assert.True(keys.Count > 100, keys.Count + " keys found");

        // The ids the shipped definitions give the screens, as the game loaded them.
        keys.AddRange(SkillCards.Cards.SelectMany(c => new[] { c.SkillID + "_title", c.SkillID + "_info" }));
        keys.AddRange(Gear.map.SelectMany(g => new[] { g.id + "_title", g.id + "_info" }));
        keys.AddRange(Store.gear.Select(pack => pack.ItemId + "_info"));
        keys.AddRange(Store.GetItemsByCategory("character").Concat(Store.GetItemsByCategory("pet"))
            .SelectMany(i => new[] { i.ItemID + "_title", i.ItemID + "_description", i.ItemID.Replace("character_", "skill_") + "_title" }));
        keys.AddRange(Soomla.Store.StoreInfo.CurrencyPacks.Select(p => p.ItemId + "_title"));
        keys.AddRange(DailyQuestMap.PACK.Values.SelectMany(quests => quests).SelectMany(q => new[] { q.title, q.info }));
        keys.AddRange(Achievements.GetItems().SelectMany(a => new[] { a.title, a.levels[0].info }));
        keys.AddRange(GameBalance.data.leagueDefinitions.Select(l => l.name));
        keys.AddRange(GameBalance.data.ProgressCheckpointsData.Select(c => c.title));

        var english = L.LanguagePack[SystemLanguage.English].terms;
        var missing = keys.Distinct().Where(key => !english.TryGetValue(key, out string text) || text == "" || text == key).ToList();
        Assert.Empty(missing);
    }

    static T View<T>() => ViewManager.Get().GetView<T>();

    [Fact]
    public void ALeagueReachedInARaceGivesItsReward()
    {
        // A player who has raced before, one league point short of the third league, whose reward is diamonds.
        ViewManager.HideAllModal();
        ViewManager.TransitionTo("Shop");
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Shop") && !ViewManager.IsViewVisible("HeroSelect")));
        UserPolicy.HasPassedLobbyTutorial = true;
        User.Current.analytics.games_played = 1;
        User.Current.league_id = 2;
        User.Current.league_points = GameBalance.GetLPForLeagueIDAdditive(2) - 1;
        var gift = Store.GetRewardById("league").GetGiftForLevel("3");
        Assert.Equal("diamonds", gift.ItemID);
        int diamonds = Store.GetItemBalance("diamonds");

        Object.FindObjectOfType<ShopView>().OnButton_Race();
        var shown = new List<string>();
        var results = (RaceResults)null;
        Assert.True(Harness.Until(() =>
        {
            // The progress popups (league, level, achievement, quest) tapped away as they come.
            foreach (var popup in new BaseView[] { View<ProgressView>(), View<ProgressSettingView>(), View<ProgressQuestView>(), View<AchievementUnlockedView>() })
                if (popup != null && popup.IsVisible && Time.frameCount % 10 == 0)
                {
                    if (popup is ProgressView) shown.Add(popup.GetLabel("Text_Description").text);
                    popup.OnClickAnywhere();
                }
            results = ViewManager.IsViewVisible("Race") ? View<RaceView>().GetComponentInChildren<RaceResults>(true) : null;
            return results != null && results.GetButton("Button_Home").interactable;
        }, 300), "no results");

        // The league's popup names it and hands out its gift.
        Assert.Equal(3, (int)User.Current.league_id);
        Assert.Contains(GameBalance.GetLeagueNameById(3), shown);
        Assert.Equal(diamonds + gift.Amount, Store.GetItemBalance("diamonds"));
        results.GetButton("Button_Home").onClick.Invoke();
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Shop")));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
