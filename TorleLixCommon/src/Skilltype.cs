/*
 * The five character attributes. Exactly these five: item attribute lookups switch over them
 * without a default.
 */
namespace TorleLix.Common;

public enum Skilltype
{
    Strength,
    Dexterity,
    Intelligence,
    Endurance,
    Luck
}
