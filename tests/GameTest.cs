using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test an empty engine with the host's scene and prefab builders, its own persistent data folder and no
/// game static cache; and drives the game as the host does: load a level, click a named button, run frames.
/// </summary>
public static class GameTest
{
    static readonly (System.Type type, string field)[] Caches = {
        (typeof(TrackInfoFunctions), "activeTrack"), (typeof(TrackInfoFunctions), "allTracks"),
        (typeof(CarItemsXmlFunctions), "itemCategories"), (typeof(CarItemsXmlFunctions), "ownedItems"),
        (typeof(CarSelector), "cars"), (typeof(GameStateManager), "instance"), (typeof(GameSettings), "settings"),
    };

    public static string Fresh()
    {
        EngineHost.Reset();
        EngineHost.FrameTime = 0.02f;
        EngineHost.SceneBuilder = Scenes.Build;
        EngineHost.AssetProvider = Prefabs.Load;
        AudioListener.volume = 1f;
        typeof(OnePF.OpenIAB).GetField("billing", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new OnePF.StoreStandIn());
        OnePF.StoreStandIn.PayNextPurchase = false;
        foreach (FieldInfo e in typeof(OnePF.OpenIABEventManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            e.SetValue(null, null); // listeners of an earlier test's shop (Reset runs no OnDisable)
        return NewData();
    }

    /// <summary>A new persistent data folder and no cached game data, as after a reinstall (the store keeps its purchases).</summary>
    public static string NewData()
    {
        Restart();
        string root = Path.Combine(Path.GetTempPath(), "game-tests");
        if (EngineHost.PersistentDataPath.StartsWith(root) && Directory.Exists(EngineHost.PersistentDataPath))
            Directory.Delete(EngineHost.PersistentDataPath, true); // the previous test's
        string dir = Path.Combine(root, Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        EngineHost.PersistentDataPath = dir;
        return dir;
    }

    /// <summary>The game starts again: no cached game data, the stored files stay.</summary>
    public static void Restart()
    {
        foreach (var (type, field) in Caches)
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        GameStateManager.NavigationStack.Clear();
    }

    public static string Level => Application.loadedLevelName;

    public static void Load(string level) { EngineHost.LoadLevel(level); Run(10); }

    public static void Run(int frames) { for (int i = 0; i < frames; i++) EngineHost.Step(); }

    public static void Seconds(float s) => Run((int)System.Math.Ceiling(s / EngineHost.FrameTime));

    /// <summary>Runs frames (letting network replies arrive) until the condition holds; false after 5 s.</summary>
    public static bool Until(System.Func<bool> condition)
    {
        for (var watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < 5000; Thread.Sleep(5))
        {
            if (condition()) return true;
            EngineHost.Step();
        }
        return condition();
    }

    /// <summary>The n-th active object of that name, or null.</summary>
    public static GameObject Find(string name, int n = 1) =>
        EngineHost.SceneObjects.Where(g => g && g.name == name && g.activeInHierarchy).ElementAtOrDefault(n - 1);

    public static string Text(string name, int n = 1) => Find(name, n).GetComponent<Text>().text;

    public static Button Button(string name, int n = 1) => Find(name, n)?.GetComponent<Button>();

    public static void Click(string name, int n = 1) => Click(Button(name, n));

    /// <summary>A player's click: only on an active, interactable button; then the frames the host runs after input.</summary>
    public static void Click(Button button)
    {
        Assert.True(button != null && button.gameObject.activeInHierarchy && button.interactable, "button not clickable");
        button.onClick.Invoke();
        Run(10);
    }

    /// <summary>Starts a race on the first track with the first car, keyboard controls already chosen.</summary>
    public static CarController StartTrack()
    {
        GameSettings.Settings.ControlMethod = GameSettings.ControlMethods.KeyboardOrGamepad;
        GameSettings.Settings.ControlMethodSet = true;
        GameSettings.Settings.Save();
        GameStateManager.Instance.SelectedCar = CarSelector.Cars[0];
        TrackInfoFunctions.ActiveTrack = TrackInfoFunctions.AllTracks[0];
        Load(TrackInfoFunctions.ActiveTrack.TrackId);
        return ActiveCar;
    }

    public static GameObject General => GameObject.Find("GeneralScriptsObject");

    public static CarController ActiveCar => General.GetComponent<CarSelector>().getActiveCarScript();

    /// <summary>Escape held for one frame (pause menu, back).</summary>
    public static void TapEscape()
    {
        Input.SetKey(KeyCode.Escape, true);
        Run(1);
        Input.SetKey(KeyCode.Escape, false);
        Run(10);
    }

    /// <summary>A tap on the n-th IMGUI button drawn last frame (the menu bar: menu, reset race, view track).</summary>
    public static void TapGuiButton(int n)
    {
        Rect r = EngineHost.LastGuiButtons[n].ScreenRect;
        EngineHost.Click(r.x + r.width / 2, r.y + r.height / 2);
        Run(1);
    }

    /// <summary>The car drives into a named trigger (start line, checkpoint).</summary>
    public static void Enter(string trigger)
    {
        EngineHost.EnterTrigger(Find(trigger).GetComponent<Collider>(), ActiveCar.GetComponent<Collider>());
        Run(1);
    }

    /// <summary>Drives a lap at full throttle, a second between triggers, through the given checkpoints.</summary>
    public static void DriveLap(params int[] checkpoints)
    {
        Input.SetAxis("Vertical", 1f);
        Run(2);
        Enter("StartLine");
        foreach (int c in checkpoints)
        {
            Seconds(1);
            Enter("Checkpoint" + c);
        }
        Seconds(1);
        Enter("StartLine");
        Input.SetAxis("Vertical", 0f);
    }
}

/// <summary>The leaderboard stand-in on a free loopback port, with the game's server setting pointing at it while it runs.</summary>
public sealed class Leaderboard : System.IDisposable
{
    static readonly string Setting = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Settings", "ResultsServer.txt");
    readonly Process server;
    readonly string oldSetting = File.ReadAllText(Setting);
    readonly System.DateTime oldTime = File.GetLastWriteTimeUtc(Setting);
    public readonly string Address;

    public Leaderboard()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        start.ArgumentList.Add(Path.Combine(System.AppContext.BaseDirectory, "ResultsServer.dll"));
        start.ArgumentList.Add(port.ToString());
        server = Process.Start(start);
        server.StandardOutput.ReadLine(); // "listening on ..."
        Address = "http://localhost:" + port + "/";
        File.WriteAllText(Setting, Address);
    }

    /// <summary>Sends a result as another player would.</summary>
    public void Send(string xml)
    {
        using var client = new System.Net.Http.HttpClient();
        client.PostAsync(Address + "results", new System.Net.Http.StringContent(xml)).Result.EnsureSuccessStatusCode();
    }

    public void Dispose()
    {
        File.WriteAllText(Setting, oldSetting);
        File.SetLastWriteTimeUtc(Setting, oldTime);
        server.Kill();
        server.WaitForExit();
        server.Dispose();
    }
}
