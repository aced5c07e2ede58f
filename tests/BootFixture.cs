using System;
using System.IO;
using DashLegends;
using GameServerStub;
using UnityEngine;
using Xunit;

/// <summary>
/// One game per test process, as on a device: the server stand-in on a free loopback port (one promo code), a fresh
/// persistent data folder, the boot scene from the start, frames until login lands on a screen.
/// </summary>
public class BootFixture : IDisposable
{
    public readonly GameServer Server;
    public readonly GameBoot Boot;
    public readonly string FirstScreen;

    public BootFixture()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-boot-" + Guid.NewGuid().ToString("N"));
        string promoCodes = Path.Combine(Application.persistentDataPath, "promo-codes.json");
        File.WriteAllText(promoCodes, "{\"WELCOME\": [{\"resource\": \"coins\", \"value\": 100}]}");
        Server = GameServer.Start(0, promoCodesFile: promoCodes);
        Boot = Program.LoadBootScene(Server.Url);
        if (!Harness.Until(() => User.Current != null && (ViewManager.IsViewVisible("HeroSelect") || ViewManager.IsViewVisible("Shop")), 60))
            throw new Exception("the game did not reach a screen after login");
        FirstScreen = ViewManager.IsViewVisible("HeroSelect") ? "HeroSelect" : "Shop";
    }

    public void Dispose() => Server.Stop();
}

[CollectionDefinition("Booted game")]
public class BootedGame : ICollectionFixture<BootFixture> { }
