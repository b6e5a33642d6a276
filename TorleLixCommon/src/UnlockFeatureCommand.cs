/*
 * Builds the server command that unlocks an offered feature (album, pet, pet nest) with its
 * sub-type.
 */
namespace TorleLix.Common;

public sealed record UnlockFeatureCommand(UnlockableFeatureType Type, int SubType) : Command("UnlockFeature", $"{(int)Type}/{SubType}");
