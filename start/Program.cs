// The start: what the engine does with the game's boot scene, and no more. The scene holds an
// EventSystem and a GameBoot object whose inspector assets are the five data assets under
// Assets/Resources/Data; then the engine runs frames until Application.Quit.
// Settings: SERVER_URL (the game server, default http://127.0.0.1:8000) and PERSISTENT_DATA_PATH
// (default ./persistent), or --server URL and --data PATH.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using DashLegends;

public static class Program
{
    public static int Main(string[] args)
    {
        string server = Setting(args, "--server", "SERVER_URL", "http://127.0.0.1:8000");
        Application.persistentDataPath = Setting(args, "--data", "PERSISTENT_DATA_PATH", "persistent");
        LoadBootScene(server);
        string screen = "";
        EngineLoop.OnUpdate += () =>
        {
            // Nothing is drawn here: the screen is told as the names of the views it shows.
            var shown = string.Join(", ", Object.FindObjectsOfType<BaseView>().Where(v => v.IsVisible).Select(v => v.Name).OrderBy(n => n));
            if (shown != screen) Console.WriteLine("Screen: " + (screen = shown));
        };
        EngineLoop.RunUntilQuit();
        return 0;
    }

    /// <summary>Builds the boot scene: the EventSystem and GameBoot with its inspector assets.</summary>
    public static GameBoot LoadBootScene(string serverUrl)
    {
        RestAPI.PRODUCTION_URLS = new List<string> { serverUrl.TrimEnd('/') };
        new GameObject("EventSystem", typeof(EventSystem));
        var go = new GameObject("GameBoot");
        go.SetActive(false);
        var boot = go.AddComponent<GameBoot>();
        boot.m_gameBalanceData = Resources.Load<GameBalanceData>("Data/GameBalanceData");
        boot.m_achievements = Resources.Load<Achievements>("Data/Achievements");
        boot.assets = Resources.Load<LevelAssets>("Data/LevelAssets");
        boot.levelBackgrounds = Resources.Load<Backgrounds>("Data/Backgrounds");
        boot.levelSegmentList = Resources.Load<LevelSegmentList>("Data/LevelSegmentList");
        go.SetActive(true);
        return boot;
    }

    static string Setting(string[] args, string flag, string env, string fallback)
    {
        int i = Array.IndexOf(args, flag);
        if (i >= 0 && i + 1 < args.Length) return args[i + 1];
        return Environment.GetEnvironmentVariable(env) ?? fallback;
    }
}
