/*
 * What a reward gives: the kinds decoded from the game's reward codes (RewardTypeExtensions) and
 * the item kinds of the expedition reward priority list. Member names are resource keys and are
 * stored by name.
 */
namespace TorleLix.Common;

public enum RewardType
{
    Unknown,
    HellevatorPoints,
    HellevatorCards,
    Mushrooms,
    Gold,
    LuckyCoins,
    Wood,
    Stone,
    Arcane,
    Metal,
    Souls,
    Fruit,
    LegendaryGem,
    GoldFidget,
    SilverFidget,
    BronzeFidget,
    Gem,
    FruitBasket,
    XP,
    Egg,
    QuicksandGlass,
    Honor,
    Beer,
    Frame,
    MountCow,
    MountHorse,
    MountRaptor,
    MountDragon,
    Equipment,
    EpicEquipment,
    Artefact,
    ArtefactPieceWarrior,
    ArtefactPieceRogue,
    ArtefactPieceMage,
    Key,
    WarriorLegendaryGemstone,
    MageLegendaryGemstone,
    RogueLegendaryGemstone,
    WarriorRunestone,
    MageRunestone,
    RogueRunestone,
    WarriorBlackgemstone,
    MageBlackgemstone,
    RogueBlackgemstone,
    Armor,
    Weapon,
    Headgear,
    Shield
}
