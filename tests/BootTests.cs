/*
 * Checks the first login and a reload inside the shared booted game, then runs the program as a
 * separate process in StartTests and judges each run by the lines it prints. BootTests shares one
 * BootFixture game with the other test classes of its collection. StartTests gives each test its
 * own server on a free port and its own data folder, so stored users carry over only between the
 * runs of one test.
 */
using System;
using System.Diagnostics;
using System.IO;
using DashLegends;
using EltaDex.Utils;
using GameServerStub;
using UnityEngine;
using Xunit;

[Collection("Booted game")]
public class BootTests
{
    readonly BootFixture game;
    public BootTests(BootFixture game) { this.game = game; }

    [Fact]
    public void NewUserIsCreatedAndPicksAHeroAndAReloadLogsInAgain()
    {
        Assert.Equal("HeroSelect", game.FirstScreen);
        var stored = game.Server.State.UserDocument(User.Current.id);
        Assert.Equal(User.Current.username, (string)stored["username"]);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "user.json")));
        // The verified flag can still be unset when the first screen shows, so it is polled for up
        // to 10 seconds.
        Assert.True(Harness.Until(() => (bool?)game.Server.State.UserDocument(User.Current.id)["verified"] == true, 10));

        GameBoot.ReloadApp();
        // Waiting for Loading first proves the reload began, so the next wait cannot pass on the
        // screen left from before it.
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Loading"), 5));
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("Loading") && (ViewManager.IsViewVisible("HeroSelect") || ViewManager.IsViewVisible("Shop")), 30));
        // The same id shows that the reload logged in the stored user instead of creating a new
        // one.
        Assert.Equal(stored["id"].ToString(), User.Current.id);
    }
}

/// <summary>Fresh starts of the program itself, as a player starts it, read from what it prints.</summary>
public class StartTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets a fresh folder and server.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString("N"));
    readonly GameServer server = GameServer.Start(0);

    public void Dispose() => server.Stop();

    string RunUntil(string url, string expected)
    {
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Start.dll")}\" --server {url} --data \"{data}\"")
        { RedirectStandardOutput = true, RedirectStandardError = true };
        var log = new System.Text.StringBuilder();
        var seen = new System.Threading.ManualResetEventSlim();
        using (var p = new Process { StartInfo = start })
        {
            p.OutputDataReceived += (s, e) =>
            {
                // A null line marks the end of the output stream.
                if (e.Data == null) return;
                lock (log) log.AppendLine(e.Data);
                if (e.Data.StartsWith("Screen:") && e.Data.Contains(expected)) seen.Set();
            };
            // Error lines are read and dropped, so the redirected stream is still consumed.
            p.ErrorDataReceived += (s, e) => { };
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            // The wait's result is ignored: after 60 seconds the run is killed anyway and the
            // assertions judge whatever was printed.
            seen.Wait(TimeSpan.FromSeconds(60));
            // The program keeps running once on a screen, so every run ends by killing its process
            // tree here.
            p.Kill(true);
            p.WaitForExit();
        }
        // The output handler can run on another thread, hence the lock.
        lock (log) return log.ToString();
    }

    [Fact]
    public void OfflineStartWithAStoredUserOpensShopAndWithoutOneShowsTheError()
    {
        string first = RunUntil(server.Url, "HeroSelect");
        Assert.Contains("Welcome user:", first);
        // The data folder still holds the user stored by the first run, so the next run has a user
        // but no server.
        server.Stop();

        string offline = RunUntil(server.Url, "Shop");
        Assert.Contains("Client is offline..", offline);
        Assert.Contains("Screen: Shop", offline);

        // Without the stored user, the offline run has nothing to fall back on and shows the
        // dialog.
        Directory.Delete(data, true);
        string noUser = RunUntil(server.Url, "GenericDialog");
        Assert.Contains("GenericDialog", noUser);
    }

    [Fact]
    public void AWrongStoredSecretRaisesTheLoginErrorAndItsDialog()
    {
        RunUntil(server.Url, "HeroSelect");
        string file = Path.Combine(data, "user.json");
        var user = LitJson.JsonMapper.ToObject(File.ReadAllText(file));
        // The server then refuses this user's login.
        user["clientSecret"] = "not-the-secret";
        File.WriteAllText(file, user.ToJson());

        string log = RunUntil(server.Url, "GenericDialog");
        Assert.Contains("ERROR_THROWN:UNAUTHORIZED_ACCESS", log);
        Assert.Contains("GenericDialog", log);
        Assert.DoesNotContain("Welcome user:", log);
    }
}
