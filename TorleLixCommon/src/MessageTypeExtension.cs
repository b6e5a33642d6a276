/*
 * Treats types with values 0 and 1, plus guild deleted, kick and invite messages, as deletable.
 */
#nullable enable


namespace TorleLix.Common;

public static class MessageTypeExtension
{

  public static bool IsDeletable(this MessageType msg) =>
    (int)msg is 0 or 1 ||
    msg is MessageType.GuildDeleted or MessageType.GuildKick or MessageType.GuildInvite;

}
