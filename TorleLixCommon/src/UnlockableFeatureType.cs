/*
 * Features the server offers to unlock: the scrapbook album, a hatched pet, a pet nest.
 */
namespace TorleLix.Common;

public enum UnlockableFeatureType
{
    Album,
    Pet,
    PetNest
}
