/*
 * Commands render as name and arguments joined by a colon; static helpers format item positions
 * and identifiers for those arguments.
 */
namespace TorleLix.Common;

public interface ICommand
{
    string CommandName();
    string CommandArgs();

    public string CommandString() => this.CommandName() + ":" + this.CommandArgs();

    #region Helper methods

    /// <summary>
    /// Raw indexes 0 to 4 give "2/1" to "2/5"; from 5 on, the prefix is 5. For example, raw index 6
    /// gives "5/2".
    /// </summary>
    public static string ItemPos(BagPosition pos) {
        var actPos = pos.RawIndex + 1;
        return actPos > 5 ? $"5/{(actPos - 5)}" : $"2/{actPos}";
    }

    public static string ItemMoveIdent(Item item) => $"{(int)item.Position}/{item.OrigModel}/{item.rawSellPrice}/{item.MushroomPrice}";

    /// <summary>
    /// A slot with no equip position gives 0.
    /// </summary>
    public static int PlayerPosition(ItemType slot) => (int)slot.EquipPosition().GetValueOrDefault();

    #endregion
}
