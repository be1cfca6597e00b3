/*
 * Checks track unlocking, result ranking, sector bests and lap validity. Some cases call TrackInfo
 * directly and others drive laps with the GameTest helpers. Each test starts from Fresh, so no
 * track has stored results and only the first is open.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameTest;

/// <summary>The rules of tracks, results and laps that track select, results, lap timing and the leaderboard rest on.</summary>
public class TrackRulesTests
{
    /// <summary>
    /// A track opens once the one before it has any result. Resetting the first track's results
    /// closes the second again, and the last track has no next track.
    /// </summary>
    [Fact]
    public void TracksUnlockInOrderOnceThePreviousTrackHasAResult()
    {
        Fresh();
        var tracks = TrackInfoFunctions.AllTracks;
        Assert.True(tracks.Count >= 3);
        Assert.True(tracks[0].isUnlocked());
        Assert.False(tracks[1].isUnlocked());

        tracks[0].saveTrackTime(61234, 1);

        Assert.True(tracks[1].isUnlocked());
        Assert.False(tracks[2].isUnlocked());
        Assert.Same(tracks[1], tracks[0].GetNextTrack());
        Assert.Null(tracks[tracks.Count - 1].GetNextTrack());

        tracks[0].ResetResults();
        Assert.Empty(tracks[0].GetTopResults());
        Assert.False(tracks[1].isUnlocked());
    }

    /// <summary>
    /// Results sort fastest first. GetTopResults(1) keeps only car 1, and GetTopResults(-1, 2)
    /// takes every car with a limit of two. GetBestResult with no car returns the fastest overall,
    /// and returns null for a car with no result.
    /// </summary>
    [Fact]
    public void ResultsRankFastestFirstPerCarAndTheBestIsTheFastest()
    {
        Fresh();
        TrackInfo track = TrackInfoFunctions.AllTracks[0];
        Assert.Null(track.GetBestResult());
        track.saveTrackTime(83250, 1);
        track.saveTrackTime(61000, 2);
        track.saveTrackTime(70000, 1);
        track.saveTrackTime(90000, 1);

        Assert.Equal(new[] { 70000, 83250, 90000 }, track.GetTopResults(1).Select(r => r.ResultTime));
        Assert.Equal(new[] { 61000, 70000 }, track.GetTopResults(-1, 2).Select(r => r.ResultTime));
        Assert.Equal(70000, track.GetBestResult(1).ResultTime);
        Assert.Equal("01:01.00", track.GetBestResult().ToString());
        Assert.Null(track.GetBestResult(3));
    }

    /// <summary>
    /// saveSectorTimes keeps one entry per car and sector, and replaces it only with a faster time.
    /// </summary>
    [Fact]
    public void SectorTimesKeepTheBestPerCarAndSector()
    {
        Fresh();
        TrackInfo track = TrackInfoFunctions.AllTracks[0];
        SectorResult S(int sector, int time, int car) => new SectorResult(track.TrackId, time, sector, car);
        track.saveSectorTimes(new List<SectorResult> { S(0, 5000, 1), S(1, 7000, 1), S(0, 4000, 2) });
        track.saveSectorTimes(new List<SectorResult> { S(0, 4500, 1), S(1, 7500, 1), S(2, 3000, 1) });

        Assert.Equal(4500, track.getSectorResult(0, 1).SectorTime); // faster replaces
        Assert.Equal(7000, track.getSectorResult(1, 1).SectorTime); // slower does not
        Assert.Equal(3000, track.getSectorResult(2, 1).SectorTime); // new sector added
        Assert.Equal(4000, track.getSectorResult(0, 2).SectorTime); // other car untouched
        Assert.Equal(4, track.getSectorResults().Count);            // one entry per car and sector
    }

    /// <summary>
    /// The second lap skips checkpoint 3, so it is rejected and the invalid panel shows. The stored
    /// results and replay files still come only from the first lap.
    /// </summary>
    [Fact]
    public void ALapMissingACheckpointIsInvalidAndSavesNothing()
    {
        Fresh();
        StartTrack();
        DriveLap(1, 2, 3);
        Click("ButtonPlay"); // drive again: the next lap starts with no checkpoint visited
        DriveLap(1, 2);

        Assert.Equal(TrackManager.RaceStates.CompletedInvalidly, General.GetComponent<TrackManager>().RaceState);
        Assert.NotNull(Find("InvalidPanel"));
        Assert.Null(Find("CompletedPanel"));
        Assert.Single(TrackInfoFunctions.AllTracks[0].GetTopResults());
        Assert.Single(Directory.GetFiles(Path.Combine(EngineHost.PersistentDataPath, "StoredData", "Replays")));
    }

    /// <summary>
    /// A name shorter than three characters is refused without sending, and a stored short name is
    /// not prefilled. A valid name is saved to settings when sent and offered on the next results
    /// screen.
    /// </summary>
    [Fact]
    public void PlayerNamesNeedThreeCharacters()
    {
        Fresh();
        GameSettings.Settings.PlayerOnlineName = "ab";
        StartTrack();
        DriveLap(1, 2, 3);
        InputField name = Find("InputName").GetComponent<InputField>();
        Assert.Equal("", name.text); // a stored name shorter than 3 is not offered
        name.text = "ab";
        Click("ButtonSendResult");
        Assert.NotNull(Find("TextInvalidName"));
        Assert.Null(Find("TextSending"));

        // The leaderboard is opened just before the valid send, the first point where a request
        // can go out.
        using var board = new Leaderboard();
        name.text = "abc";
        Click("ButtonSendResult");
        Assert.Null(Find("TextInvalidName"));
        Assert.Equal("abc", UtilsIOS.LoadSettings("/StoredData/Settings.xml").PlayerOnlineName);
        Assert.True(Until(() => Find("SendResultPanel") == null), "not sent");

        Click("ButtonPlay");
        DriveLap(1, 2, 3);
        Assert.Equal("abc", Find("InputName").GetComponent<InputField>().text); // offered next time
    }
}
