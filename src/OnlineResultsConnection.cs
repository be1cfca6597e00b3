using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;

/// <summary>
/// Talks to the online leaderboard over HTTP; the address comes from Resources/Settings/ResultsServer.
/// Each request runs on a background task and its completed event is raised from there, so handlers
/// must not touch the scene. When the server can't be reached the event still comes, with an error
/// status or an empty list.
/// </summary>
public class OnlineResultsConnection
{
    public enum ResultSortMode { BestToWorst }

    public event EventHandler GetResultsCompleted, SendResultCompleted, GetSectorResultsCompleted;

    static readonly HttpClient client = new HttpClient();
    string serverAddress;

    public OnlineResultsConnection()
    {
        serverAddress = ((TextAsset)Resources.Load("Settings/ResultsServer")).text.Trim();
    }

    /// <summary>
    /// Page numbers start at 0 and each page holds count results. The server only sorts best to
    /// worst, the one mode there is.
    /// </summary>
    public void GetResults(int trackOnlineId, int carId, int count, int page, ResultSortMode sortMode)
    {
        getResults("results?track=" + trackOnlineId + "&car=" + carId + "&count=" + count + "&page=" + page, page);
    }

    /// <summary>
    /// Gets the page that holds the given result, for that result's track and car.
    /// </summary>
    public void GetResultsById(int resultId, int count)
    {
        getResults("results?id=" + resultId + "&count=" + count, 0);
    }

    void getResults(string query, int page)
    {
        Task.Run(async () => {
            List<TrackResult> results = new List<TrackResult>();
            try {
                XElement root = XElement.Parse(await client.GetStringAsync(serverAddress + query));
                page = (int)root.Attribute("page");
                foreach (XElement r in root.Elements("result")) {
                    TrackResult result = new TrackResult((int)r.Attribute("id"), (int)r.Attribute("rank"),
                        (int)r.Attribute("time"), (string)r.Attribute("name"), (string)r.Attribute("added"));
                    result.CarId = (int)r.Attribute("car");
                    results.Add(result);
                }
            } catch (Exception ex) {
                Debug.LogError("Getting online results failed: " + ex.Message);
                results.Clear();
            }
            if (GetResultsCompleted != null) {
                GetResultsCompleted(this, new GetResultsResponseArgs(results, page));
            }
        });
    }

    /// <summary>
    /// Sends a lap time (ms) with its sector times. The request always completes after this returns,
    /// so a handler added to SendResultCompleted right after the call still gets the reply.
    /// </summary>
    public void SendResult(int time, int trackOnlineId, int carId, string name, List<SectorResult> sectors)
    {
        XElement body = new XElement("result", new XAttribute("track", trackOnlineId), new XAttribute("car", carId),
            new XAttribute("name", name), new XAttribute("time", time));
        foreach (SectorResult sector in sectors) {
            body.Add(new XElement("sector", new XAttribute("id", sector.SectorId), new XAttribute("time", sector.SectorTime)));
        }

        Task.Run(async () => {
            SendResultResponseArgs args;
            try {
                HttpResponseMessage response = await client.PostAsync(serverAddress + "results", new StringContent(body.ToString()));
                XElement root = XElement.Parse(await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync());
                args = new SendResultResponseArgs((int)root.Attribute("status"), (int)root.Attribute("id"));
            } catch (Exception ex) {
                Debug.LogError("Sending online result failed: " + ex.Message);
                args = new SendResultResponseArgs(-1, -1);
            }
            if (SendResultCompleted != null) {
                SendResultCompleted(this, args);
            }
        });
    }

    /// <summary>
    /// Gets the best online time of each sector of the track for the car.
    /// </summary>
    public void GetTopSectorResults(int trackOnlineId, int carId)
    {
        Task.Run(async () => {
            List<SectorResult> results = new List<SectorResult>();
            try {
                XElement root = XElement.Parse(await client.GetStringAsync(serverAddress + "sectors?track=" + trackOnlineId + "&car=" + carId));
                foreach (XElement s in root.Elements("sector")) {
                    SectorResult result = new SectorResult(trackOnlineId.ToString(), (int)s.Attribute("best"), (int)s.Attribute("id"), carId);
                    result.BestSectorTime = result.SectorTime;
                    results.Add(result);
                }
            } catch (Exception ex) {
                Debug.LogError("Getting online sector times failed: " + ex.Message);
                results.Clear();
            }
            if (GetSectorResultsCompleted != null) {
                GetSectorResultsCompleted(this, new GetSectorResultsResponseArgs(results));
            }
        });
    }
}
