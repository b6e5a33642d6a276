/*
 * Element of a pet (and of its habitat and fruit). Elements are 1 to 5: pet indexes come in blocks
 * of 20 per element and arrays per element are indexed with element - 1.
 */
namespace TorleLix.Common;

public enum PetClass
{
    None = 0,
    Shadow = 1,
    Light = 2,
    Earth = 3,
    Fire = 4,
    Water = 5
}
