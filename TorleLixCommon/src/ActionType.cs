/*
 * What the character is busy with, valued with the server's action codes.
 */
namespace TorleLix.Common;

public enum ActionType
{
    None = 0,
    Work = 1,
    Quest = 2,
    Expedition = 3
}
