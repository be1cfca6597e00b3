using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Gives each test an empty engine, its own persistent data folder and no game static cache.</summary>
public static class GameTest
{
    static readonly (System.Type type, string field)[] Caches = {
        (typeof(TrackInfoFunctions), "activeTrack"), (typeof(TrackInfoFunctions), "allTracks"),
        (typeof(CarItemsXmlFunctions), "itemCategories"), (typeof(CarItemsXmlFunctions), "ownedItems"),
        (typeof(CarSelector), "cars"), (typeof(GameStateManager), "instance"),
    };

    public static string Fresh()
    {
        EngineHost.Reset();
        foreach (var (type, field) in Caches)
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        EngineHost.PersistentDataPath = dir;
        return dir;
    }
}
