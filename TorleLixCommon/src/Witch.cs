/*
 * The witch of a game server: from a character level on she takes one item type at a time into
 * her cauldron and enchants worn items. Server keeps one instance and sets the wanted item type
 * through update when an answer carries it. DropItem gives her a bag item, EnchantAll asks her to
 * enchant every worn item that has no enchantment yet and is not excluded by the settings.
 */
namespace TorleLix.Common;

public class Witch
{
    /// <summary>
    /// Character level from which the witch can be used.
    /// </summary>
    private const int MinLevel = 66;

    /// <summary>
    /// None until the server has told which item type the witch collects.
    /// </summary>
    public ItemType WantedItemType { get; private set; } = ItemType.None;

    public static bool IsWitchAvailable(int level) => level >= MinLevel;

    /// <summary>
    /// Takes the item type code the server names for the witch; an unknown code clears it.
    /// </summary>
    public void update(long itemTypeCode) =>
        WantedItemType = Enum.IsDefined(typeof(ItemType), (int)itemTypeCode) ? (ItemType)(int)itemTypeCode : ItemType.None;

    /// <summary>
    /// The witch takes wearable items of the type she currently collects. No sub-event changes
    /// what she accepts.
    /// </summary>
    public bool CanUseItem(Item item, SubEvent subEvent) =>
        item != null && WantedItemType != ItemType.None && item.CanEqip && item.Position == WantedItemType;

    /// <summary>
    /// Throws the item at the bag position into the cauldron.
    /// </summary>
    public static Response DropItem(Account acc, BagPosition pos) =>
        acc.Send(new WitchCommand("PlayerWitchSpendItem", ICommand.ItemPos(pos)));

    /// <summary>
    /// Sends one enchant request per worn item without enchantment whose slot has one and is not
    /// excluded by the settings; a refused request (not unlocked yet, too little gold) is logged and
    /// the next item is tried.
    /// </summary>
    public void EnchantAll(Account acc)
    {
        var excluded = acc.Settings.ExcludeItemsFromEnchantment;
        foreach (var item in acc.getItems().Where(i => i.Enchantment == Enchantment.None && !excluded.Contains(i.Position)).ToList())
        {
            if (EnchantmentCode(item.Position) is not { } code)
                continue;
            var response = acc.Send(new WitchCommand("PlayerWitchEnchantItem", code.ToString()));
            if (response == null || response.IsError)
                acc.Log.writeLog($"Witch could not enchant {item.Position}: {response?.ErrorString}", LogWeight.Debug, LogSource.Equipment);
            else
                acc.Log.writeLog($"Witch enchanted {item.Position}", LogWeight.Info, LogSource.Equipment);
        }
    }

    /// <summary>
    /// Server code of the enchantment for an item type as Item decodes it: ten times the type
    /// code plus one (11 for weapons up to 101 for talismans); shields (type 2) have none.
    /// </summary>
    private static int? EnchantmentCode(ItemType type) =>
        (int)type is 1 or (>= 3 and <= 10) ? (int)type * 10 + 1 : null;

    private sealed class WitchCommand(string name, string args) : ICommand
    {
        public string CommandName() => name;

        public string CommandArgs() => args;
    }
}
