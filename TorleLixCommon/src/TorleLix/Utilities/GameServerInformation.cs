/*
 * Immutable description of one game server, filled once by the constructor. A server counts as
 * merged exactly when MergeDomain is neither null nor empty. MergeDate is stored as given, so it
 * holds a value even when the server has not been merged.
 */
using System;
using TorleLix.Common;

namespace TorleLix.Utilities;

public class GameServerInformation
{
    public int Id { get; }
    public string Domain { get; }
    public ServerCountry Country { get; }
    public string MergeDomain { get; }
    public DateTime MergeDate { get; }
    public bool HasBeenMerged => !string.IsNullOrEmpty(MergeDomain);
    public ServerType ServerType { get; }

    public GameServerInformation(int id, string domain, ServerCountry country, string mergeDomain, DateTime mergeDate, ServerType serverType)
    {
        Id = id;
        Domain = domain;
        Country = country;
        MergeDomain = mergeDomain;
        MergeDate = mergeDate;
        ServerType = serverType;
    }
}
