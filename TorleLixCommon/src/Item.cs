/*
 * Turns raw numeric item records from the server into typed items and supports comparing, copying
 * and pricing them. The parse methods take a fixed-length record of PARSE_LEN numeric fields. The
 * low byte of field 0 picks which subclass to build. The protected constructor then decodes the
 * socket gem, model, price, enchantment, attributes, rune, class and image identifier from fixed
 * field positions. Clone makes a shallow copy with its own attribute map, or a weakened copy that
 * serves as a baseline in fight simulations. Equals and GetHashCode let parsed items be matched
 * against each other.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using TorleLix.Properties;

namespace TorleLix.Common;

public class Item : BaseClass, IItem {
	public Item() : base("Item") => buyDesire = false;
	/// <summary>
	/// Backs the five attribute properties below. Clone gives each copy a new map so that changing
	/// a clone's attributes never touches the source item.
	/// </summary>
	public EnumMap<Skilltype, int> Attributes = new();
	public ItemType       Position     { get; protected set; }
	public bool           buyDesire    { get; set; }
	public Enchantment    Enchantment  { get; set; }
	public long           EnchantmentStr   { get; set; }
	public long           ItemQuality  { get; set; }
	public bool           IsWashed     { get; set; }
	public Rune           Rune         { get; set; }
	public ClassType      Class        { get; set; }
	public int            Strength     { get => Attributes[Skilltype.Strength];     set => Attributes[Skilltype.Strength] = value; }
	public int            Dexterity    { get => Attributes[Skilltype.Dexterity];    set => Attributes[Skilltype.Dexterity] = value; }
	public int            Intelligence { get => Attributes[Skilltype.Intelligence]; set => Attributes[Skilltype.Intelligence] = value; }
	public int            Stamina      { get => Attributes[Skilltype.Endurance];    set => Attributes[Skilltype.Endurance] = value; }
	public int            Luck         { get => Attributes[Skilltype.Luck];         set => Attributes[Skilltype.Luck] = value; }
	public int            Armor        { get; set; }
	public int            EpicValue    { get; private set; }
	public bool           isEpic       { get; private set; }
	public int            MushroomPrice    { get; private set; }
	public long           rawSellPrice { get; private set; }

	/// <summary>
	/// The raw price is stored in hundredths, so a raw value of 12345 gives 123.45.
	/// </summary>
	public double SellPrice => rawSellPrice / 100.0;

	public string Name { get; private set; }

	public bool HasSocket { get; private set; }

	public Gem Gem { get; set; }

	public string   Identifier   { get; protected set; }
	
	public bool     Stinks       { get; private set; }
	
	/// <summary>
	/// Number of fields in one item record. The parse methods read exactly this many, and the
	/// constructor treats shorter arrays as an empty item.
	/// </summary>
	public const int PARSE_LEN = 19;

	/// <summary>
	/// False for keys, consumables, resources, gems and other non-wearable types. Every other type
	/// counts as equippable.
	/// </summary>
	public bool CanEqip => Position != ItemType.Dungeonkey && Position != ItemType.ToiletKey && Position != ItemType.Scrapbook && Position != ItemType.Shard && Position != ItemType.Potion && Position != ItemType.Gem
	                       && Position != ItemType.Resource && Position != ItemType.PetItem && Position != ItemType.QuickSandGlass && Position != ItemType.HeartOfDarkness && Position != ItemType.WheelOfFortuneV2 && Position != ItemType.Gral
	                       && Position != ItemType.Mannequin && Position != ItemType.EpicItemBag;

	public int OrigModel {get; private set;}

	/// <summary>
	/// Doubles the sell price when the witch is unlocked for the account's level, the item is
	/// equippable, and the server's witch accepts it. For example, a SellPrice of 10 becomes 20.
	/// </summary>
	public double getCurrentMaxProfit(Account account) => Witch.IsWitchAvailable(account.Level) && CanEqip && account.Server.Witch.CanUseItem(this, account.SubEvent) ? SellPrice * 2 : SellPrice;

	public virtual string GetName() => Name;

	public Gem getGem() => Gem;

	/// <summary>
	/// MemberwiseClone shares references such as Gem and Rune with the source. With toZero, the
	/// attributes stay empty and armor and epic value are cleared. Weapon damage is scaled to 55%
	/// with truncation, so 101–200 becomes 55–110. A socketed gem is swapped for an all-type gem,
	/// leaving a weakened baseline of the same slot. Otherwise the five attributes are copied into
	/// the new map.
	/// </summary>
	public IItem Clone(bool toZero = false) {
		var i = (Item)MemberwiseClone();
		i.Attributes = new();
		if (toZero) {
			i.Armor = 0;
			i.EpicValue = 0;
			if (i is Weapon weapon) {
				weapon.MinDmg = (int)(0.55 * weapon.MinDmg);
				weapon.MaxDmg = (int)(0.55 * weapon.MaxDmg);
			}
			if (i.HasSocket && i.Gem != null) {
				i.Gem = new Gem(GemType.All, 35, 0);
			}
		} else {
			i.Attributes[Skilltype.Dexterity] = Attributes[Skilltype.Dexterity];
			i.Attributes[Skilltype.Strength] = Attributes[Skilltype.Strength];
			i.Attributes[Skilltype.Intelligence] = Attributes[Skilltype.Intelligence];
			i.Attributes[Skilltype.Endurance] = Attributes[Skilltype.Endurance];
			i.Attributes[Skilltype.Luck] = Attributes[Skilltype.Luck];
		}
		return i;
	}

	/// <summary>
	/// Lists the slot, class, the five attributes plus epic value, and the sell price. The gem part
	/// is added only when the socket holds a real gem.
	/// </summary>
	public override string ToString() {
		return HasSocket && Gem != null && Gem.GemType != GemType.Nothing
			? $"{Position.ToLocalizedString()} f. {Class}, {Strength}/{Dexterity}/{Intelligence}/{Stamina}/{Luck}/{EpicValue} ({SellPrice}) {Resources.WithGem} +{Gem.Value} {Gem.GemType.ToLocalizedString()}"
			: $"{Position.ToLocalizedString()} f. {Class}, {Strength}/{Dexterity}/{Intelligence}/{Stamina}/{Luck}/{EpicValue} ({SellPrice})";
	}

	public string ToShortString() {
		return HasSocket && Gem != null && Gem.GemType != GemType.Nothing
			? $"{Strength}/{Dexterity}/{Intelligence}/{Stamina}/{Luck}/{EpicValue} ({SellPrice}) {Resources.WithGem} +{Gem.Value} {Gem.GemType.ToLocalizedString()}"
			: $"{Strength}/{Dexterity}/{Intelligence}/{Stamina}/{Luck}/{EpicValue} ({SellPrice})";
	}
	
	/// <summary>
	/// ignoreIdentifier lets two items with the same stats but different image identifiers compare
	/// equal. The gem is compared through its own Equals, the rune by type and value.
	/// </summary>
	public bool Equals(object obj, bool ignoreIdentifier) {
		if (ReferenceEquals(this, obj)) return true;
		return obj is Item i
		       && Position == i.Position
		       && Armor == i.Armor
		       && Class == i.Class
		       && Dexterity == i.Dexterity
		       && Enchantment == i.Enchantment
		       && EpicValue == i.EpicValue
		       && isEpic == i.isEpic
		       && SellPrice == i.SellPrice
		       && Intelligence == i.Intelligence
		       && Luck == i.Luck
		       && MushroomPrice == i.MushroomPrice
		       && Name == i.Name
		       && HasSocket == i.HasSocket
		       && Stamina == i.Stamina
		       && Stinks == i.Stinks
		       && Strength == i.Strength
		       && Equals(Gem, i.Gem)
		       && Rune?.RuneType == i.Rune?.RuneType && Rune?.Value == i.Rune?.Value
		       && (ignoreIdentifier || Identifier == i.Identifier);
	}

	public override bool Equals(object obj) => Equals(obj, false);

	/// <summary>
	/// A missing rune or gem is hashed as -1 so that it differs from a real value. The gem goes in
	/// by type and value, as Gem.Equals compares it.
	/// </summary>
	public override int GetHashCode() {
		var hashCode = new HashCode();
		hashCode.Add(Strength);
		hashCode.Add(Dexterity);
		hashCode.Add(Intelligence);
		hashCode.Add(Stamina);
		hashCode.Add(Luck);
		hashCode.Add(rawSellPrice);
		hashCode.Add((int)Position);
		hashCode.Add((int)Enchantment);
		hashCode.Add(EpicValue);
		hashCode.Add(isEpic);
		hashCode.Add(MushroomPrice);
		hashCode.Add(HasSocket);
		hashCode.Add(Stinks);
		hashCode.Add(Rune?.Value ?? -1);
		hashCode.Add((int?)Rune?.RuneType ?? -1);
		hashCode.Add(Gem?.Value ?? -1);
		hashCode.Add((int?)Gem?.GemType ?? -1);
		return hashCode.ToHashCode();
	}

	public void changeGem(Gem gem) => Gem = gem;

	/// <summary>
	/// Creates a helmet that has a socket but no gem.
	/// </summary>
	public static Item createSocketableItem() => new() { Position = ItemType.Helmet, HasSocket = true };

	/// <summary>
	/// Empty strings become 0, and long.Parse throws on any other non-numeric field. If fewer than
	/// PARSE_LEN fields remain after offset, the constructor returns an item with position None. A
	/// potion record whose field 3 is above 16 is built as a ResourceItem instead of a Potion.
	/// </summary>
	public static Item parseItem(List<string> itemData, int offset, Server srv = null) {
		var parse = itemData.Skip(offset).Take(PARSE_LEN).Select(s => string.IsNullOrEmpty(s) ? 0L : long.Parse(s)).ToArray();
		return parse.Length != PARSE_LEN ? new Item(parse) : (ItemType)(int)(parse[0] & 0xFF) switch {
			ItemType.Shield      => new Shield(parse),
			ItemType.Weapon      => new Weapon(parse),
			ItemType.Potion      => parse[3] <= 16 ? new Potion(parse, srv) : new ResourceItem(parse),
			ItemType.Shard       => new ShardOrKey(parse),
			ItemType.Gem         => new Gem(parse),
			ItemType.PetItem     => new PetItem(parse),
			ItemType.QuickSandGlass      => new QuickSandGlassOrGral(parse),
			ItemType.Dungeonkey  => new ShardOrKey(parse),
			_                       => new Item(parse)
		};
	}

	/// <summary>
	/// Works like parseItem but reads from the start of the list. A short record returns null
	/// instead of an empty item. An undefined type byte gives an item with position Unknown instead
	/// of the constructor's None.
	/// </summary>
	public static Item parseItem2(List<string> itemData, Server srv = null) {
		var parse = itemData.Take(PARSE_LEN).Select(s => string.IsNullOrEmpty(s) ? 0L : long.Parse(s)).ToArray();
		return parse.Length != PARSE_LEN ? null :
			(ItemType)(int)(parse[0] & 0xFF) switch {
				ItemType.Shield                 => new Shield(parse),
				ItemType.Weapon                 => new Weapon(parse),
				ItemType.Potion                 => parse[3] <= 16 ? new Potion(parse, srv) : new ResourceItem(parse),
				ItemType.Shard                  => new ShardOrKey(parse),
				ItemType.Gem                    => new Gem(parse),
				ItemType.PetItem                => new PetItem(parse),
				ItemType.QuickSandGlass => new QuickSandGlassOrGral(parse),
				ItemType.Dungeonkey             => new ShardOrKey(parse),
				_                               => !Enum.IsDefined(typeof(ItemType), (int)(parse[0] & 0xFF)) ? new Item{ Position = ItemType.Unknown } : new Item(parse),
			};
	}

	/// <summary>
	/// Field layout: 0 type (low byte), 1 gem id, 2 enchantment code and armor, 3 model (low 16
	/// bits), 4 enchantment strength, 5–12 colour values, 7–9 attribute kinds paired with values in
	/// 10–12, 13 price in hundredths, 14 mushroom price (low byte), 16 gem value, 17 quality, 18
	/// washed flag.
	/// </summary>
	protected Item(long[] data) : base("Item") {
		if(data.Length < PARSE_LEN) {
			Position = ItemType.None;
			Class = ClassType.All;
			return;
		}
		var gemId = (int)data[1];
		var gemV = (int)data[16];
		// The gem is decoded before the type checks, so even a type-0 or undefined-type record
		// keeps its socket and gem.
		if(gemId > 0) {
			HasSocket = true;
			Gem = new Gem(Common.Gem.IDtoGemType(gemId), gemId, gemV);
		}

		OrigModel = (int)(data[3] & 0xFFFF);
		var itemType = (int)(data[0] & 0xFF);
		// A type-0 record keeps only its gem and model. Position, class, price and attributes stay
		// at their defaults.
		if(itemType == 0)
			return;
		if(!Enum.IsDefined(typeof(ItemType), itemType)) {
			Position = ItemType.None;
			Class = ClassType.All;
			return;
		}
		rawSellPrice = data[13];
		Stinks = SellPrice == 0.0;
		// An item is epic when model % 1000 is 50 or more. For example, model 3052 gives 52, so
		// the item is epic.
		isEpic = OrigModel % 1000 >= 50;
		MushroomPrice = (int) (data[14] & 0xFF);
		Position = Position == ItemType.None ? (ItemType) itemType : Position;
		// The range 5..13 excludes its end, so fields 5 through 12 (eight values) feed the colour
		// variation.
		Identifier = CalcItemIdent(itemType, OrigModel, data[5..13]);
		Enchantment = data[2] switch
		{
			11L => Enchantment.SwordOfVengeance,
			31L => Enchantment.MariosBeard,
			41L => Enchantment.Boots36960Feet,
			51L => Enchantment.ShadowOfTheCowboy,
			61L => Enchantment.AdventurersArchaeologicalAura,
			71L => Enchantment.ThirstyWanderer,
			81L => Enchantment.UnholyAcquisitiveness,
			91L => Enchantment.GraveRobbersPrayer,
			101L => Enchantment.RobberBaronRitual,
			_ => Enchantment.None
		};
		EnchantmentStr = data[4];
		ItemQuality = data[17];
		IsWashed = data[18] != 0;
		Armor = (int) data[2];
		// Each (kind, value) pair is applied in turn. A zero value is skipped, so a later empty
		// pair cannot clear an attribute set by an earlier one.
		SetAttribute((int) data[7], (int) data[10]);
		SetAttribute((int) data[8], (int) data[11]);
		SetAttribute((int) data[9], (int) data[12]);
		// The thousands part of the model picks the class. For example, model 2015 gives 2 + 1 =
		// 3. The same part drives the model variation in CalcItemIdent.
		var numToClass = (int) ((data[3] & 0xFFFF) / 1000) + 1;
		Class = whichClassisthisItem(Position, numToClass);
	}
	
	private static ClassType whichClassisthisItem(ItemType p, int numtoclass)
	{
		// Item types 8 to 11 fit every class whatever the model number says.
		if ((int)p is >= 8 and <= 11)
		{
			return ClassType.All;
		}
		var itemClass = (ClassType) numtoclass;
		if (itemClass != ClassType.Warrior && itemClass != ClassType.Mage && itemClass != ClassType.Scout)
			Console.WriteLine("ItemPosition: " + p + " numtoclass: " + numtoclass);
		return itemClass;
	}

	/// <summary>
	/// Builds the image id from type, model, colour and model variation. Example: type 1, raw model
	/// 2015, colour fields summing to 23. The model id is 15, which is below 50, so colour = 23 % 5
	/// + 1 = 4. Model variation = 2 + 1 = 3, giving "itm1-15-4-3". Epic models always use colour 1,
	/// and type 8 always uses model variation 1.
	/// </summary>
	private static string CalcItemIdent(long itemType, int rawModelId, long[] colorValues) {
		var modelId = rawModelId % 1000;
		var colorVariation = modelId < 50 ? colorValues.Sum() % 5 + 1 : 1;
		var modelVariation = itemType == 8 ? 1 : rawModelId / 1000 + 1;
		
		return itemType switch
		{
			10 => $"itm{itemType}-{modelId}-1",
			12 or 20 => $"itm{itemType}-{modelId}-1",
			11 or 13 or 18 or 19 => $"itm{itemType}-{modelId}-{colorVariation}",
			16 or 17 => $"itm{itemType}-{modelId}-{modelVariation}",
			14 when rawModelId == 10000 => "sf_icon_epic",
			_ => $"itm{itemType}-{modelId}-{colorVariation}-{modelVariation}"
		};
	}

	/// <summary>
	/// Kinds 1–5 set one attribute, 6 sets the epic value, and 21–23 set one main attribute
	/// together with stamina and luck. Kind 0 is ignored. Any other kind becomes the item's Rune if
	/// RuneType defines it, otherwise it is dropped.
	/// </summary>
	private void SetAttribute(int pAttr, int pValue, bool dontOverwriteWithZero = true) {
		if (pValue == 0 & dontOverwriteWithZero) {
			return;
		}
		switch (pAttr) {
			case 1:
				Strength = pValue;
				break;
			case 2:
				Dexterity = pValue;
				break;
			case 3:
				Intelligence = pValue;
				break;
			case 4:
				Stamina = pValue;
				break;
			case 5:
				Luck = pValue;
				break;
			case 6:
				EpicValue = pValue;
				break;
			case 21:
				Strength = Stamina = Luck = pValue;
				break;
			case 22:
				Dexterity = Stamina = Luck = pValue;
				break;
			case 23:
				Intelligence = Stamina = Luck = pValue;
				break;
			case 0:
				break;
			default:
				var runeType = (RuneType)pAttr;
				if (Enum.IsDefined(runeType)) {
					Rune = new Rune{ RuneType = runeType, Value = pValue };
				}
				break;
		}
	}

	/// <summary>
	/// Adds the epic value to the base attribute. For example, Strength 100 with EpicValue 20 gives
	/// 120.
	/// </summary>
	public int GetAttribute(Skilltype typ) =>
		typ switch {
			Skilltype.Strength     => Strength + EpicValue,
			Skilltype.Dexterity    => Dexterity + EpicValue,
			Skilltype.Intelligence => Intelligence + EpicValue,
			Skilltype.Endurance    => Stamina + EpicValue,
			Skilltype.Luck         => Luck + EpicValue
		};

	public void SetItemPosition(ItemType newPos) => Position = newPos;
}
