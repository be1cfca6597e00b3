using System;
using System.Collections.Generic;

/// <summary>
/// The recorded input of one lap: one steer and one engine value per physics step.
/// </summary>
[Serializable]
public class Replay {
    public string TrackId;
    public int CarId;
    public List<float> SteerValues = new List<float>();
    public List<float> EngineValues = new List<float>();
    // Ids of the parts attached to the car when the lap was driven.
    public List<string> CarModifierIds = new List<string>();

    public Replay() {
    }

    public Replay(string trackId, int carId) {
        TrackId = trackId;
        CarId = carId;
    }

    /// <summary>
    /// Writes the replay to a new file and returns its path, which Load reads back.
    /// </summary>
    public string Save() {
        string path = "/StoredData/Replays/" + TrackId + "_" + CarId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".xml";
        Utils.SerializeToXML<Replay>(path, this);
        return path;
    }

    /// <summary>
    /// Gives null when there is no file at the path.
    /// </summary>
    public static Replay Load(string path) {
        return Utils.DeserializeFromXML<Replay>(path);
    }
}
