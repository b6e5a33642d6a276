/*
 * Loads the game server list once from the remote config and keeps it in a shared static cache.
 * GameServerInformationProvider parses the "servers" JSON array into GameServerInformation
 * records. ServerInformation wraps the result and indexes it both by id and by domain.
 * ResetServers drops the cache so the next read fetches and parses the list again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using TorleLix.Extensions;
using TorleLix.Updater;
using TorleLix.Utilities;

namespace TorleLix.Common;

/// <summary>
/// provides information about the game servers
/// </summary>
public class ServerInformation
{
    public List<GameServerInformation> All;
    /// <summary>
    /// Both maps are filled by the constructor. They are not updated if All changes later.
    /// </summary>
    public Dictionary<string, int> UrlToId = new();
    public Dictionary<int, string> IdToUrl = new();

    public ServerInformation(List<GameServerInformation> all)
    {
        All = all;
        foreach (var server in All)
        {
            IdToUrl[server.Id] = server.Domain;
            // If two entries share an id or domain, the later one overwrites the earlier one in
            // these maps.
            UrlToId[server.Domain] = server.Id;
        }
    }
}

/// <summary>
/// provides a list of all game servers
/// </summary>
public class GameServerInformationProvider
{
    private static ServerInformation? _serverInformation;

    public static ServerInformation? ServerInformation
    {
        get
        {
            // The lock makes concurrent first reads build the cache once. A failure is logged and
            // leaves null, so every later read tries the fetch again.
            lock (nameof(_serverInformation))
            {
                if (_serverInformation == null)
                {
                    try
                    {
                        // .Result blocks the caller until the updater task completes.
                        _serverInformation = new ServerInformation(TorleLixUpdater.Instance.updateResource(RemoteResource.SFConfig, ParseServerList).Result);
                    }
                    catch (Exception e)
                    {
                        Log.GeneralLog.writeLog(e);
                        _serverInformation = null;
                    }
                }

                return _serverInformation;
            }
        }
    }

    public static void ResetServers()
    {
        // The list is built again on the next read of ServerInformation.
        _serverInformation = null;
    }

    internal static List<GameServerInformation>? ParseServerList(string sfgameConfig)
    {
        try
        {
            using var doc = JsonDocument.Parse(sfgameConfig);
            var root = doc.RootElement;
            // A config without a "servers" property yields null rather than an empty list.
            if (!root.TryGetProperty("servers", out var serversArray))
            {
                return null;
            }

            var serverCountries = Enum.GetValues<ServerCountry>().ToList();
            var servers = new List<GameServerInformation>();
            foreach (var server in serversArray.EnumerateArray())
            {
                var countryCode = server.GetProperty("c").GetString();
                // Countries are matched by their country code. If none matches, FirstOrDefault
                // gives the enum's default value.
                var country = serverCountries.FirstOrDefault(s => s.GetCountryCode() == countryCode);

                servers.Add(new GameServerInformation(
                        server.GetProperty("i").GetInt32(),   // i → Id
                        server.GetProperty("d").GetString()!, // d → Domain
                        country,                              // c → Country
                        server.TryGetProperty("md", out var md) ? md.GetString() ?? string.Empty : string.Empty, // md → Message
                        (server.TryGetProperty("m", out var msg) && msg.TryGetDateTime(out var date))  ? date : default,      // m → Maintenance
                        server.TryGetProperty("t", out var t) ? (ServerType)t.GetInt32() : ServerType.normal // t → Servertype
                    )
                );
            }

            return servers;
        }
        catch (Exception e)
        {
            // Any missing required property or wrong JSON type ends up here, and the method
            // returns null.
            Console.WriteLine($"Parsing: {e}");
            return null;
        }
    }
}
