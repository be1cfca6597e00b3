/*
 * Holds the game's track catalogue and the track currently being driven, both as static lazily
 * filled values. AllTracks is read once from the "Track/TracksInfo" XML text asset, and its order
 * is what TrackInfo uses to find the previous and next tracks. ActiveTrack is normally set by the
 * menu. When it is read unset, it is found by matching the loaded scene name against the track
 * ids, or else created as an always-unlocked track named after the scene.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public static class TrackInfoFunctions
{
    private static TrackInfo activeTrack;
    private static List<TrackInfo> allTracks;

    public static TrackInfo ActiveTrack
    {
        get
        {
            if (activeTrack == null)
            {
                Debug.LogWarning("Track not loaded through main menu. Results may not be viewable afterwards.");

                // The scene name has to equal a track id exactly for the match to succeed.
                TrackInfo info = AllTracks.Find(obj => obj.TrackId == Application.loadedLevelName);

                if (info != null) // Check if track is found among defined tracks
                {
                    ActiveTrack = info;
                }
                else // Otherwise create track info according to name of scene
                {
                    ActiveTrack = new TrackInfo(Application.loadedLevelName, Application.loadedLevelName, true);
                }
            }

            return activeTrack;
        }

        set
        {
            activeTrack = value;
        }
    }

    public static List<TrackInfo> AllTracks 
    {

        get
        {
            if (allTracks == null)
            {
                allTracks = getAllTracks();
            }

            return allTracks;
        }

        set
        {
            allTracks = value;
        }
    }

    private static List<TrackInfo> getAllTracks()
    {
        List<TrackInfo> trackList = new List<TrackInfo>();

        var xmlFile = (TextAsset)Resources.Load("Track/TracksInfo");

        XDocument doc = new XDocument();

        try
        {
            // A parse failure is logged and leaves the document empty, which gives an empty track
            // list.
            doc = XDocument.Parse(xmlFile.text);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        IEnumerable<XElement> tracks = doc.Descendants("track");

        foreach (XElement track in tracks)
        {
            string name = string.Empty;
            string id = string.Empty;
            bool alwaysUnlocked = false;
            int trackOnlineId = -1;

            foreach (XElement el in track.Elements())
            {
                if (el.Name == "name")
                {
                    name = el.Value;
                }

                if (el.Name == "id")
                {
                    id = el.Value;
                }

                // Only the exact text "true" unlocks a track; any other value leaves it locked.
                if (el.Name == "always_unlocked" && el.Value == "true")
                {
                    alwaysUnlocked = true;
                }

                if (el.Name == "online_id")
                {
                    // When parsing fails, TryParse sets the id to 0, not -1, so the track then has
                    // an online id of 0.
                    int.TryParse(el.Value, out trackOnlineId);
                }
            }

            TrackInfo newTrack = new TrackInfo(name, id, alwaysUnlocked, trackOnlineId);

            trackList.Add(newTrack);
        }

        return trackList;
    }
}
