/*
 * Loads each raid type's monster list, boss and price from the bundled Raids XML. This happens
 * once, in the static constructor, into three static dictionaries keyed by GuildRaidType. An
 * instance holds only a Type and reads its data from those shared tables, so every instance of the
 * same type sees the same entries. getRaids builds one instance for each type that got a boss
 * stored. A parse failure is logged and ends the load, so the tables then hold only the raids read
 * before it.
 */
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace TorleLix.Common;

public class GuildRaid : BaseClass
{
    public GuildRaid() : base("GuildRaid") { }

    /// <summary>
    /// Trash mobs per raid type, in document order. Only the static constructor fills this table;
    /// nothing in this class changes it afterwards.
    /// </summary>
    private static readonly Dictionary<GuildRaidType, List<Monster>> _monster = [];
    private static readonly Dictionary<GuildRaidType, Monster> _bossMonster = [];
    /// <summary>
    /// Raid price per type. A missing or empty price attribute stores 0, and any other value is
    /// read with int.Parse and widened to long.
    /// </summary>
    private static readonly Dictionary<GuildRaidType, long> _prices = [];

    static GuildRaid()
    {
        try
        {
            // Each Raid element needs a name attribute that matches a GuildRaidType member
            // exactly. Otherwise Enum.Parse throws, and that ends the whole load in the catch
            // below.
            var doc = XDocument.Parse(Properties.Resources.Raids);
            foreach (var raidsElement in doc.Root.Elements("Raid"))
            {
                var monsters = new List<Monster>();
                var type = (GuildRaidType)Enum.Parse(typeof(GuildRaidType), raidsElement.Attribute("name").Value);
                // Dictionary.Add throws on a repeated key, so a second Raid with the same name
                // stops the load here.
                _prices.Add(type, raidsElement.Attribute("price") != null && raidsElement.Attribute("price").Value != "" ? int.Parse(raidsElement.Attribute("price").Value) : 0);
                // Only the first Mob child of each Trashmobs element is read. A Trashmobs element
                // with no Mob gives a null element, and the property reads below then throw.
                foreach (var trashMobs in raidsElement.Elements("Trashmobs"))
                {
                    var mobXElement = trashMobs.Element("Mob");
                    // A stat whose element is missing or empty becomes 0, a missing class becomes
                    // Warrior and a missing name an empty string. Non-numeric text still throws
                    // from int.Parse.
                    monsters.Add(new Monster()
                    {
                        Armor = mobXElement.Element("armor") != null && mobXElement.Element("armor").Value != "" ? int.Parse(mobXElement.Element("armor").Value) : 0,
                        ClassType = mobXElement.Element("class") != null && mobXElement.Element("class").Value != "" ? (ClassType)Enum.Parse(typeof(ClassType), mobXElement.Element("class").Value) : ClassType.Warrior,
                        Dexterity = mobXElement.Element("dexterity") != null && mobXElement.Element("dexterity").Value != "" ? int.Parse(mobXElement.Element("dexterity").Value) : 0,
                        Intelligence = mobXElement.Element("intelligence") != null && mobXElement.Element("intelligence").Value != "" ? int.Parse(mobXElement.Element("intelligence").Value) : 0,
                        Level = mobXElement.Element("level") != null && mobXElement.Element("level").Value != "" ? int.Parse(mobXElement.Element("level").Value) : 0,
                        Life = mobXElement.Element("life") != null && mobXElement.Element("life").Value != "" ? int.Parse(mobXElement.Element("life").Value) : 0,
                        Luck = mobXElement.Element("luck") != null && mobXElement.Element("luck").Value != "" ? int.Parse(mobXElement.Element("luck").Value) : 0,
                        Stamina = mobXElement.Element("constitution") != null && mobXElement.Element("constitution").Value != "" ? int.Parse(mobXElement.Element("constitution").Value) : 0,
                        MaxDamage = mobXElement.Element("maxDamage") != null && mobXElement.Element("maxDamage").Value != "" ? int.Parse(mobXElement.Element("maxDamage").Value) : 0,
                        MinDamage = mobXElement.Element("minDamage") != null && mobXElement.Element("minDamage").Value != "" ? int.Parse(mobXElement.Element("minDamage").Value) : 0,
                        Name = mobXElement.Element("name") != null && mobXElement.Element("name").Value != "" ? mobXElement.Element("name").Value : "",
                        Strength = mobXElement.Element("strength") != null && mobXElement.Element("strength").Value != "" ? int.Parse(mobXElement.Element("strength").Value) : 0
                    });
                }
                _monster.Add(type, monsters);

                // Every Raid needs a Bossmob element with a Mob child. Without one this line
                // throws and the load stops.
                var bossMobXElement = raidsElement.Element("Bossmob").Element("Mob");
                _bossMonster.Add(type, new Monster()
                {
                    Armor = bossMobXElement.Element("armor") != null && bossMobXElement.Element("armor").Value != "" ? int.Parse(bossMobXElement.Element("armor").Value) : 0,
                    ClassType = bossMobXElement.Element("class") != null && bossMobXElement.Element("class").Value != "" ? (ClassType)Enum.Parse(typeof(ClassType), bossMobXElement.Element("class").Value) : ClassType.Warrior,
                    Dexterity = bossMobXElement.Element("dexterity") != null && bossMobXElement.Element("dexterity").Value != "" ? int.Parse(bossMobXElement.Element("dexterity").Value) : 0,
                    Intelligence = bossMobXElement.Element("intelligence") != null && bossMobXElement.Element("intelligence").Value != "" ? int.Parse(bossMobXElement.Element("intelligence").Value) : 0,
                    Level = bossMobXElement.Element("level") != null && bossMobXElement.Element("level").Value != "" ? int.Parse(bossMobXElement.Element("level").Value) : 0,
                    Life = bossMobXElement.Element("life") != null && bossMobXElement.Element("life").Value != "" ? int.Parse(bossMobXElement.Element("life").Value) : 0,
                    Luck = bossMobXElement.Element("luck") != null && bossMobXElement.Element("luck").Value != "" ? int.Parse(bossMobXElement.Element("luck").Value) : 0,
                    Stamina = bossMobXElement.Element("constitution") != null && bossMobXElement.Element("constitution").Value != "" ? int.Parse(bossMobXElement.Element("constitution").Value) : 0,
                    MaxDamage = bossMobXElement.Element("maxDamage") != null && bossMobXElement.Element("maxDamage").Value != "" ? int.Parse(bossMobXElement.Element("maxDamage").Value) : 0,
                    MinDamage = bossMobXElement.Element("minDamage") != null && bossMobXElement.Element("minDamage").Value != "" ? int.Parse(bossMobXElement.Element("minDamage").Value) : 0,
                    Name = bossMobXElement.Element("name") != null && bossMobXElement.Element("name").Value != "" ? bossMobXElement.Element("name").Value : "",
                    Strength = bossMobXElement.Element("strength") != null && bossMobXElement.Element("strength").Value != "" ? int.Parse(bossMobXElement.Element("strength").Value) : 0
                });
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and not rethrown, so the class stays usable after a bad
            // resource. Raid types that were not loaded then throw KeyNotFoundException from the
            // lookup properties below.
            Log.GeneralLog.writeLog(ex);
        }
    }

    /// <summary>
    /// Set only by the object initializer in getRaids. An instance built any other way keeps the
    /// enum's default value.
    /// </summary>
    public GuildRaidType Type { get; private set; }

    public ReadOnlyCollection<Monster> Monster
    {
        get
        {
            // A new read-only wrapper is made on each read, so callers cannot add or remove mobs
            // in the shared list.
            return _monster[Type].AsReadOnly();
        }
    }

    public Monster Boss
    {
        get
        {
            return _bossMonster[Type];
        }
    }

    public long Price => _prices[Type];

    public static List<GuildRaid> getRaids()
    {
        var options = new List<GuildRaid>();
        // This walks the boss table, not the mob table. A type is stored there only after its
        // price and mobs, so a raid that failed before its boss is not offered.
        foreach (var kp in _bossMonster)
        {
            options.Add(new GuildRaid { Type = kp.Key });
        }
        return options;
    }
}
