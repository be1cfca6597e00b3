using UnityEngine;
using Xunit;

public class TrackRulesTests
{
    [Fact]
    public void TracksUnlockInOrderOnceThePreviousTrackHasAResult()
    {
        GameTest.Fresh();
        var tracks = TrackInfoFunctions.AllTracks;
        Assert.True(tracks.Count >= 3);
        Assert.True(tracks[0].isUnlocked());
        Assert.False(tracks[1].isUnlocked());

        tracks[0].saveTrackTime(61234, 1);

        Assert.True(tracks[1].isUnlocked());
        Assert.False(tracks[2].isUnlocked());
        Assert.Same(tracks[1], tracks[0].GetNextTrack());
        Assert.Null(tracks[tracks.Count - 1].GetNextTrack());
    }
}
