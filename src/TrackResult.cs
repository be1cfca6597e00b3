/*
 * Holds one lap result with its time in milliseconds, filled either from online data with a
 * ranking, player and timestamp, or from local data with a car and an optional replay path.
 */
using System;

public class TrackResult
{
    public int ResultId;
    public int Ranking;
    public int CarId;
    public int ResultTime;
    public string PlayerName;
    public DateTime TimeAdded;

    public string ReplayPath;

    public TrackResult(int resultId, int ranking, int time, string player, string timeAdded)
    {
        ResultId = resultId;
        Ranking = ranking;
        ResultTime = time;
        PlayerName = player;
        TimeAdded = Utils.ParseSQLDateTime(timeAdded);
    }

    public TrackResult(int time, int carId)
    {
        ResultTime = time;
        CarId = carId;
    }

    public TrackResult(int time, int carId, string replayPath)
    {
        ResultTime = time;
        CarId = carId;
        ReplayPath = replayPath;
    }

    public string ToString()
    {
        TimeSpan time = TimeSpan.FromMilliseconds(ResultTime);

        // Formats minutes, seconds and hundredths; for example, 83456 ms becomes 01:23.45.
        return string.Format("{0:D2}:{1:D2}.{2:D2}", time.Minutes, time.Seconds, time.Milliseconds / 10);
    }
}
