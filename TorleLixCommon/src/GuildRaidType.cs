/*
 * Guild raids. The names are those of the Raid elements in the Resources.Raids data; a "_II" or
 * "_III" suffix marks a later round of the same raid (see ToLocalizedString).
 */
namespace TorleLix.Common;

public enum GuildRaidType
{
    Catacombs,
    Catacombs_II,
    Catacombs_III
}
