/*
 * Equipment slots of a fighter, numbered as the server numbers them (ICommand.PlayerPosition
 * sends the value, 0 meaning no slot). Head is another name for the helmet slot.
 */
namespace TorleLix.Common;

public enum ItemEquipPos
{
    Helmet = 1,
    Head = Helmet,
    Torso,
    Hand,
    Shoes,
    Amulet,
    Belt,
    Ring,
    Talisman,
    Weapon,
    Shield
}
