/*
 * Immutable payload for BaseProgram.OnUpdateStatus, carrying the status heading, the current step,
 * a progress value and a hint that the step may be slow.
 */
using System;

namespace TorleLix.Common;

public class ProgressEventArgs : EventArgs
{
    public ProgressEventArgs(string status, string substatus, double progress, bool couldTakeAWhile = false)
    {
        Status = status;
        SubStatus = substatus;
        Progress = progress;
        CouldTakeAWhile = couldTakeAWhile;
    }

    public string Status { get; private set; }

    public string SubStatus { get;  private set;  }

    public double Progress { get; private set; }

    public bool CouldTakeAWhile { get; private set; }
}
