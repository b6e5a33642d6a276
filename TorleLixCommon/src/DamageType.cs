/*
 * Kind of damage a side dealt in one round of a fight log (FightRound.FoeDamage/YourDamage).
 */
namespace TorleLix.Common;

public enum DamageType
{
}
