/*
 * A game character as a fighter: name, guild, level, class, attributes, armour, portal bonuses,
 * equipped items and potions. A bare Player carries only what its creator fills in (often just a
 * name); updatePlayer reads the character block of a server save list, whose offsets are listed
 * once in Account. Attribute getters without factors use the character's own potion and pet
 * bonuses, and damage follows the equipped weapons and the main attribute.
 */
namespace TorleLix.Common;

public class Player : EquippableFighter
{
    public Player(Server server) : base("Player")
    {
        Server = server;
    }

    public Server Server { get; }

    public string Name { get; set; } = "";

    /// <summary>
    /// Empty when the character is in no guild.
    /// </summary>
    public string GuildName { get; set; } = "";

    public ClassType Class { get; protected set; }

    public int Level { get; protected set; }

    public int Armor { get; protected set; }

    /// <summary>
    /// Life bonus in percent from the guild portal.
    /// </summary>
    public int PortalLifeBonus { get; protected set; }

    /// <summary>
    /// Damage bonus in percent from the demon portal.
    /// </summary>
    public int PortalDamageBonus { get; protected set; }

    /// <summary>
    /// True once the character has completed the mirror.
    /// </summary>
    public bool HasMirror { get; protected set; }

    public Potion? Potion1 { get; protected set; }
    public Potion? Potion2 { get; protected set; }
    public Potion? Potion3 { get; protected set; }

    /// <summary>
    /// Pet bonus factors per attribute as the save list reports them (percent / 100).
    /// </summary>
    private readonly Dictionary<Skilltype, double> _petBonus = new();

    protected IEnumerable<Potion> Potions => new[] { Potion1, Potion2, Potion3 }.OfType<Potion>();

    /// <summary>
    /// Reads the character block shared by the own save list and the save lists of other
    /// characters. Lists too short for a field leave that field as it was.
    /// </summary>
    protected void updatePlayer(List<string> data)
    {
        if (data.Count > Account.SaveName) Name = data[Account.SaveName].GetSFDecString();
        if (data.Count > Account.SaveGuildName) GuildName = data[Account.SaveGuildName].GetSFDecString();
        Level = (int)SaveValue(data, Account.SaveLevel, Level);
        Class = (ClassType)SaveValue(data, Account.SaveClass, (long)Class);
        Armor = (int)SaveValue(data, Account.SaveArmor, Armor);
        PortalLifeBonus = (int)SaveValue(data, Account.SavePortalLife, PortalLifeBonus);
        PortalDamageBonus = (int)SaveValue(data, Account.SavePortalDamage, PortalDamageBonus);
        HasMirror = SaveValue(data, Account.SaveMirror, HasMirror ? 1 : 0) == 1;

        if (data.Count >= Account.SaveBaseAttributes + 5)
        {
            var a = Account.SaveBaseAttributes;
            Skills = new Skills(new SkillJar(SFTools.ConvertToInt64(data[a]), SFTools.ConvertToInt64(data[a + 1]),
                SFTools.ConvertToInt64(data[a + 2]), SFTools.ConvertToInt64(data[a + 3]), SFTools.ConvertToInt64(data[a + 4])));
        }

        if (data.Count >= Account.SavePetBonus + 5)
        {
            var i = 0;
            foreach (var skill in AttributeOrder)
            {
                _petBonus[skill] = SFTools.ConvertToInt64(data[Account.SavePetBonus + i++]) / 100.0;
            }
        }

        if (data.Count >= Account.SaveEquipment + Account.EquipmentSlots * Item.PARSE_LEN)
        {
            Equipment = ReadEquipment(data, Account.SaveEquipment);
        }

        if (data.Count >= Account.SavePotions + 3 * Item.PARSE_LEN)
        {
            Potion1 = Item.parseItem(data, Account.SavePotions, Server) as Potion;
            Potion2 = Item.parseItem(data, Account.SavePotions + Item.PARSE_LEN, Server) as Potion;
            Potion3 = Item.parseItem(data, Account.SavePotions + 2 * Item.PARSE_LEN, Server) as Potion;
        }
    }

    /// <summary>
    /// Worn items from consecutive item records, each placed in the slot its type belongs to.
    /// </summary>
    protected Equipment ReadEquipment(List<string> data, int offset)
    {
        var equipment = new Equipment();
        for (var slot = 0; slot < Account.EquipmentSlots; slot++)
        {
            var item = Item.parseItem(data, offset + slot * Item.PARSE_LEN, Server);
            if (item.Position.EquipPosition() is { } pos)
            {
                equipment[pos] = item;
            }
        }

        return equipment;
    }

