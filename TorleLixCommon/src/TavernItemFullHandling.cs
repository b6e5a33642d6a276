/*
 * What the tavern does when the bag is full before a quest: nothing more (None), wait ten minutes,
 * do an hour of city guard (always or only with the mirror), or start the quest anyway (Ignore).
 */
namespace TorleLix.Common;

public enum TavernItemFullHandling
{
    None,
    Wait,
    DoCityguardIfMirror,
    DoCityguard,
    Ignore
}
