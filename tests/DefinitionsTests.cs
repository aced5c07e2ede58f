/*
 * Feeds the shipped Lua definitions through each loader's remote-source entry and checks that the
 * loader stores that exact text in its local file and compiles it into the game's objects: skill
 * prototypes, skill cards, gear, daily quest packs and the store catalog. The class fixture runs
 * the loaders' Init once before the first test. The tests then share the loaders' static state and
 * the store they fill, and run one at a time under the Harness assembly attribute.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DashLegends;
using EltaDex.Economy;
using EltaDex.Utils;
using UnityEngine;
using Xunit;

/// <summary>The boot's definition steps (GameBoot.InitSubSystems): the loaders register their Lua API.</summary>
public class DefinitionLoaders
{
    /// <summary>
    /// xUnit builds this once for the whole class and disposes nothing, so whatever the Init calls
    /// register stays for every test that follows.
    /// </summary>
    public DefinitionLoaders()
    {
        // Touching Harness runs its static constructor, which points persistentDataPath at a temp
        // folder for this process, so every definition file below is written there.
        Harness.Frames(1);
        Gear.Init();
        RemoteSettings.Init();
        DailyQuestMap.Init();
        SkillSystem.Init();
    }
}

/// <summary>
/// The shipped definitions (Assets/Resources/Definitions, StreamingAssets/skill-cards.lua) compile
/// through LuaMap and their loaders into the game's own objects, and each loader keeps its local copy.
/// </summary>
public class DefinitionsTests : IClassFixture<DefinitionLoaders>
{
    class Observer : IGameEvent { }

    /// <summary>
    /// The text of a TextAsset under Resources/Definitions; an unknown name makes Load return null,
    /// and reading .text then throws.
    /// </summary>
    static string Shipped(string name) => Resources.Load<TextAsset>("Definitions/" + name).text;

    [Fact]
    public void SkillsCompileIntoPrototypesWhoseBehavioursRun()
    {
        // Round trip: the remote load must store the source verbatim, and LoadLocalSource compiles
        // from that stored file, so the assertions below check what was read back from disk.
        string source = Shipped("skills");
        SkillSystem.LoadRemoteSource(source);
        Assert.Equal(source, File.ReadAllText(SkillSystem.DEFINITIONS_FILE));
        SkillSystem.LoadLocalSource();

        var star = SkillSystem.skillPrototypes["skill_collect_star"];
        Assert.Equal(new[] { "TARGET_COLLECTABLE_STAR" }, star.TargetTags);
        Assert.Equal(typeof(BEHAVIOUR_COLLIDE), star.OnCreateDefinitions.Single().BehaviourType);
        Assert.Equal(typeof(BEHAVIOUR_COLLECT), star.OnTargetDefinitions.Single().BehaviourType);
        Assert.True(star.LocalOnly);

        var boost = SkillSystem.skillPrototypes["skill_speed_boost"];
        // Picks the speed definition out of the cast definitions and builds a live behaviour from
        // it, so the parameters checked are the ones the behaviour carries.
        var speed = (BEHAVIOUR_SPEED)SkillBehaviour.Create(boost.OnCastDefinitions.Single(d => d.BehaviourType == typeof(BEHAVIOUR_SPEED)));
        Assert.Equal(1.5f, speed.Multiplier);
        Assert.Equal(3f, speed.Expire);
        // Turning a cast ID into its key and back must return the same ID.
        Assert.Equal("skill_speed_boost", SkillSystem.KeyToCastID(SkillSystem.CastIDToKey("skill_speed_boost")));

        foreach (var id in new[] { "skill_collect_orb", "skill_freeze", "skill_pet_" + Globals.DEFAULT_CHARACTER_PET, "skill_pet_tiger",
                                   "skill_" + Globals.DEFAULT_CHARACTER_INVENTORY, "skill_farah", "skill_mike", "skill_ari", "skill_glaive", "skill_pressure_mine" })
            Assert.True(SkillSystem.HasPrototype(id), id);
        // LuaMap answers with text, so the reward compares as the string "50".
        Assert.Equal("50", LuaMap.GetAsText("skill_golden_fleece_reward"));

        // A bare GameObject stands in for the racer: casting must add the modifier, and
        // deactivating all behaviours must remove it again.
        var racer = new GameObject("racer");
        SkillSystem.Cast("skill_golden_fleece", racer);
        Assert.True(SkillSystem.HasModifier(racer, SkillConstants.MODIFIER_GOLDEN_FLEECE));
        SkillSystem.DeactivateAllBehaviours(racer);
        Assert.False(SkillSystem.HasModifier(racer, SkillConstants.MODIFIER_GOLDEN_FLEECE));
        // Destroyed so that it does not stay in the scene for later tests.
        Object.Destroy(racer);

        // A child attached after a sibling has ended gets a network id of its own.
        var parent = SkillBehaviour.Create(typeof(BEHAVIOUR_SPEED)).SetLocal();
        // Trace: the parent gets two children, one of them is removed, and a third is added; its
        // network id must differ from the remaining sibling's, so ids are not reused after the
        // removal.
        var ended = parent.Add(typeof(BEHAVIOUR_SPEED)).SetLocal();
        var sibling = parent.Add(typeof(BEHAVIOUR_SPEED)).SetLocal();
        parent.RemoveChild(ended);
        Assert.NotEqual(sibling.networkID, parent.Add(typeof(BEHAVIOUR_SPEED)).SetLocal().networkID);
    }

    [Fact]
    public void SkillCardsLoadFromStreamingAssetsAndNameSkills()
    {
        SkillCards.Init();

        var card = SkillCards.CardsDefintions["card_speed_boost"];
        Assert.Equal((int)SkillCardType.ACTIVE, card.CardType);
        Assert.Equal((int)SkillCardRarety.NORMAL, card.Rarety);
        Assert.Equal("skill_speed_boost", card.SkillID);
        Assert.All(SkillCards.Cards, c => Assert.True(SkillSystem.HasPrototype(c.SkillID), c.SkillID));
        // The booster pack named with 9 must roll exactly nine cards.
        Assert.Equal(9, SkillCards.RollPack("booster_pack_9").Count);
    }

    [Fact]
    public void GearCompilesIntoTheMapAndIsKeptLocally()
    {
        string source = Shipped("gear");
        Gear.LoadRemoteSource(source);
        Assert.Equal(source, File.ReadAllText(Gear.DEFINITIONS_FILE));
        Gear.LoadLocalSource();

        var armor = Gear.map.Single(item => item.id == "bronze_armor");
        Assert.Equal(("Body", "RARE", 3, 60), (armor.slot, armor.rarety, armor.tier, armor.sellPrice));
        Assert.True(SkillSystem.HasPrototype(armor.skill));
        Assert.Equal("1", Gear.version);
        // Two items are drawn with a single rarity weight of 100, so every drawn item must come
        // out COMMON.
        var drop = Gear.GetRandomGear(new GearDropChance { Count = 2, Rarity = new List<float> { 100 } });
        Assert.All(drop, item => Assert.Equal("COMMON", item.rarety));
    }

    [Fact]
    public void DailyQuestsCompileWhenTheMapIsReady()
    {
        string source = Shipped("daily-quests");
        DailyQuestMap.SetSource(source);
        // Nothing is written by SetSource alone here; the file is checked only after Ready.
        DailyQuestMap.Ready();
        Assert.Equal(source, File.ReadAllText(Path.Combine(DailyQuestMap.LOCAL_PATH, DailyQuestMap.FILENAME)));

        var quest = DailyQuestMap.PACK[DailyQuestType.MEDIUM].Single(q => q.id == "play_races");
        Assert.Equal(4, quest.target);
        Assert.IsType<DAILY_QUEST_PLAY_RACE>(quest.trigger);
        Assert.Equal(AchievementRewardType.COINS, quest.rewards.Single().type);
        Assert.Equal("100", quest.rewards.Single().reward);
        Assert.True(DailyQuestMap.PACK[DailyQuestType.EASY].Count(q => q.requireLevel <= 1) >= 3);
    }

    [Fact]
    public void EconomyCompilesTheStoreCatalog()
    {
        string source = Shipped("economy");
        UserEconomy.FromRemoteSource(source);
        Assert.Equal(source, File.ReadAllText(Path.Combine(UserEconomy.LOCAL_PATH, UserEconomy.FILENAME)));

        var hero = Store.GetItemByID<LifetimePI>("character_" + Globals.DEFAULT_CHARACTER_INVENTORY);
        Assert.Equal(("character", "coins", 1500), (hero.Category, hero.CurrencyID, hero.Price));
        Assert.NotNull(Store.GetItemByID<LifetimePI>("pet_" + Globals.DEFAULT_CHARACTER_PET));
        var coins = Store.GetItemByID<CurrencyPackPI>("coins_pack_1");
        Assert.Equal(("diamonds", 10, "coins", 500), (coins.CurrencyID, coins.Price, coins.ItemCurrencyID, coins.Amount));
        Assert.Equal(300, Store.GetItemByID<ConsumablePI>("booster_pack_3").Price);
        Assert.NotNull(Store.GetItemByID<ConsumablePI>("cards_roll"));
        Assert.NotNull(Store.GetItemByID("unlock_gear_slot") as ConsumablePI);

        var offer = Store.GetItemByID<OfferPack>(Globals.STARTER_PACK_MEN);
        Assert.Equal(("offer_starter_pack_men_iap", 48, 3), (offer.ProductID, offer.HoursUntilExpire, offer.gifts.Count));
        Assert.NotNull(Store.GetItemByID<OfferPack>(Globals.STARTER_PACK_WOMEN));

        Assert.Equal(new[] { "coins", "diamonds" }, Store.GetRewardById("start_reward").Gifts.Select(g => g.ItemID));
        Assert.Equal(30, Store.GetRewardById("facebook_connect").Gifts[0].Amount);
        foreach (var id in new[] { "watch_ad", "place_1", "place_2", "place_3" })
            Assert.NotEmpty(Store.GetRewardById(id).Gifts);
        // The level reward looks up its gift by the level as a string key, here "3", which gives
        // 5.
        Assert.Equal(5, Store.GetRewardById("level").GetGiftForLevel("3").Amount);

        Assert.Equal(new[] { "gear_basic_pack", "gear_hero_pack", "gear_survivor_pack" }, Store.gear.Select(p => p.ItemId));
        Assert.Equal(("coins", 800f), (Store.gear[0].CurrencyID, Store.gear[0].Price));
        Assert.Equal("inapp", Store.gear[1].CurrencyID);
    }

    [Fact]
    public void TheStoreSourceRaisesStoreSourceReady()
    {
        var heard = new List<string>();
        var observer = new Observer();
        // The handler only records event type names, so the assertion below also fails on any
        // extra or repeated event.
        observer.On<UserEconomyEvent>("STORE_SOURCE_READY", e => heard.Add(e.type));

        RemoteSettings.BootComplete();
        // Unsubscribing right after BootComplete keeps events raised later from reaching the list.
        observer.UnsubscribeAll();

        Assert.Equal(new[] { "STORE_SOURCE_READY" }, heard);
        // BootComplete must also have filled the Soomla StoreInfo, both its currency packs and its
        // items by ID.
        var pack = Soomla.Store.StoreInfo.CurrencyPacks.Single(p => p.ItemId == "diamonds_pack_2");
        Assert.Equal(("diamonds", 300), (pack.CurrencyItemId, pack.CurrencyAmount));
        Assert.IsType<GearPack>(Soomla.Store.StoreInfo.GetItemByItemId("gear_survivor_pack"));
    }
}