    /// <summary>
    /// The numeric value at an offset, or the fallback when the list is too short.
    /// </summary>
    protected static long SaveValue(List<string> data, int offset, long fallback) =>
        data.Count > offset ? SFTools.ConvertToInt64(data[offset]) : fallback;

    /// <summary>
    /// Order of the five attributes in every attribute group of the save list.
    /// </summary>
    protected static readonly Skilltype[] AttributeOrder =
        [Skilltype.Strength, Skilltype.Dexterity, Skilltype.Intelligence, Skilltype.Endurance, Skilltype.Luck];

    public virtual double getPetBonus(Skilltype type) => _petBonus.GetValueOrDefault(type);

    /// <summary>
    /// The factor of the equipped potion for an attribute, 0 without one.
    /// </summary>
    protected double PotionFactor(PotionType type) =>
        Potions.FirstOrDefault(p => p.PotionType == type)?.PotionSize.Effect() ?? 0;

    /// <summary>
    /// The potion factors of all five attributes, as the simulator takes them.
    /// </summary>
    public DSkillJar getPotionBonus() => new(
        PotionFactor(Skilltype.Strength.GetPotionType()), PotionFactor(Skilltype.Dexterity.GetPotionType()),
        PotionFactor(Skilltype.Intelligence.GetPotionType()), PotionFactor(Skilltype.Endurance.GetPotionType()),
        PotionFactor(Skilltype.Luck.GetPotionType()));

    public override ClassType GetClass() => Class;

    public override int getLevel() => Level;

    public override string getName() => Name;

    /// <summary>
    /// A gem in a character's weapon counts double.
    /// </summary>
    public override int getWeaponGemFactor() => 2;

    public override int getPortalDamageModifier() => PortalDamageBonus;

    public override int getPortalLifeModifier() => PortalLifeBonus;

    public override int getArmor() => Armor > 0 ? Armor : base.getArmor();

    public override long getStrength(double? pPotionFactor = null, double? pPetFactor = null) =>
        base.getStrength(pPotionFactor ?? PotionFactor(Skilltype.Strength.GetPotionType()), pPetFactor ?? getPetBonus(Skilltype.Strength));

    public override long getDexterity(double? pPotionFactor = null, double? pPetFactor = null) =>
        base.getDexterity(pPotionFactor ?? PotionFactor(Skilltype.Dexterity.GetPotionType()), pPetFactor ?? getPetBonus(Skilltype.Dexterity));

    public override long getIntelligence(double? pPotionFactor = null, double? pPetFactor = null) =>
        base.getIntelligence(pPotionFactor ?? PotionFactor(Skilltype.Intelligence.GetPotionType()), pPetFactor ?? getPetBonus(Skilltype.Intelligence));

    public override long getStamina(double? pPotionFactor = null, double? pPetFactor = null) =>
        base.getStamina(pPotionFactor ?? PotionFactor(Skilltype.Endurance.GetPotionType()), pPetFactor ?? getPetBonus(Skilltype.Endurance));

    public override long getLuck(double? pPotionFactor = null, double? pPetFactor = null) =>
        base.getLuck(pPotionFactor ?? PotionFactor(Skilltype.Luck.GetPotionType()), pPetFactor ?? getPetBonus(Skilltype.Luck));

    /// <summary>
    /// An equipped eternal-life potion adds a quarter to the life.
    /// </summary>
    public override long getLife()
    {
        var life = base.getLife(PotionFactor(PotionType.Constitution), getPetBonus(Skilltype.Endurance));
        return Potions.Any(p => p.PotionType == PotionType.Eternal_Life) ? (long)(life * 1.25) : life;
    }

    /// <summary>
    /// Weapon damage (main hand plus a weapon in the off hand, at least 1), scaled by the class
    /// damage factor and by one tenth of the main attribute. The portal bonus is left to the
    /// simulator, which reads it through getPortalDamageModifier.
    /// </summary>
    private long WeaponDamage(Func<Weapon, int> pick)
    {
        double dmg = Weapon is { } w ? pick(w) : 1;
        if (OffHand is Weapon offHand)
        {
            dmg += pick(offHand);
        }

        dmg = Math.Max(1, dmg) * DamageFactor;
        var mainStat = Math.Max(1, MainStat);
        return (long)(dmg * (1 + mainStat / 10.0));
    }

    public override long getMinDamage() => WeaponDamage(w => w.MinDmg);

    public override long getMaxDamage() => WeaponDamage(w => w.MaxDmg);

    public override double getAverageWeaponDamage() =>
        Weapon is { } w ? (w.MinDmg + w.MaxDmg) / 2.0 : 1;

    public override string ToString() => Name;
}
