using DashLegends;
using UnityEngine;
using Xunit;

/// <summary>The shop and economy jobs, run on the booted game from the Shop screen, where every race ends.</summary>
[Collection("Booted game")]
public class ShopTests
{
    readonly BootFixture game;
    public ShopTests(BootFixture game) { this.game = game; }

    static void OnShop()
    {
        if (!ViewManager.IsViewVisible("Shop")) ViewManager.TransitionTo("Shop");
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Shop") && !ViewManager.IsViewVisible("Loading"), 10));
        Harness.Frames(2);
    }

    [Fact]
    public void ShopShowsWithoutAnError()
    {
        EngineLoop.Exceptions.Clear();
        OnShop();
        Assert.Empty(EngineLoop.Exceptions);
    }
}
