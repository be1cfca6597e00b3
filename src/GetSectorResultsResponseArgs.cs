using System;
using System.Collections.Generic;

/// <summary>
/// Reply to OnlineResultsConnection.GetTopSectorResults: one SectorResult per sector holding the
/// online best time in BestSectorTime. Empty when the server could not be reached.
/// </summary>
public class GetSectorResultsResponseArgs : EventArgs
{
    public List<SectorResult> Results;

    public GetSectorResultsResponseArgs(List<SectorResult> results)
    {
        Results = results;
    }
}
