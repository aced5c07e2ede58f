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

    void ServerKeeps(System.Func<JsonObject, bool> kept) => Harness.Until(() => kept(ServerUser), failure: "the server stand-in did not get the change");

    static int Item(JsonObject user, string id) => (int?)user["economy"]?["items"]?[id] ?? -1;
    static int Balance(string id) => Store.GetItemBalance(id);

    /// <summary>The Shop screen, shown as a race's end shows it.</summary>
    static ShopView OnShop(bool again = false, bool keepDialogs = false)
    {
        ViewManager.HideAllModal();
        Harness.Until(() => !Object.FindObjectsOfType<ModalView>().Any(v => v.IsVisible), failure: "a dialog stays");
        if (again && ViewManager.IsViewVisible("Shop"))
        {
            ViewManager.TransitionTo("Cards");
            Harness.Until(() => ViewManager.IsViewVisible("Cards"), failure: "no Cards screen");
        }
        if (!ViewManager.IsViewVisible("Shop")) ViewManager.TransitionTo("Shop");
        Harness.Until(() => ViewManager.IsViewVisible("Shop") && !ViewManager.IsViewVisible("Loading"), failure: "no Shop");
        Harness.Frames(2);
        if (!keepDialogs) ViewManager.CloseAnyGenericDialog();
        Harness.Frames(2);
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
        Store.SetItemBalance("coins", 2345);
        Store.SetItemBalance("diamonds", 10);
        Store.SetItemBalance("character_farah", 0);
        Store.SetItemBalance("character_cleo", 0);
        var characters = Child<ShopItemCarrousel>(shop, c => c.ItemsCategory == "character");
        var info = Child<ShopCharacterInfo>(shop, i => i.category == "character");

        // An unowned hero shows its price; buying it takes its coins and makes it the player's hero.
        Tap(characters, "character_farah");
        Assert.True(info.GetButton("Button_Buy").gameObject.activeSelf);
        Tap(info, "Button_Buy");
        Assert.Equal(845, Balance("coins"));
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
        ServerKeeps(u => (string)u["inventory"] == "farah" && Item(u, "character_farah") == 1 && Item(u, "coins") == 845);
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
        Store.SetItemBalance("diamonds", 111);
        Store.SetItemBalance("coins", 1111);
        bool paid = User.Current.paid;

        // A coin pack costs diamonds.
        Tap(shop, "Button_Currency");
        Assert.True(ViewManager.IsViewVisible("ShopOverlay"));
        Row("Coins", "500").GetComponent<UI_Button>().onClick.Invoke();
        Assert.Equal(101, Balance("diamonds"));
        Assert.Equal(1611, Balance("coins"));

        // A diamond pack is real money: the purchase starts, the market cancels it, nothing is granted.
        Tap(Object.FindObjectOfType<ShopOverlayView>(), "DiamondsSelect");
        Row("Diamonds", "300").GetComponent<UI_Button>().onClick.Invoke();
        Harness.Frames(5);
        Assert.Equal(EltaDex.Utils.L.T("purchase_failed"), shop.GetLabel("Text_PruchaseStatus").text);
        Assert.Equal(101, Balance("diamonds"));
        Assert.Equal(paid, User.Current.paid);

        // A gear pack bought with coins: the server makes its gear, the chest shows what dropped.
        int gear = Gear.inventory.Count;
        Tap(Object.FindObjectOfType<ShopOverlayView>(), "GearSelect");
        Row("Gear", "800").GetComponent<UI_Button>().onClick.Invoke();
        Assert.Equal(811, Balance("coins"));
        Harness.Until(() => ViewManager.IsViewVisible("ChestReward") && Gear.inventory.Count == gear + 1, failure: "no chest");
        var made = Gear.inventory.Last();
        ServerKeeps(u => (string)Kept(u, made)["id"] == made.id && Item(u, "coins") == 811 && Item(u, "diamonds") == 101);
        Assert.Empty(EngineLoop.Exceptions);
    }

    static JsonNode Kept(JsonObject user, GearItem item) =>
        user["gear"]["inventory"].AsArray().FirstOrDefault(g => (string)g["hash"] == item.hash);

    static GearItem Added(string id)
    {
        int count = Gear.inventory.Count;
        Gear.Add(id);
        Harness.Until(() => Gear.inventory.Count > count, failure: "no gear made");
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
        Store.SetItemBalance("diamonds", 123);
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
        int diamonds = 123 - (helm.tier - User.Current.level);
        Assert.Equal(diamonds, Balance("diamonds"));
        ServerKeeps(u => (bool)Kept(u, helm)["bypassTierGate"] && Item(u, "diamonds") == diamonds);
        Tap(Child<GearInfoPanel>(shop, p => true), "equipButton");
        Assert.Same(helm, ShopView.FindGearSlot("Head").GetItem());
        ServerKeeps(u => (string)Kept(u, helm)["equiped"] == hero && (string)Kept(u, cap)["equiped"] == "");

        // With the hero's slots all taken, a locked slot sells another for diamonds.
        Assert.True(ShopView.FindGearSlot("Feet").IsLocked);
        ShopView.FindGearSlot("Feet").GetComponent<UI_Button>().onClick.Invoke();
        Harness.Frames(3);
        Tap(Object.FindObjectOfType<GenericDialogView>(), "Button_Action");
        Assert.Equal(slots + 1, Gear.GetAvailableSlotsForCharacter(hero));
        Assert.Equal(diamonds - slots * 20, Balance("diamonds"));
        ServerKeeps(u => (int?)u["gear"]["availableSlots"]?[hero] == slots + 1 && Item(u, "diamonds") == diamonds - slots * 20);

        // Unequip the helm, sell the cap.
        GearAction(shop, helm, "equipButton");
        ServerKeeps(u => (string)Kept(u, helm)["equiped"] == "");
        GearAction(shop, cap, "sellButton", "YesButton");
        Assert.DoesNotContain(cap, Gear.inventory);
        Assert.Equal(coins + cap.sellPrice, Balance("coins"));
        ServerKeeps(u => Kept(u, cap) == null && Item(u, "coins") == coins + cap.sellPrice);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheShopAskedForAgainWhileItLoadsIsShownOnceWithItsGear()
    {
        var cap = Added("leather_cap");
        OnShop().OnButton_Leaderboards();
        Harness.Until(() => ViewManager.IsViewVisible("Leaderboards"), failure: "no Leaderboards");

        // Close tapped twice: the second tap asks for the Shop before it has started.
        var close = ViewManager.Get().GetView<LeaderboardsView>().GetButton("Button_Close");
        close.onClick.Invoke();
        close.onClick.Invoke();
        Harness.Until(() => ViewManager.IsViewVisible("Shop"), failure: "no Shop");
        Harness.Frames(2);
        Assert.Single(ViewManager.Get().GetView<ShopView>().inventoryItemsGrid.GetComponentsInChildren<GearSlot>(), g => g.GetItem() == cap);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PickAndBuyAPetInTheCharactersScreen()
    {
        OnShop();
        Store.SetItemBalance("pet_wolf", 1);
        Store.SetItemBalance("pet_tiger", 0);
        Store.SetItemBalance("coins", 1134);
        ViewManager.TransitionTo("Characters");
        Harness.Until(() => ViewManager.IsViewVisible("Characters"), failure: "no Characters screen");
        Harness.Frames(2);
        var screen = Object.FindObjectOfType<CharactersView>();
        var pets = Child<ShopItemCarrousel>(screen, c => c.ItemsCategory == "pet");

        // An owned pet becomes the player's pet.
        Tap(pets, "pet_wolf");
        Assert.Equal("wolf", User.Current.pet_id);

        // An unowned one is bought with the coins its price names, while coins just given still count
        // up on the screen's balance, which then shows what is left.
        Store.Give("coins", 100);
        Tap(pets, "pet_tiger");
        Tap(screen, "Button_BuyPet");
        Assert.Equal(1, Balance("pet_tiger"));
        Assert.Equal(234, Balance("coins"));
        Harness.Seconds(3);
        Assert.Equal("234", Object.FindObjectOfType<CurrencyView>().coinsValue.text);
        Assert.Equal("tiger", User.Current.pet_id);

        // Closing the screen sends the choice.
        screen.OnButton_Close();
        ServerKeeps(u => (string)u["pet_id"] == "tiger" && Item(u, "pet_tiger") == 1 && Item(u, "coins") == 234);
        Assert.Contains("\"pet_id\":\"tiger\"", System.IO.File.ReadAllText(User.LOCAL_USER_FILE_STORAGE));
        Assert.Empty(EngineLoop.Exceptions);
    }

    static int CardsHeld() => UserCards.CardsInventory.Values.Sum();

    [Fact]
    public void CardCollectionCardInfoAndAFreePackAfterAnAd()
    {
        OnShop().OnButton_Cards();
        Harness.Until(() => ViewManager.IsViewVisible("Cards"), failure: "no Cards screen");
        Harness.Frames(2);
        var screen = Object.FindObjectOfType<CardsView>();

        // The collection lists every card, with the counts held of each type.
        var shown = Child<CardsTableView>(screen, t => true).grid.GetComponentsInChildren<SmallCardView>();
        Assert.Equal(SkillCards.Cards.Count, shown.Length);
        Assert.Equal(UserCards.TypeCount(SkillCardType.ACTIVE).ToString(), screen.GetLabel("Text_ActiveCards").text);

        // A card's info.
        shown[0].button.onClick.Invoke();
        Harness.Until(() => ViewManager.IsViewVisible("CardInfo"), failure: "no card info");
        Assert.Equal(EltaDex.Utils.L.T(SkillCards.Cards[0].SkillID + "_title"), Object.FindObjectOfType<CardInfoView>().GetLabel("Text_Name").text);
        Object.FindObjectOfType<CardInfoView>().OnClickAnywhere();
        Harness.Until(() => !ViewManager.IsViewVisible("CardInfo"), failure: "card info stays");

        // The gear tab lists every gear item; one opens as a card too.
        Tap(screen, "Button_Gear");
        var gear = Child<GearTableView>(screen, t => true).grid.GetComponentsInChildren<SmallCardView>(true);
        Assert.Equal(Gear.map.Count, gear.Length);
        gear[0].button.onClick.Invoke();
        Harness.Until(() => ViewManager.IsViewVisible("CardInfo"), failure: "no gear info");
        Assert.Equal(EltaDex.Utils.L.T(Gear.map[0].id + "_title"), Object.FindObjectOfType<CardInfoView>().GetLabel("Text_Name").text);
        Object.FindObjectOfType<CardInfoView>().OnClickAnywhere();
        Harness.Until(() => !ViewManager.IsViewVisible("CardInfo"), failure: "gear info stays");
        Tap(screen, "Button_Cards");

        // The ad finishes, a three-card pack opens, the cards are the player's and the server's.
        int held = CardsHeld();
        Tap(screen, "Button_Free");
        Harness.Until(() => ViewManager.IsViewVisible("CardPack"), failure: "no card pack");
        Assert.Equal(held + 3, CardsHeld());
        var pack = Object.FindObjectOfType<CardPackView>();
        Harness.Until(() => pack.GetButton("Button_Done").gameObject.activeSelf, failure: "the pack never opens");
        Tap(pack, "Button_Done");
        Harness.Until(() => !ViewManager.IsViewVisible("CardPack"), failure: "the pack stays");
        Assert.Equal(UserCards.TypeCount(SkillCardType.ACTIVE).ToString(), screen.GetLabel("Text_ActiveCards").text);
        ServerKeeps(u => u["cards"].AsObject().Sum(c => (int)c.Value) == held + 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StarterPackOfferShowsAfterThreeGamesWithItsTimerAndIsNeverPaid()
    {
        // A player who has not seen the offer yet (other jobs' races may have shown it).
        string pack = PlayerPrefs.GetString(Globals.STARTER_PACK_ID_KEY, Globals.STARTER_PACK_MEN);
        PlayerPrefs.DeleteKey(User.Current.id + "_" + pack + "_seen");
        PlayerPrefs.DeleteKey("timer_" + pack);
        int played = User.Current.analytics.games_played;
        User.Current.analytics.games_played = 2;
        var shop = OnShop(again: true);
        Assert.False(Child<StarterPackButton>(shop, b => true).gameObject.activeSelf);

        // After the third game the shop shows the offer's button, and the offer itself once.
        User.Current.analytics.games_played = 3;
        shop = OnShop(again: true);
        var button = Child<StarterPackButton>(shop, b => true);
        Assert.True(button.gameObject.activeSelf);
        Harness.Until(() => ViewManager.IsViewVisible("Offer") && button.expireTime.text.StartsWith("47:59:"), failure: "no offer with its timer");
        var offer = Object.FindObjectOfType<OfferView>();
        Assert.StartsWith("47:59:", offer.GetLabel("Text_ExpireTime").text);
        Assert.Equal("USD 4.99", offer.GetLabel("Text_OfferPrice").text);
        Assert.Equal(3, offer.grid.GetComponentsInChildren<OfferItemView>().Length);

        // Buying it is real money: the market cancels and the store grants nothing.
        int diamonds = Balance("diamonds");
        Tap(offer, "Button_Buy");
        Harness.Frames(5);
        Assert.Equal(EltaDex.Utils.L.T("purchase_failed"), offer.GetLabel("Text_PruchaseStatus").text);
        Assert.Equal(diamonds, Balance("diamonds"));
        Assert.True(Balance(pack) <= 0);
        Assert.False(User.Current.paid);
        Tap(offer, "Button_Close");
        Harness.Until(() => !ViewManager.IsViewVisible("Offer"), failure: "the offer stays");

        // From then on it opens on a tap.
        button.showOfferButton.onClick.Invoke();
        Harness.Until(() => ViewManager.IsViewVisible("Offer"), failure: "the button opens no offer");
        Assert.Empty(EngineLoop.Exceptions);
        User.Current.analytics.games_played = played;
    }

    [Fact]
    public void PromoCodeGivesItsRewardsOnce()
    {
        OnShop();
        int coins = Balance("coins");
        ViewManager.Show("PromoCodeDialog");
        Harness.Until(() => ViewManager.IsViewVisible("PromoCodeDialog"), failure: "no promo dialog");
        var dialog = Object.FindObjectOfType<PromoCodeDialogView>();
        dialog.codeInput.text = "welcome";
        Assert.Equal("WELCOME", dialog.codeInput.text);
        Tap(dialog, "Button_Submit");
        Harness.Until(() => ViewManager.IsViewVisible("PromoCodeRewards"), failure: "no rewards");
        Assert.Equal(coins + 100, Balance("coins"));
        Object.FindObjectOfType<PromoCodeRewardsView>().OnButton_Close();
        Harness.Until(() => !ViewManager.IsViewVisible("PromoCodeDialog") && !ViewManager.IsViewVisible("PromoCodeRewards"), failure: "the rewards stay");

        // The server keeps the codes it has answered: the same code again is an error, nothing more is given.
        ViewManager.Show("PromoCodeDialog");
        Harness.Until(() => ViewManager.IsViewVisible("PromoCodeDialog") && !ViewManager.IsViewVisible("PromoCodeRewards"), failure: "no promo dialog");
        dialog = Object.FindObjectOfType<PromoCodeDialogView>();
        dialog.codeInput.text = "WELCOME";
        Tap(dialog, "Button_Submit");
        Harness.Until(() => dialog.GetLabel("Text_ErrorMessage").text != "", failure: "no error shown");
        Assert.Equal(coins + 100, Balance("coins"));
        ViewManager.CloseAnyGenericDialog();
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void OneOffGiftsAreGivenOnceAfterLogin()
    {
        // The server holds a card this version retired, and the first gear gift is unclaimed.
        OnShop();
        Store.SetClaimCount("first_gear", 0);
        UserEconomy.SyncVirtualItemPurchases();
        UserCards.SetCount("card_magnetism", 2);
        UserCards.SyncRemote();
        ServerKeeps(u => (int?)u["cards"]?["card_magnetism"] == 2 && (int?)u["economy"]["rewards"]["first_gear"] == 0);
        UserCards.CardsInventory.Remove("card_magnetism");   // this version deals none: only the server holds them

        // Back from a long time away the game logs in again: the retired cards are paid in coins.
        GameBoot.ReloadApp();
        Harness.Until(() => ViewManager.IsViewVisible("Loading"), failure: "no reload");
        Harness.Until(() => ViewManager.IsViewVisible("Shop") && ViewManager.IsViewVisible("GenericDialog"), failure: "no gift");
        int coins = Balance("coins"), gear = Gear.inventory.Count;
        Tap(Object.FindObjectOfType<GenericDialogView>(), "Button_Action");
        Assert.Equal(coins + 2 * Globals.PATCH_1_0_48_CARD_COMPENSATION_COINS, Balance("coins"));
        ServerKeeps(u => ((int?)u["cards"]?["card_magnetism"] ?? 0) == 0 && Item(u, "coins") == Balance("coins"));

        // Then the first gear gift: a gear pack opened for free (its cards are dealt at random).
        Harness.Until(() => ViewManager.IsViewVisible("GenericDialog") && Object.FindObjectOfType<GenericDialogView>().GetLabel("Text_Message").text
            == EltaDex.Utils.L.T("first_gear_message"), failure: "no gear gift");
        Tap(Object.FindObjectOfType<GenericDialogView>(), "Button_Action");
        Harness.Until(() => ViewManager.IsViewVisible("ChestReward") && Gear.inventory.Count > gear, failure: "no gear given");
        ServerKeeps(u => (int?)u["economy"]["rewards"]["first_gear"] == 1 && Item(u, "coins") == Balance("coins")
            && u["gear"]["inventory"].AsArray().Count == Gear.inventory.Count);

        // Neither is offered again.
        OnShop(again: true, keepDialogs: true);
        Assert.False(ViewManager.IsViewVisible("GenericDialog"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StoreChargesTheNamedCurrencyOwnsALifetimeItemOnceAndRefusesWithoutFunds()
    {
        OnShop();
        var failed = new System.Collections.Generic.List<StoreErrorCode>();
        var watcher = new object();
        EltaDex.Utils.GameEvent.On<ShopEvent>(watcher, "ITEM_PURCHASE_FAILED", e => failed.Add(e.errorCode));
        try
        {
            Store.SetItemBalance("coins", 1000);
            Store.SetItemBalance("diamonds", 0);
            Store.SetItemBalance("pet_tiger", 0);
            Store.Buy("pet_tiger");
            Assert.Equal(1, Balance("pet_tiger"));
            Assert.Equal(0, Balance("coins"));

            Store.SetItemBalance("coins", 1000);
            Store.Buy("pet_tiger");
            Store.Buy("pet_polar_bear");
            Store.Buy("coins_pack_1");
            Assert.Equal(new[] { StoreErrorCode.COUNT_LIMIT, StoreErrorCode.CAN_NOT_AFFORD, StoreErrorCode.CAN_NOT_AFFORD }, failed);
            Assert.Equal(1000, Balance("coins"));
            Assert.Equal(0, Balance("pet_polar_bear"));
            Assert.Equal(0, Balance("coins_pack_1"));
        }
        finally { EltaDex.Utils.GameEvent.UnsubscribeAll(watcher); }
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Buys a card pack with the Shop shown and returns the cards it dealt, once its view has opened them.</summary>
    static System.Collections.Generic.List<SkillCard> Open(string pack)
    {
        var held = UserCards.CardsInventory.ToDictionary(c => c.Key, c => c.Value);
        Store.Buy(pack);
        Harness.Until(() => ViewManager.IsViewVisible("CardPack"), failure: "no card pack");
        var view = Object.FindObjectOfType<CardPackView>();
        Harness.Until(() => view.GetButton("Button_Done").gameObject.activeSelf, failure: "the pack never opens");
        Tap(view, "Button_Done");
        Harness.Until(() => !ViewManager.IsViewVisible("CardPack"), failure: "the pack stays");
        return UserCards.CardsInventory.SelectMany(c => Enumerable.Repeat(SkillCards.CardsDefintions[c.Key],
            c.Value - (held.TryGetValue(c.Key, out int n) ? n : 0))).ToList();
    }

    [Fact]
    public void CardPacksBoughtInTheShopDealByTheirRules()
    {
        OnShop();
        Store.SetItemBalance("diamonds", 90);
        Store.SetItemBalance("coins", 300);

        // Nine cards, one of them legendary and two more at least rare.
        var nine = Open("booster_pack_9");
        Assert.Equal(9, nine.Count);
        Assert.Contains(nine, c => c.Rarety == (int)SkillCardRarety.LEGENDARY);
        Assert.True(nine.Count(c => c.Rarety != (int)SkillCardRarety.NORMAL) >= 3);
        Assert.Equal(0, Balance("diamonds"));

        // Three cards, all different.
        var three = Open("booster_pack_3");
        Assert.Equal(3, three.Select(c => c.CardID).Distinct().Count());
        Assert.Equal(0, Balance("coins"));
        int held = CardsHeld();
        ServerKeeps(u => u["cards"].AsObject().Sum(c => (int)c.Value) == held && Item(u, "booster_pack_3") == Balance("booster_pack_3"));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
