using System.Linq;
using System.Text.Json.Nodes;
using DashLegends;
using EltaDex.Economy;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The shop and economy jobs, run on the booted game from the Shop screen, where every race ends.</summary>
[Collection("Booted game")]
public class ShopTests
{
    readonly BootFixture game;
    public ShopTests(BootFixture game) { this.game = game; }

    JsonObject ServerUser => game.Server.State.UserDocument(User.Current.id);

    /// <summary>
    /// Frames at the player's pace, as the game spaces its requests in real time, until the condition
    /// holds: what a job sends then reaches the server stand-in in the order the job sent it.
    /// </summary>
    static void Until(System.Func<bool> condition, string what)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 10, what);
            EngineLoop.Step();
            System.Threading.Thread.Sleep(15);
        }
    }

    void ServerKeeps(System.Func<JsonObject, bool> kept) => Until(() => kept(ServerUser), "the server stand-in did not get the change");

    static int Item(JsonObject user, string id) => (int?)user["economy"]?["items"]?[id] ?? -1;
    static int Balance(string id) => Store.GetItemBalance(id);

    /// <summary>The Shop screen, shown as a race's end shows it; the job's errors are counted from here.</summary>
    static ShopView OnShop(bool again = false)
    {
        ViewManager.HideAllModal();
        Harness.Frames(2);
        if (again && ViewManager.IsViewVisible("Shop")) ViewManager.TransitionTo("Cards");
        Until(() => !again || !ViewManager.IsViewVisible("Shop"), "the Shop stays");
        if (!ViewManager.IsViewVisible("Shop")) ViewManager.TransitionTo("Shop");
        Until(() => ViewManager.IsViewVisible("Shop") && !ViewManager.IsViewVisible("Loading"), "no Shop");
        Harness.Frames(2);
        ViewManager.CloseAnyGenericDialog();
        Harness.Frames(2);
        EngineLoop.Exceptions.Clear();
        return Object.FindObjectOfType<ShopView>();
    }

    static T Child<T>(Component root, System.Func<T, bool> match) where T : Component =>
        root.GetComponentsInChildren<T>(true).First(match);

    static void Tap(Component root, string name)
    {
        root.GetComponentsInChildren<UnityEngine.UI.Button>(true).First(b => b.name == name).onClick.Invoke();
        Harness.Frames(2);
    }

    [Fact]
    public void PickAndBuyACharacterInTheShop()
    {
        var shop = OnShop();
        Store.Give("coins", 2000 - Balance("coins"));
        Store.Give("diamonds", 10 - Balance("diamonds"));
        var characters = Child<ShopItemCarrousel>(shop, c => c.ItemsCategory == "character");
        var info = Child<ShopCharacterInfo>(shop, i => i.category == "character");

        // An unowned hero shows its price; buying it takes its coins and makes it the player's hero.
        Tap(characters, "character_farah");
        Assert.True(info.GetButton("Button_Buy").gameObject.activeSelf);
        Tap(info, "Button_Buy");
        Assert.Equal(500, Balance("coins"));
        Assert.Equal(1, Balance("character_farah"));
        Assert.Equal("farah", User.Current.inventory);
        Assert.Contains("\"inventory\":\"farah\"", System.IO.File.ReadAllText(User.LOCAL_USER_FILE_STORAGE));

        // One paid in diamonds the player lacks opens the shop overlay on diamonds instead.
        Tap(characters, "character_cleo");
        Tap(info, "Button_Buy");
        Assert.True(ViewManager.IsViewVisible("ShopOverlay"));
        Assert.Equal(0, Balance("character_cleo"));
        Assert.Equal(10, Balance("diamonds"));

        // Leaving the shop sends the choice; the server keeps the purchase and the hero.
        ViewManager.HideAllModal();
        shop.OnButton_Cards();
        ServerKeeps(u => (string)u["inventory"] == "farah" && Item(u, "character_farah") == 1 && Item(u, "coins") == 500);
        Assert.Empty(EngineLoop.Exceptions);
    }

    static TabItem Row(string tab, string priceOrAmount)
    {
        var overlay = Object.FindObjectOfType<ShopOverlayView>();
        var panel = (GameObject)typeof(ShopOverlayView).GetField("tab_" + tab.ToLower()).GetValue(overlay);
        return panel.GetComponentsInChildren<TabItem>().First(r => r.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true)
            .Any(t => t.text.EndsWith(priceOrAmount)));
    }

    [Fact]
    public void ShopOverlaySellsCoinsForDiamondsNeverDiamondsForMoneyAndOpensGearPacks()
    {
        var shop = OnShop();
        Store.Give("diamonds", 100 - Balance("diamonds"));
        Store.Give("coins", 1000 - Balance("coins"));
        bool paid = User.Current.paid;

        // A coin pack costs diamonds.
        Tap(shop, "Button_Currency");
        Assert.True(ViewManager.IsViewVisible("ShopOverlay"));
        Row("Coins", "500").GetComponent<UI_Button>().onClick.Invoke();
        Assert.Equal(90, Balance("diamonds"));
        Assert.Equal(1500, Balance("coins"));

        // A diamond pack is real money: the purchase starts, the market cancels it, nothing is granted.
        Tap(Object.FindObjectOfType<ShopOverlayView>(), "DiamondsSelect");
        Row("Diamonds", "300").GetComponent<UI_Button>().onClick.Invoke();
        Harness.Frames(5);
        Assert.Equal(90, Balance("diamonds"));
        Assert.Equal(paid, User.Current.paid);

        // A gear pack bought with coins: the server makes its gear, the chest shows what dropped.
        int gear = Gear.inventory.Count;
        Tap(Object.FindObjectOfType<ShopOverlayView>(), "GearSelect");
        Row("Gear", "800").GetComponent<UI_Button>().onClick.Invoke();
        Assert.Equal(700, Balance("coins"));
        Until(() => ViewManager.IsViewVisible("ChestReward") && Gear.inventory.Count == gear + 1, "no chest");
        var made = Gear.inventory.Last();
        ServerKeeps(u => (string)Kept(u, made)["id"] == made.id && Item(u, "coins") == 700 && Item(u, "diamonds") == 90);
        Assert.Empty(EngineLoop.Exceptions);
    }

    static JsonNode Kept(JsonObject user, GearItem item) =>
        user["gear"]["inventory"].AsArray().FirstOrDefault(g => (string)g["hash"] == item.hash);

    static GearItem Added(string id)
    {
        int count = Gear.inventory.Count;
        Gear.Add(id);
        Until(() => Gear.inventory.Count > count, "no gear made");
        return Gear.inventory.Last();
    }

    /// <summary>Taps a gear item, in the grid or on the hero, then one of the info panel's buttons.</summary>
    static void GearAction(ShopView shop, GearItem item, params string[] buttons)
    {
        Child<GearSlot>(shop, g => g.GetItem() == item && g.gameObject.activeInHierarchy).GetComponent<UI_Button>().onClick.Invoke();
        var panel = Child<GearInfoPanel>(shop, p => true);
        foreach (var b in buttons) Tap(panel, b);
    }

    [Fact]
    public void GearIsEquippedUnlockedSwappedSoldAndSlotsBought()
    {
        string hero = User.Current.inventory;
        if (Balance("character_" + hero) <= 0) Store.Give("character_" + hero);
        Store.Give("diamonds", 100 - Balance("diamonds"));
        var cap = Added("leather_cap");
        var helm = Added("golden_helm");
        var shop = OnShop(again: true);
        int slots = Gear.GetAvailableSlotsForCharacter(hero), coins = Balance("coins");
        Assert.Equal(1, slots - Gear.GetEquipedSlotsForCharacter(hero));

        // Equip the cap on the hero's free head slot.
        GearAction(shop, cap, "equipButton");
        Assert.Same(cap, ShopView.FindGearSlot("Head").GetItem());
        ServerKeeps(u => (string)Kept(u, cap)["equiped"] == hero);

        // The helm is above the player's level: unlocking it costs a diamond a level; then it takes the cap's place.
        GearAction(shop, helm, "equipButton", "YesUnlockButton");
        int diamonds = 100 - (helm.tier - User.Current.level);
        Assert.Equal(diamonds, Balance("diamonds"));
        ServerKeeps(u => (bool)Kept(u, helm)["bypassTierGate"] && Item(u, "diamonds") == diamonds);
        Tap(Child<GearInfoPanel>(shop, p => true), "equipButton");
        Assert.Same(helm, ShopView.FindGearSlot("Head").GetItem());
        ServerKeeps(u => (string)Kept(u, helm)["equiped"] == hero && (string)Kept(u, cap)["equiped"] == "");

        // Unequip the helm, sell the cap.
        GearAction(shop, helm, "equipButton");
        ServerKeeps(u => (string)Kept(u, helm)["equiped"] == "");
        GearAction(shop, cap, "sellButton", "YesButton");
        Assert.DoesNotContain(cap, Gear.inventory);
        Assert.Equal(coins + cap.sellPrice, Balance("coins"));
        ServerKeeps(u => Kept(u, cap) == null && Item(u, "coins") == coins + cap.sellPrice);

        // With the hero's slots all taken, a locked slot sells another for diamonds.
        GearAction(shop, helm, "equipButton");
        ServerKeeps(u => (string)Kept(u, helm)["equiped"] == hero);
        Assert.True(ShopView.FindGearSlot("Feet").IsLocked);
        ShopView.FindGearSlot("Feet").GetComponent<UI_Button>().onClick.Invoke();
        Harness.Frames(3);
        Tap(Object.FindObjectOfType<GenericDialogView>(), "Button_Action");
        Assert.Equal(slots + 1, Gear.GetAvailableSlotsForCharacter(hero));
        Assert.Equal(diamonds - slots * 20, Balance("diamonds"));
        ServerKeeps(u => (int?)u["gear"]["availableSlots"]?[hero] == slots + 1 && Item(u, "diamonds") == diamonds - slots * 20);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
