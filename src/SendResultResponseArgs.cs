using System;

/// <summary>
/// Reply to OnlineResultsConnection.SendResult. Status 0 means stored, and Id is then the new
/// result's online id; any other status is a failure.
/// </summary>
public class SendResultResponseArgs : EventArgs
{
    public int Status;
    public int Id;

    public SendResultResponseArgs(int status, int id)
    {
        Status = status;
        Id = id;
    }
}
