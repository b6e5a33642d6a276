/*
 * A feature the server offers to unlock (album, hatched pet, pet nest), with the sub-type the unlock
 * command needs (for a pet its index, 20 per element). A class, so that a missing feature is null.
 */
namespace TorleLix.Common;

public sealed record UnlockableFeature(UnlockableFeatureType Type, int SubType);
