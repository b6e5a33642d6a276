/*
 * Maps an item type to the equipment slot it occupies. Helmet through shield each map to the slot
 * of the same name, and every other type, such as keys, potions or gems, gives null because it
 * cannot be worn.
 */
namespace TorleLix.Common;


public static class ItemTypeExtensions{
	public static ItemEquipPos? EquipPosition(this ItemType position){
		switch(position){
			case ItemType.Helmet:
				return ItemEquipPos.Helmet;
			case ItemType.Torso:
				return ItemEquipPos.Torso;
			case ItemType.Hand:
				return ItemEquipPos.Hand;
			case ItemType.Shoes:
				return ItemEquipPos.Shoes;
			case ItemType.Amulet:
				return ItemEquipPos.Amulet;
			case ItemType.Belt:
				return ItemEquipPos.Belt;
			case ItemType.Ring:
				return ItemEquipPos.Ring;
			case ItemType.Talisman:
				return ItemEquipPos.Talisman;
			case ItemType.Weapon:
				return ItemEquipPos.Weapon;
			case ItemType.Shield:
				return ItemEquipPos.Shield;
			default:
				return null;
		}
	}
}
