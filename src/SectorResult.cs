/// <summary>
/// A time for one track sector driven with one car. Times are in milliseconds.
/// </summary>
public class SectorResult {
    public string TrackId;
    public int SectorTime;
    public int SectorId;
    public int CarId;
    // -1 while the best time is unknown.
    public int BestSectorTime = -1;
    // Time of this sector in the last lap.
    public int LastLapTime;
    // Distance driven in this sector in the last lap, in metres.
    public double LastLapDistance;

    public SectorResult(string trackId, int time, int sectorId, int carId) {
        TrackId = trackId;
        SectorTime = time;
        SectorId = sectorId;
        CarId = carId;
    }
}
