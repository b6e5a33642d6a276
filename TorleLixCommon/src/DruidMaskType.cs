/*
 * Mask a druid wears; EquippableFighter keeps it as an optional value.
 */
namespace TorleLix.Common;

public enum DruidMaskType
{
}
