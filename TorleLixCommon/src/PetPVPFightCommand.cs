/*
 * Builds the server command that attacks another player's pets of one element.
 */
namespace TorleLix.Common;

public sealed record PetPVPFightCommand(int EnemyId, PetClass PetClass) : Command("PetsPvPFight", $"{EnemyId}/{(int)PetClass}");
