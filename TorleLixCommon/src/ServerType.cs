/*
 * Kind of game server as numbered in the server list ("t"); a server without a number is normal.
 */
namespace TorleLix.Common;

public enum ServerType
{
    normal = 0
}
