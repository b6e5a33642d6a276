/*
 * What the blacksmith is asked to do with an item.
 */
namespace TorleLix.Common;

public enum BlacksmithCommandType
{
    Disenchant
}
