/*
 * How many soldiers a fortress attack sends: the advised number, fewer or more by the account's
 * percentage, or one soldier.
 */
namespace TorleLix.Common;

public enum FortressAttackType
{
    Normal,
    /// <summary>
    /// The name of the settings default; it attacks with the advised soldiers like Normal.
    /// </summary>
    Chest = Normal,
    LessSoldiers,
    MoreSoldiers,
    OneSoldier
}
