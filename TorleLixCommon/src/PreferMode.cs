/*
 * One entry of an account's quest preference list. Normal picks by the tavern mode; the other
 * entries pick a quest with an epic item, a better item, a missing scrapbook monster, the running
 * event, keys and shards, an item for the witch, a red quest or a missing pet. The resource-like
 * entries (Mushrooms to UnderworldSouls) come from the default list. Stored by name.
 */
namespace TorleLix.Common;

public enum PreferMode
{
    Normal,
    /// <summary>
    /// The name the default list uses for Normal.
    /// </summary>
    None = Normal,
    EpicItem,
    BetterItem,
    MonsterforSA,
    PlayEvents,
    KeysAndShards,
    ItemForWitch,
    RedQuests,
    MissingPet,
    Mushrooms,
    Silver,
    Wood,
    Stone,
    Experience,
    UnderworldSouls
}
