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
    int ServerItem(string id) => (int?)ServerUser["economy"]?["items"]?[id] ?? -1;
    static int Balance(string id) => Store.GetItemBalance(id);

    /// <summary>The Shop screen, shown as a race's end shows it; the job's errors are counted from here.</summary>
    static ShopView OnShop()
    {
        ViewManager.HideAllModal();
        if (!ViewManager.IsViewVisible("Shop")) ViewManager.TransitionTo("Shop");
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Shop") && !ViewManager.IsViewVisible("Loading"), 10));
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
        Assert.True(Harness.Until(() => ServerUser["inventory"]?.ToString() == "farah"
            && ServerItem("character_farah") == 1 && ServerItem("coins") == 500, 10));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
