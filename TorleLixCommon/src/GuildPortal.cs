/*
 * The guild portal: one boss per stage, fought once a day by each member. The bosses come from
 * the bot maker's "GuildPortal" resource (a JSON array of monsters in stage order, with the
 * fields of the dungeon monsters) and are loaded once, on first use. A guild's portal knows how
 * many stages the guild has won; it is completed when every boss is beaten.
 */
using System.Collections.ObjectModel;
using System.Text.Json.Nodes;
using TorleLix.Updater;

namespace TorleLix.Common;

public class GuildPortal
{
    /// <summary>
    /// Empty when the resource could not be had.
    /// </summary>
    private static readonly Lazy<ReadOnlyCollection<Monster>> _monster = new(() =>
    {
        try
        {
            return (TorleLixUpdater.Instance.updateResource(RemoteResource.GuildPortal, parseMonsters).Result ?? []).AsReadOnly();
        }
        catch (Exception e)
        {
            Log.GeneralLog.writeLog("Could not load the guild portal monsters", LogWeight.Error, LogSource.Guild, e);
            return new List<Monster>().AsReadOnly();
        }
    });

    /// <summary>
    /// The portal's bosses, stage 1 first.
    /// </summary>
    public static ReadOnlyCollection<Monster> Monster => _monster.Value;

    /// <summary>
    /// Stages the guild has won.
    /// </summary>
    public int Progress { get; internal set; }

    public bool isCompleted => Monster.Count > 0 && Progress >= Monster.Count;

    /// <summary>
    /// Fights the account's portal battle of today. Null when the account is in no guild.
    /// </summary>
    public static Response? enter(Account acc)
    {
        if (acc.Guild == null)
        {
            return null;
        }

        var response = acc.SendRaw("GroupPortalBattle", "");
        if (!response.IsError)
        {
            acc.PortalFought = true;
            acc.Log.writeLog("Fought the guild portal", LogWeight.Info, LogSource.Guild);
        }

        return response;
    }

    /// <summary>
    /// Null for text that is no JSON array.
    /// </summary>
    private static List<Monster>? parseMonsters(string raw)
    {
        if (JsonNode.Parse(raw) is not JsonArray monsters)
        {
            return null;
        }

        return monsters.OfType<JsonNode>().Select(DungeonCollection.parseMonster).ToList();
    }
}
