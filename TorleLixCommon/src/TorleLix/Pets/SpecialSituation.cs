/*
 * Progress of the character a findable pet needs besides the finishing quest.
 */
namespace TorleLix.Pets;

public enum SpecialSituation
{
    None,
    StrongEnoughPets,
    StrongEnoughGuild,
    StrongEnoughArena,
    StrongEnoughFortress,
    Aura20,
    OsterosDone,
    TowerDone,
    ShadowDone,
    GemMineMax,
    FinishedDungeonPortal,
    Midnight
}
