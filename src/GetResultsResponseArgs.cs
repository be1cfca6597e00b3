using System;
using System.Collections.Generic;

/// <summary>
/// Reply to OnlineResultsConnection.GetResults and GetResultsById: one page of online results, best
/// to worst, with their global ranks. Empty when the server could not be reached.
/// </summary>
public class GetResultsResponseArgs : EventArgs
{
    public List<TrackResult> Results;
    public int Page;

    public GetResultsResponseArgs(List<TrackResult> results, int page)
    {
        Results = results;
        Page = page;
    }
}
