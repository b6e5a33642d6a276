/*
 * Builds the server command that fights the guild's hydra; rush pays for a battle beyond the free
 * one.
 */
namespace TorleLix.Common;

public sealed record AttackHydraCommand : Command
{
    public AttackHydraCommand(bool rush = false) : base("GroupPetBattle", rush ? "1" : "0")
    {
    }
}
