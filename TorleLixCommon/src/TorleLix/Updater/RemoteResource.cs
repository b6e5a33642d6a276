/*
 * Data files the bot loads from the bot maker's API through TorleLixUpdater.updateResource. The
 * member name is the resource name in the API path and the file name of the local cached copy.
 */
namespace TorleLix.Updater;

public enum RemoteResource
{
    SFConfig,
    Dungeons,
    GuildPortal
}
