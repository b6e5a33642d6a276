/*
 * Stores one account's options as text values in a named section of the shared INI file, and
 * exposes each option as a typed property that parses on read and formats on write. Every property
 * finds its stored key through _propertyKeyMap by its own name, then goes through getSetting and
 * changeValue, which pass this instance's block name to the base class. Building an instance
 * registers it in a static list, runs the version migrations in upgradeInternal against the global
 * settings version, and then stamps the running program version. Several getters translate older
 * stored formats while reading, and the guild raid setters find the running account for this block
 * and restart or stop its raid timers. InitializeDefaults rewrites every public property through
 * its own setter, and Save asks the INI file to persist all sections.
 */
using TorleLix.Utilities;
using TorleLix.Common.Engine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace TorleLix.Common
{
    /// <summary>
    /// Each instance owns one upper-cased INI section, named by the block name passed to the
    /// constructor. Every property reads and writes only that section, so two instances built with
    /// the same name, in any casing, share the same stored values.
    /// </summary>
    public class Settings : SettingBase
    {
        /// <summary>
        /// Set once in the constructor and never changed afterwards. When true, InitializeDefaults
        /// returns at once, so values brought in by an import are not rewritten through the
        /// setters.
        /// </summary>
        private readonly bool _isImportFromV3;
        public bool IsImportfromV3 => _isImportFromV3;

        /// <summary>
        /// Shared by all instances. The constructor adds each new instance and delete removes it,
        /// and nothing else changes the list, so an instance stays listed until delete is called on
        /// it.
        /// </summary>
        private static readonly List<Settings> _settings = new List<Settings>();


        #region Properties

        /// <summary>
        /// Holds the program version that last built this block. The constructor overwrites it with
        /// the running file version after upgradeInternal has run, so reading it later shows the
        /// current version.
        /// </summary>
        [Setting("VERSION", false), TypeValidation(typeof(Version), "4.0.0.0")]
        public string Version
        {
            get { return getSetting(_propertyKeyMap["Version"]); }
            set { changeValue(_propertyKeyMap["Version"], value); }
        }

        [Setting("TAVERN.SMART.XP_AVERAGE"), NumberValidation(0, long.MaxValue, 2)]
        public double XpAverage
        {
            // Parsed and written with the invariant culture, so a machine that uses a comma as
            // decimal separator still reads "12.50" correctly. The setter rounds to two places
            // first, e.g. 3.14159 is stored as "3.14".
            get { return double.Parse(getSetting(_propertyKeyMap["XpAverage"]), CultureInfo.InvariantCulture); }
            set { changeValue(_propertyKeyMap["XpAverage"], Math.Round(value, 2).ToString("0.00", CultureInfo.InvariantCulture)); }
        }

        [Setting("TAVERN.SMART.GOLD_AVERAGE"), NumberValidation(0, long.MaxValue, 2)]
        public double GoldAverage
        {
            // Uses the same two-decimal invariant format as XpAverage, so both averages round-trip
            // the same way whatever the machine culture is.
            get { return double.Parse(getSetting(_propertyKeyMap["GoldAverage"]), CultureInfo.InvariantCulture); }
            set { changeValue(_propertyKeyMap["GoldAverage"], Math.Round(value, 2).ToString("0.00", CultureInfo.InvariantCulture)); }
        }

        [Setting("TAVERN.SMART.QUEST_COUNT"), NumberValidation(0, long.MaxValue)]
        public long QuestCount
        {
            // Stored as plain decimal text, and long.Parse throws if the stored text is not a
            // whole number.
            get { return long.Parse(getSetting(_propertyKeyMap["QuestCount"])); }
            set { changeValue(_propertyKeyMap["QuestCount"], value.ToString()); }
        }

        [Setting("TAVERN.SMART.LAST_EVENT", false), EnumValidation(typeof(Event), (int)Event.Invalid)]
        public Event LastEvent
        {
            // ignoreCase lets the stored member name match in any casing. The setter always writes
            // the exact member name, and a name that is not an Event member makes Enum.Parse
            // throw.
            get { return Enum.Parse<Event>(getSetting(_propertyKeyMap["LastEvent"]), ignoreCase: true); }
            set { changeValue(_propertyKeyMap["LastEvent"], value.ToString()); }
        }

        [Setting("LOGIN.SSO.ENABLED", false), BooleanValidation]
        public bool LoginSsoEnabled
        {
            // Flags in this class are stored as "1" or "0". Most getters, this one included, treat
            // only "1" as true, so an empty or unexpected value reads as false.
            get { return getSetting(_propertyKeyMap["LoginSsoEnabled"]) == "1"; }
            set { changeValue(_propertyKeyMap["LoginSsoEnabled"], (value ? 1 : 0).ToString()); }
        }

        [Setting("LOGIN.SSO.ACCOUNTID"), TypeValidation(typeof(string))]
        public string LoginSsoAccountId
        {
            // Stored and returned as given, with no parsing.
            get { return getSetting(_propertyKeyMap["LoginSsoAccountId"]); }
            set { changeValue(_propertyKeyMap["LoginSsoAccountId"], value); }
        }

        [Setting("USER"), TypeValidation(typeof(string)), SensitiveUserData]
        public string User
        {
            get { return getSetting(_propertyKeyMap["User"]); }
            set { changeValue(_propertyKeyMap["User"], value); }
        }

        [Setting("PASSWORD.ENCRYPTED"), TypeValidation(typeof(string), "1"), SensitiveUserData]
        public bool PasswordEncrypted
        {
            // Unlike most flags, this one treats anything other than "0" as true, so an empty or
            // unexpected stored value reads as encrypted. The setter still writes only "1" or "0".
            get { return getSetting(_propertyKeyMap["PasswordEncrypted"]) != "0"; }
            set { changeValue(_propertyKeyMap["PasswordEncrypted"], (value ? 1 : 0).ToString()); }
        }

        [Setting("PASSWORD"), TypeValidation(typeof(string)), SensitiveUserData]
        public string Password
        {
            get { return getSetting(_propertyKeyMap["Password"]); }
            set { changeValue(_propertyKeyMap["Password"], value); }
        }

        [Setting("URL"), TypeValidation(typeof(string), "")]
        public string Address
        {
            // Lower-cased on every read but stored exactly as given, so the INI text may keep
            // mixed case while callers always get a lower-case address.
            get { return getSetting(_propertyKeyMap["Address"]).ToLower(); }
            set { changeValue(_propertyKeyMap["Address"], value); }
        }

        [Setting("URL.HTTPS.LINUX"), BooleanValidation(false)]
        public bool HttpsOnLinux
        {
            // Read by the HTTPS getter in place of the URL.HTTPS key on platforms where
            // Platform.HttpsSupportForSFServers is false.
            get { return getSetting(_propertyKeyMap["HttpsOnLinux"]) == "1"; }
            set { changeValue(_propertyKeyMap["HttpsOnLinux"], (value ? 1 : 0).ToString()); }
        }

        [Setting("URL.HTTPS"), BooleanValidation(true)]
        public bool HTTPS
        {
            get
            {
                // With single sign-on enabled the result is always true, whatever either stored
                // HTTPS flag says.
                if (LoginSsoEnabled)
                    return true;

                // On platforms where Platform.HttpsSupportForSFServers holds, any stored value
                // except "0" means true. Elsewhere HttpsOnLinux decides, so writing HTTPS on such
                // a platform changes the stored key but not what this getter returns.
                return Platform.HttpsSupportForSFServers ? getSetting(_propertyKeyMap["HTTPS"]) != "0" : HttpsOnLinux;
            }
            set { changeValue(_propertyKeyMap["HTTPS"], (value ? 1 : 0).ToString()); }
        }

        [Setting("REQPARAM"), TypeValidation(typeof(string), "", true, '/')]
        public string[] RequestParameters
        {
            // Split on '/' with empty entries kept, so an empty stored value gives a one-element
            // array holding an empty string, not an empty array. The setter writes through the '/'
            // ToString extension, so the two directions use the same separator.
            get { return getSetting(_propertyKeyMap["RequestParameters"]).Split('/'); }
            set { changeValue(_propertyKeyMap["RequestParameters"], value.ToString('/')); }
        }

        [Setting("SID", false), TypeValidation(typeof(string)), SensitiveUserData]
        public string SID
        {
            // Stored and returned as raw text.
            get { return getSetting(_propertyKeyMap["SID"]); }
            set { changeValue(_propertyKeyMap["SID"], value); }
        }

        [Setting("TAVERN.MOUNT"), NumberValidation(0, 5, 0)]
        public Mount? Mount
        {
            get
            {
                // int.Parse throws on text that is not a whole number. A number that Mount does
                // not define reads as null instead of throwing, e.g. a stored 9 gives null
                // whenever 9 is not a Mount value.
                int iVal = int.Parse(getSetting(_propertyKeyMap["Mount"]));
                if (!Enum.IsDefined(typeof(Mount), iVal))
                    return null;

                return (Mount)iVal;
            }
            // Null is written as "0", so whether a cleared value reads back as null depends on
            // whether 0 is a defined Mount value.
            set { changeValue(_propertyKeyMap["Mount"], value != null ? ((int)value).ToString() : "0"); }
        }

        [Setting("TAVERN.MINMUSHMOUNT"), NumberValidation(0, 5, 0)]
        public Mount? MinMushMount
        {
            get
            {
                // Same encoding as Mount: an undefined number reads as null, and null is written
                // as "0".
                int iVal = int.Parse(getSetting(_propertyKeyMap["MinMushMount"]));
                if (!Enum.IsDefined(typeof(Mount), iVal))
                    return null;

                return (Mount)iVal;
            }
            set { changeValue(_propertyKeyMap["MinMushMount"], value != null ? ((int)value).ToString() : "0"); }
        }

        [Setting("TAVERN.MOUNT.BUY"), BooleanValidation]
        public bool BuyMount
        {
            get { return getSetting(_propertyKeyMap["BuyMount"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyMount"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.MOUNT.BUYLOWER"), BooleanValidation]
        public bool BuyLowerMountWhenMushroomsTooLow
        {
            get { return getSetting(_propertyKeyMap["BuyLowerMountWhenMushroomsTooLow"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyLowerMountWhenMushroomsTooLow"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.MOUNT.EXCLUDESAVE"), BooleanValidation]
        public bool ExcludeMountFromSave
        {
            get { return getSetting(_propertyKeyMap["ExcludeMountFromSave"]) == "1"; }
            set { changeValue(_propertyKeyMap["ExcludeMountFromSave"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.MOUNT.EXCLUDESAVE.MUSHROOMS"), BooleanValidation]
        public bool ExcludeMountFromSaveMushrooms
        {
            get { return getSetting(_propertyKeyMap["ExcludeMountFromSaveMushrooms"]) == "1"; }
            set { changeValue(_propertyKeyMap["ExcludeMountFromSaveMushrooms"], (value ? 1 : 0).ToString()); }
        }

        [Setting("NOTIFY"), BooleanValidation]
        public bool Notify
        {
            get { return getSetting(_propertyKeyMap["Notify"]) == "1"; }
            set { changeValue(_propertyKeyMap["Notify"], (value ? 1 : 0).ToString()); }
        }

        [Setting("autologin"), BooleanValidation]
        public bool Autologin
        {
            get { return getSetting(_propertyKeyMap["Autologin"]) == "1"; }
            set { changeValue(_propertyKeyMap["Autologin"], (value ? 1 : 0).ToString()); }
        }

        /// <summary>
        /// The Obsolete attribute only warns callers and points them to Account.MinGold. The
        /// property is still fully readable and writable, and InitializeDefaults still rewrites it.
        /// </summary>
        [Setting("min_gold"), NumberValidation(0, 10000000000)]
        [Obsolete("Account.MinGold verwenden")]
        public long MinGold
        {
            // Stored as a long, so values beyond the int range parse without overflow.
            get { return long.Parse(getSetting(_propertyKeyMap["MinGold"])); }
            set { changeValue(_propertyKeyMap["MinGold"], value.ToString()); }
        }

        [Setting("min_mush"), NumberValidation(0, 100000000)]
        public int MinMushrooms
        {
            // int.Parse here and in the other integer getters uses the current culture, and the
            // setters write with ToString(). Plain digits with an optional leading minus
            // round-trip either way.
            get { return int.Parse(getSetting(_propertyKeyMap["MinMushrooms"])); }
            set { changeValue(_propertyKeyMap["MinMushrooms"], value.ToString()); }
        }

        [Setting("min_luckycoins"), NumberValidation(0, 100000000)]
        public int MinLuckyCoins
        {
            get { return int.Parse(getSetting(_propertyKeyMap["MinLuckyCoins"])); }
            set { changeValue(_propertyKeyMap["MinLuckyCoins"], value.ToString()); }
        }

        [Setting("max_mush_price"), NumberValidation(1, 100, 0, 1)]
        public double MaxItemMushroomPrice
        {
            // Unlike XpAverage and the boost percentages, this double is parsed and formatted with
            // the current culture, so the stored text follows the machine's decimal separator.
            get { return double.Parse(getSetting(_propertyKeyMap["MaxItemMushroomPrice"])); }
            set { changeValue(_propertyKeyMap["MaxItemMushroomPrice"], value.ToString()); }
        }

        [Setting("EQUIP.USE_MANEQUIN"), BooleanValidation]
        public bool UseManequin
        {
            get { return getSetting(_propertyKeyMap["UseManequin"]) == "1"; }
            set { changeValue(_propertyKeyMap["UseManequin"], (value ? 1 : 0).ToString()); }
        }

        [Setting("EQUIP.MIN_ITEM_BOOST"), NumberValidation(0, 100, 3, 5)]
        public double MinItemBoostInPercent
        {
            // Invariant culture on both sides. Unlike the tavern averages, the setter writes the
            // value without rounding, so 12.345 stays "12.345".
            get { return double.Parse(getSetting(_propertyKeyMap["MinItemBoostInPercent"]), CultureInfo.InvariantCulture); }
            set { changeValue(_propertyKeyMap["MinItemBoostInPercent"], value.ToString(CultureInfo.InvariantCulture)); }
        }

        [Setting("SHOP.MIN_ITEM_BOOST"), NumberValidation(0, 100, 3, 5)]
        public double MinItemBoughtBoostInPercent
        {
            get { return double.Parse(getSetting(_propertyKeyMap["MinItemBoughtBoostInPercent"]), CultureInfo.InvariantCulture); }
            set
            {
                // The bought-item threshold is written first, so it is stored whether or not the
                // equip threshold follows it.
                changeValue(_propertyKeyMap["MinItemBoughtBoostInPercent"], value.ToString(CultureInfo.InvariantCulture));
                // While MinItemBoostInPercent still holds its default value, it follows this one:
                // setting 12.5 here also sets it to 12.5. Once the equip threshold holds any other
                // value, the two stay independent.
                if (IsDefaultValue(_propertyKeyMap["MinItemBoostInPercent"]))
                    MinItemBoostInPercent = value;
            }
        }

        [Setting("EquipBetter"), BooleanValidation]
        public bool EquipBetterItems
        {
            get { return getSetting(_propertyKeyMap["EquipBetterItems"]) == "1"; }
            set { changeValue(_propertyKeyMap["EquipBetterItems"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SaveMoney"), BooleanValidation]
        public bool SaveMoney
        {
            get { return getSetting(_propertyKeyMap["SaveMoney"]) == "1"; }
            set { changeValue(_propertyKeyMap["SaveMoney"], (value ? 1 : 0).ToString()); }
        }

        [Setting("KeepSlotsFree"), NumberValidation(0, 50)]
        public int KeepSlotsFree
        {
            get { return int.Parse(getSetting(_propertyKeyMap["KeepSlotsFree"])); }
            set { changeValue(_propertyKeyMap["KeepSlotsFree"], value.ToString()); }
        }

        [Setting("EQUIPBETTER.GEM.STATE"), EnumValidation(typeof(GemValueForBetterItemState), (int)GemValueForBetterItemState.Automatic)]
        public GemValueForBetterItemState GemValueForBetterItemEnabled
        {
            get
            {
                //Check for Compatibility
                if (getSetting(_propertyKeyMap["GemValueForBetterItemEnabled"]) != string.Empty)
                    return Enum.Parse<GemValueForBetterItemState>(getSetting(_propertyKeyMap["GemValueForBetterItemEnabled"]), ignoreCase: true);

                // With no stored state, the state is derived from the numeric gem value: 0 or less
                // reads as Automatic, and a positive value such as 150 reads as Manual. The
                // derived state is not written back here.
                return GemValueForBetterItemsCheck <= 0
                    ? GemValueForBetterItemState.Automatic
                    : GemValueForBetterItemState.Manual;
            }
            set
            {
                changeValue(_propertyKeyMap["GemValueForBetterItemEnabled"], value.ToString());
            }
        }

        [Setting("EQUIPBETTER.GEM.VALUE"), NumberValidation(0, 1000, 0)]
        public int GemValueForBetterItemsCheck
        {
            // Read directly only in the Manual case of GetGemValueForBetterItemsCheck, and by the
            // fallback in GemValueForBetterItemEnabled.
            get { return int.Parse(getSetting(_propertyKeyMap["GemValueForBetterItemsCheck"])); }
            set { changeValue(_propertyKeyMap["GemValueForBetterItemsCheck"], value.ToString()); }
        }

        [Setting("CAUTIOUS"), BooleanValidation(true)]
        public bool Cautious
        {
            get { return getSetting(_propertyKeyMap["Cautious"]) == "1"; }
            set { changeValue(_propertyKeyMap["Cautious"], (value ? 1 : 0).ToString()); }
        }

        [Setting("EquipGems"), BooleanValidation]
        public bool EquipGems
        {
            get { return getSetting(_propertyKeyMap["EquipGems"]) == "1"; }
            set { changeValue(_propertyKeyMap["EquipGems"], (value ? 1 : 0).ToString()); }
        }

        [Setting("EquipGems.ManualGemType"), BooleanValidation]
        public bool EquipGemsManualSelection
        {
            get { return getSetting(_propertyKeyMap["EquipGemsManualSelection"]) == "1"; }
            set { changeValue(_propertyKeyMap["EquipGemsManualSelection"], (value ? 1 : 0).ToString()); }
        }

        [Setting("EquipGems.GemType"), EnumValidation(typeof(GemType), (int)GemType.Strength)]
        public GemType EquipGemType
        {
            // ignoreCase lets the stored gem type name match in any casing. The setter writes the
            // member name.
            get { return Enum.Parse<GemType>(getSetting(_propertyKeyMap["EquipGemType"]), ignoreCase: true); }
            set { changeValue(_propertyKeyMap["EquipGemType"], value.ToString()); }
        }

        [Setting("EquipGems.Replace"), BooleanValidation]
        public bool EquipGemsReplace
        {
            get { return getSetting(_propertyKeyMap["EquipGemsReplace"]) == "1"; }
            set { changeValue(_propertyKeyMap["EquipGemsReplace"], (value ? 1 : 0).ToString()); }
        }

        [Setting("EquipGems.Replace.MAX"), NumberValidation(1, 1000, 0, 1)]
        public int EquipGemsReplaceMinDifference
        {
            get { return int.Parse(getSetting(_propertyKeyMap["EquipGemsReplaceMinDifference"])); }
            set { changeValue(_propertyKeyMap["EquipGemsReplaceMinDifference"], value.ToString()); }
        }

        [Setting("luckyturn"), BooleanValidation]
        public bool LuckyTurn
        {
            // The lucky-turn flags and counts are independent keys; nothing here keeps
            // LuckyTurnForMush or MaxLuckyTurnsPerDay consistent with LuckyTurn.
            get { return getSetting(_propertyKeyMap["LuckyTurn"]) == "1"; }
            set { changeValue(_propertyKeyMap["LuckyTurn"], (value ? 1 : 0).ToString()); }
        }

        [Setting("MaxLuckyTurnsPerDay"), NumberValidation(0, 100)]
        public int MaxLuckyTurnsPerDay
        {
            get { return int.Parse(getSetting(_propertyKeyMap["MaxLuckyTurnsPerDay"])); }
            set { changeValue(_propertyKeyMap["MaxLuckyTurnsPerDay"], value.ToString()); }
        }

        [Setting("luckyturnformush"), BooleanValidation]
        public bool LuckyTurnForMush
        {
            get { return getSetting(_propertyKeyMap["LuckyTurnForMush"]) == "1"; }
            set { changeValue(_propertyKeyMap["LuckyTurnForMush"], (value ? 1 : 0).ToString()); }
        }

        [Setting("DUNGEON"), BooleanValidation]
        public bool Dungeon
        {
            get { return getSetting(_propertyKeyMap["Dungeon"]) == "1"; }
            set { changeValue(_propertyKeyMap["Dungeon"], (value ? 1 : 0).ToString()); }
        }

        [Setting("DUNGEON.IGNORELIST"), EnumValidation(typeof(DungeonType), (int)DungeonType.None, true)]
        public List<LocalizedDungeonType> DungeonIgnoreList
        {
            get
            {
                // Each comma-separated name must be a DungeonType member, or Enum.Parse throws,
                // and the "None" placeholder comes back as an entry too. Distinct drops entries
                // that are equal under LocalizedDungeonType's equality. The list is a fresh copy,
                // so callers must assign it back for changes to be stored.
                return getSetting(_propertyKeyMap["DungeonIgnoreList"]).Split(',')
                    .Select(s => (LocalizedDungeonType)Enum.Parse<DungeonType>(s)).Distinct().ToList();
            }
            set
            {
                // An empty list is written as "None" through DefaultIfEmpty, which also keeps
                // Aggregate from throwing on an empty sequence. Otherwise the names are joined
                // with commas, e.g. Tower and Twister become "Tower,Twister".
                changeValue(_propertyKeyMap["DungeonIgnoreList"], value
                    .Select(fbt => ((DungeonType)fbt).ToString()).DefaultIfEmpty(DungeonType.None.ToString())
                    .Aggregate((current, next) => current + "," + next));
            }
        }

        [Setting("DUNGEON.LEVEL.MIN.ENABLED"), BooleanValidation]
        public bool DungeonMinLevelDiffEnabled
        {
            get { return getSetting(_propertyKeyMap["DungeonMinLevelDiffEnabled"]) == "1"; }
            set { changeValue(_propertyKeyMap["DungeonMinLevelDiffEnabled"], (value ? 1 : 0).ToString()); }
        }

        [Setting("DUNGEON.LEVEL.MAX.ENABLED"), BooleanValidation]
        public bool DungeonMaxLevelDiffEnabled
        {
            get { return getSetting(_propertyKeyMap["DungeonMaxLevelDiffEnabled"]) == "1"; }
            set { changeValue(_propertyKeyMap["DungeonMaxLevelDiffEnabled"], (value ? 1 : 0).ToString()); }
        }

        [Setting("DUNGEON.LEVEL.ORDER"), EnumValidation(typeof(DungeonChooseMode), (int)DungeonChooseMode.FastestFirst)]
        public DungeonChooseMode DungeonChooseMode
        {
            // Parsed case-sensitively, unlike the getters that pass ignoreCase, so the stored name
            // must match the member's exact spelling.
            get { return Enum.Parse<DungeonChooseMode>(getSetting(_propertyKeyMap["DungeonChooseMode"])); }
            set { changeValue(_propertyKeyMap["DungeonChooseMode"], value.ToString()); }
        }

        [Setting("DUNGEON.LEVEL.MIN"), NumberValidation(-100, 100)]
        public int DungeonMinLevelDiff
        {
            // Negative differences are valid: int.Parse reads "-5" as -5. Nothing here keeps this
            // value at or below DungeonMaxLevelDiff.
            get { return int.Parse(getSetting(_propertyKeyMap["DungeonMinLevelDiff"])); }
            set { changeValue(_propertyKeyMap["DungeonMinLevelDiff"], value.ToString()); }
        }

        [Setting("DUNGEON.LEVEL.MAX"), NumberValidation(-100, 100)]
        public int DungeonMaxLevelDiff
        {
            get { return int.Parse(getSetting(_propertyKeyMap["DungeonMaxLevelDiff"])); }
            set { changeValue(_propertyKeyMap["DungeonMaxLevelDiff"], value.ToString()); }
        }

        [Setting("DUNGEON.STRATEGY"), BooleanValidation]
        public bool DungeonStrategySimulate
        {
            get { return getSetting(_propertyKeyMap["DungeonStrategySimulate"]) == "1"; }
            set { changeValue(_propertyKeyMap["DungeonStrategySimulate"], (value ? 1 : 0).ToString()); }
        }

        [Setting("DUNGEON.ORDER.ROTATION"), BooleanValidation]
        public bool DungeonOrderRotation
        {
            get { return getSetting(_propertyKeyMap["DungeonOrderRotation"]) == "1"; }
            set { changeValue(_propertyKeyMap["DungeonOrderRotation"], (value ? 1 : 0).ToString()); }
        }

        [Setting("DUNGEON.LEVEL.SELLKEY.ENABLED"), BooleanValidation]
        public bool DungeonSellKeyLevelEnabled
        {
            get { return getSetting(_propertyKeyMap["DungeonSellKeyLevelEnabled"]) == "1"; }
            set { changeValue(_propertyKeyMap["DungeonSellKeyLevelEnabled"], (value ? 1 : 0).ToString()); }
        }

        [Setting("DUNGEON.LEVEL.SELLKEY"), NumberValidation(0, 500, 0, 25)]
        public int DungeonSellKeyLevel
        {
            // Only stored here. Whether it takes effect is decided by whoever reads
            // DungeonSellKeyLevelEnabled together with it.
            get { return int.Parse(getSetting(_propertyKeyMap["DungeonSellKeyLevel"])); }
            set { changeValue(_propertyKeyMap["DungeonSellKeyLevel"], value.ToString()); }
        }

        [Setting("DUNGEON.FIGHTREPORT.SAVE"), BooleanValidation]
        public bool DungeonSaveFightReport
        {
            get { return getSetting(_propertyKeyMap["DungeonSaveFightReport"]) == "1"; }
            set { changeValue(_propertyKeyMap["DungeonSaveFightReport"], (value ? 1 : 0).ToString()); }
        }

        [Setting("DUNGEON.ENTERTWISTERMULTIPLE"), BooleanValidation]
        public bool DungeonEnterTwisterMultipleTimes
        {
            get { return getSetting(_propertyKeyMap["DungeonEnterTwisterMultipleTimes"]) == "1"; }
            set { changeValue(_propertyKeyMap["DungeonEnterTwisterMultipleTimes"], (value ? 1 : 0).ToString()); }
        }

        [Setting("dungeon.PORTAL"), BooleanValidation]
        public bool Portal
        {
            get { return getSetting(_propertyKeyMap["Portal"]) == "1"; }
            set { changeValue(_propertyKeyMap["Portal"], (value ? 1 : 0).ToString()); }
        }

        [Setting("dungeon.PORTAL.AFTER_QUESTS"), BooleanValidation]
        public bool PortalAfterQuests
        {
            get { return getSetting(_propertyKeyMap["PortalAfterQuests"]) == "1"; }
            set { changeValue(_propertyKeyMap["PortalAfterQuests"], (value ? 1 : 0).ToString()); }
        }

        [Setting("DUNGEON.COMPANION.EQUIP"), BooleanValidation]
        public bool EquipCompanion
        {
            get { return getSetting(_propertyKeyMap["EquipCompanion"]) == "1"; }
            set { changeValue(_propertyKeyMap["EquipCompanion"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.MIN_WAIT"), NumberValidation(0, 1440, 0, 15)]
        public int GuildMinWaitTime
        {
            // Guild minimum and maximum waits are stored separately, and nothing here checks that
            // the minimum stays at or below the maximum.
            get { return int.Parse(getSetting(_propertyKeyMap["GuildMinWaitTime"])); }
            set { changeValue(_propertyKeyMap["GuildMinWaitTime"], value.ToString()); }
        }

        [Setting("GUILD.MAX_WAIT"), NumberValidation(0, 1440, 0, 15)]
        public int GuildMaxWaitTime
        {
            get { return int.Parse(getSetting(_propertyKeyMap["GuildMaxWaitTime"])); }
            set { changeValue(_propertyKeyMap["GuildMaxWaitTime"], value.ToString()); }
        }

        [Setting("EnchantItems"), BooleanValidation]
        public bool EnchantItems
        {
            get { return getSetting(_propertyKeyMap["EnchantItems"]) == "1"; }
            set { changeValue(_propertyKeyMap["EnchantItems"], (value ? 1 : 0).ToString()); }
        }



        [Setting("USE_BOTTLES"), BooleanValidation]
        public bool UseBottles
        {
            get { return getSetting(_propertyKeyMap["UseBottles"]) == "1"; }
            set { changeValue(_propertyKeyMap["UseBottles"], (value ? 1 : 0).ToString()); }
        }

        [Setting("USE_BOTTLES.WINGPOTION"), BooleanValidation]
        public bool UseLifePotions
        {
            get { return getSetting(_propertyKeyMap["UseLifePotions"]) == "1"; }
            set { changeValue(_propertyKeyMap["UseLifePotions"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.BUYBETTER"), BooleanValidation]
        public bool BuyBetterItems
        {
            get { return getSetting(_propertyKeyMap["BuyBetterItems"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyBetterItems"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.WITCH.FORCE"), BooleanValidation]
        public bool SellItemToWitchinstantly
        {
            get { return getSetting(_propertyKeyMap["SellItemToWitchinstantly"]) == "1"; }
            set { changeValue(_propertyKeyMap["SellItemToWitchinstantly"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.BUYBETTER.COMPANION"), BooleanValidation]
        public bool BuyBetterItemsCompanion
        {
            get { return getSetting(_propertyKeyMap["BuyBetterItemsCompanion"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyBetterItemsCompanion"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.BUYBETTER.MUSHROOMS"), BooleanValidation]
        public bool BuyBetterItemsMushrooms
        {
            get { return getSetting(_propertyKeyMap["BuyBetterItemsMushrooms"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyBetterItemsMushrooms"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.SCRAPBOOK"), BooleanValidation]
        public bool BuyScrapbook
        {
            get { return getSetting(_propertyKeyMap["BuyScrapbook"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyScrapbook"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.HOURGLASS"), BooleanValidation]
        public bool BuyHourGlass
        {
            get { return getSetting(_propertyKeyMap["BuyHourGlass"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyHourGlass"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.MANNEQUIN"), BooleanValidation]
        public bool BuyMannequin
        {
            get { return getSetting(_propertyKeyMap["BuyMannequin"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyMannequin"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.BUY_BOTTLES"), BooleanValidation]
        public bool BuyBottles
        {
            get { return getSetting(_propertyKeyMap["BuyBottles"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyBottles"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.BUY_BOTTLES.SMALL"), BooleanValidation]
        public bool BuyBottlesSmall
        {
            get { return getSetting(_propertyKeyMap["BuyBottlesSmall"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyBottlesSmall"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.BUY_BOTTLES.MEDIUM"), BooleanValidation]
        public bool BuyBottlesMedium
        {
            get { return getSetting(_propertyKeyMap["BuyBottlesMedium"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyBottlesMedium"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.BUY_BOTTLES.XXL"), BooleanValidation]
        public bool BuyBottlesXXL
        {
            get { return getSetting(_propertyKeyMap["BuyBottlesXXL"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyBottlesXXL"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.BUY_BOTTLES.BUYALLITEMS"), BooleanValidation]
        public bool BuyAllItemsWithoutMushrooms
        {
            get { return getSetting(_propertyKeyMap["BuyAllItemsWithoutMushrooms"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyAllItemsWithoutMushrooms"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.BUY_BOTTLES.BUYALLITEMS.MAX"), NumberValidation(0, 100000000)]
        public int BuyAllItemsWithoutMushroomsMaxGoldUsage
        {
            // Stored as an int, so the value must fit int's range or int.Parse throws on read.
            get { return int.Parse(getSetting(_propertyKeyMap["BuyAllItemsWithoutMushroomsMaxGoldUsage"])); }
            set { changeValue(_propertyKeyMap["BuyAllItemsWithoutMushroomsMaxGoldUsage"], value.ToString()); }
        }

        [Setting("SHOP.BUY_BOTTLES.LIFE"), BooleanValidation]
        public bool BuyBottlesLife
        {
            get { return getSetting(_propertyKeyMap["BuyBottlesLife"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyBottlesLife"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.BUY_BOTTLES.LIFE.MUSH"), BooleanValidation]
        public bool BuyBottlesLifeMushrooms
        {
            get { return getSetting(_propertyKeyMap["BuyBottlesLifeMushrooms"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyBottlesLifeMushrooms"], (value ? 1 : 0).ToString()); }
        }


        [Setting("SHOP.BUY_BOTTLES.BROWSE_WITH_MUSH"), NumberValidation(0, 100)]
        public int UseMushForBrowseForBottles
        {
            // Read as a plain integer, with no flag of its own to switch it on.
            get { return int.Parse(getSetting(_propertyKeyMap["UseMushForBrowseForBottles"])); }
            set { changeValue(_propertyKeyMap["UseMushForBrowseForBottles"], value.ToString()); }
        }

        [Setting("ExcludeItemEnchant"), EnumValidation(typeof(ItemType), 0, true)]
        public ItemType[] ExcludeItemsFromEnchantment
        {
            // Empty entries are dropped, so an empty stored value gives an empty array. Each
            // remaining name must parse as ItemType, or the getter throws.
            get { return getSetting(_propertyKeyMap["ExcludeItemsFromEnchantment"]).Split([','], StringSplitOptions.RemoveEmptyEntries).Select(s => Enum.Parse<ItemType>(s)).ToArray(); }
            // An empty array is written as "None" rather than as an empty string, so reading it
            // back gives whatever Enum.Parse makes of that name, not an empty array.
            set { changeValue(_propertyKeyMap["ExcludeItemsFromEnchantment"], value.Length == 0 ? "None" : value.ToString(',')); }
        }

        [Setting("SHOP.SELL"), BooleanValidation]
        public bool SellItems
        {
            get { return getSetting(_propertyKeyMap["SellItems"]) == "1"; }
            set { changeValue(_propertyKeyMap["SellItems"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.SELL.MOST_EXPENSIVE"), BooleanValidation]
        public bool SellMostExpensiveItem
        {
            get { return getSetting(_propertyKeyMap["SellMostExpensiveItem"]) == "1"; }
            set { changeValue(_propertyKeyMap["SellMostExpensiveItem"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.SELL.IGNORE.BOTTLES"), BooleanValidation]
        public bool SellIgnoreBottles
        {
            get { return getSetting(_propertyKeyMap["SellIgnoreBottles"]) == "1"; }
            set { changeValue(_propertyKeyMap["SellIgnoreBottles"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.SELL.IGNORE.ENCHANTED"), BooleanValidation]
        public bool SellIgnoreEnchanted
        {
            get { return getSetting(_propertyKeyMap["SellIgnoreEnchanted"]) == "1"; }
            set { changeValue(_propertyKeyMap["SellIgnoreEnchanted"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.SELL.IGNORE.BETTER"), BooleanValidation]
        public bool SellIgnoreBetter
        {
            get { return getSetting(_propertyKeyMap["SellIgnoreBetter"]) == "1"; }
            set { changeValue(_propertyKeyMap["SellIgnoreBetter"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.SELL.IGNORE.EPICS"), BooleanValidation]
        public bool SellIgnoreEpics
        {
            get { return getSetting(_propertyKeyMap["SellIgnoreEpics"]) == "1"; }
            set { changeValue(_propertyKeyMap["SellIgnoreEpics"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.SELL.IGNORE.GEMS"), BooleanValidation]
        public bool SellIgnoreGems
        {
            get { return getSetting(_propertyKeyMap["SellIgnoreGems"]) == "1"; }
            set { changeValue(_propertyKeyMap["SellIgnoreGems"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.SELL.IGNORE.BLACKGEMS"), BooleanValidation]
        public bool SellIgnoreOnlyBlackGems
        {
            get { return getSetting(_propertyKeyMap["SellIgnoreOnlyBlackGems"]) == "1"; }
            // Stored as "1" only while SellIgnoreGems is false. With SellIgnoreGems already on,
            // setting true here still writes "0", so set SellIgnoreGems first when changing both.
            set { changeValue(_propertyKeyMap["SellIgnoreOnlyBlackGems"], ((value && !SellIgnoreGems) ? "1" : "0")); }
        }

        [Setting("SHOP.SELL.IGNORE.LEGENDARYGEMS"), BooleanValidation]
        public bool SellIgnoreOnlyLegendaryGems
        {
            get { return getSetting(_propertyKeyMap["SellIgnoreOnlyLegendaryGems"]) == "1"; }
            // Same rule as SellIgnoreOnlyBlackGems: stored as "1" only if SellIgnoreGems is off at
            // the moment this setter runs.
            set { changeValue(_propertyKeyMap["SellIgnoreOnlyLegendaryGems"], ((value && !SellIgnoreGems) ? "1" : "0")); }
        }

        [Setting("SHOP.BLACKSMITH.DISMANTLE"), BooleanValidation]
        public bool BlackSmithDismantle
        {
            get { return getSetting(_propertyKeyMap["BlackSmithDismantle"]) == "1"; }
            set { changeValue(_propertyKeyMap["BlackSmithDismantle"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.BLACKSMITH.DISMANTLE.NOTFULLTOO"), BooleanValidation]
        public bool BlackSmithDismantleOnNonFullInventory
        {
            get { return getSetting(_propertyKeyMap["BlackSmithDismantleOnNonFullInventory"]) == "1"; }
            set { changeValue(_propertyKeyMap["BlackSmithDismantleOnNonFullInventory"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SHOP.BLACKSMITH.DISMANTLE.MAXVALUEITEMS"), NumberValidation(0, 100)]
        public int BlackSmithDismantleMaxValueItems
        {
            get { return int.Parse(getSetting(_propertyKeyMap["BlackSmithDismantleMaxValueItems"])); }
            set { changeValue(_propertyKeyMap["BlackSmithDismantleMaxValueItems"], value.ToString()); }
        }

        [Setting("SHOP.SELL.IGNORE.PETS"), BooleanValidation]
        public bool SellIgnorePets
        {
            get { return getSetting(_propertyKeyMap["SellIgnorePets"]) == "1"; }
            set { changeValue(_propertyKeyMap["SellIgnorePets"], (value ? 1 : 0).ToString()); }
        }

        [Setting("ARENA.IGNORE.CLASS"), EnumValidation(typeof(ExcludeClass), (int)ExcludeClass.None, true)]
        public ExcludeClass ArenaIgnore
        {
            // Enum.Parse accepts a comma-separated list of names and ORs them, so a stored
            // combination of classes reads back as a single ExcludeClass value.
            get { return Enum.Parse<ExcludeClass>(getSetting(_propertyKeyMap["ArenaIgnore"])); }
            set { changeValue(_propertyKeyMap["ArenaIgnore"], value.ToString()); }
        }

        [Setting("ARENA"), BooleanValidation(false)]
        protected bool CompatibilityArena
        {
            // Protected and read-only: it only exposes the stored ARENA flag, so ArenaMode and
            // upgradeInternal can derive the newer arena settings from it.
            get { return getSetting(_propertyKeyMap["CompatibilityArena"]) == "1"; }
        }

        [Setting("ARENA.ATTACK_SUGGESTIONS"), BooleanValidation(false)]
        protected bool CompatibilityArenaSuggestions
        {
            // Read only by the ArenaMode fallback, and written only by upgradeInternal through
            // IniFile, not through a setter.
            get { return getSetting(_propertyKeyMap["CompatibilityArenaSuggestions"]) == "1"; }
        }

        [Setting("ARENA.ATTACK_MODE"), EnumValidation(typeof(ArenaMode), (int)ArenaMode.None)]
        public ArenaMode ArenaMode
        {
            get
            {
                // HasSetting checks whether the ATTACK_MODE key exists in this block. Only when it
                // is absent are the older ARENA flags used.
                if (!HasSetting(_blockname, _propertyKeyMap["ArenaMode"]))
                {
                    // Arena off gives None. Arena on with suggestions gives Suggestions. Arena on
                    // without suggestions also gives None, so no other attack mode can come from
                    // the old flags.
                    if (!CompatibilityArena)
                        return ArenaMode.None;

                    if (CompatibilityArenaSuggestions)
                        return ArenaMode.Suggestions;

                    return ArenaMode.None;
                }
                // Once the key exists it alone decides, and it is parsed case-sensitively.
                return Enum.Parse<ArenaMode>(getSetting(_propertyKeyMap["ArenaMode"]));
            }
            set { changeValue(_propertyKeyMap["ArenaMode"], value.ToString()); }
        }

        [Setting("ARENA.FAV.DELETEAFTERFIGHT"), BooleanValidation]
        public bool ArenaDeleteFavOpponents
        {
            get { return getSetting(_propertyKeyMap["ArenaDeleteFavOpponents"]) == "1"; }
            set { changeValue(_propertyKeyMap["ArenaDeleteFavOpponents"], (value ? 1 : 0).ToString()); }
        }

        [Setting("ARENA.FAV.DELETEAFTERFIGHT.AFTERWIN"), BooleanValidation]
        public bool ArenaDeleteSuggestedOnlyAfterWin
        {
            get { return getSetting(_propertyKeyMap["ArenaDeleteSuggestedOnlyAfterWin"]) == "1"; }
            set { changeValue(_propertyKeyMap["ArenaDeleteSuggestedOnlyAfterWin"], (value ? 1 : 0).ToString()); }
        }

        [Setting("ARENA.FAV.DELETEAFTERFIGHT.DISABLEWHENEMPTY"), BooleanValidation]
        public bool ArenaDisableArenaWhenFavoritesEmpty
        {
            get { return getSetting(_propertyKeyMap["ArenaDisableArenaWhenFavoritesEmpty"]) == "1"; }
            set { changeValue(_propertyKeyMap["ArenaDisableArenaWhenFavoritesEmpty"], (value ? 1 : 0).ToString()); }
        }

        [Setting("ARENA.IGNORE.CHARS"), TypeValidation(typeof(string), "", true, '/'), SensitiveUserData]
        public string[] ArenaIgnoreChars
        {
            // Split on '/' with empty entries kept, so an empty stored value gives one empty name
            // rather than an empty array.
            get { return getSetting(_propertyKeyMap["ArenaIgnoreChars"]).Split('/'); }
            set { changeValue(_propertyKeyMap["ArenaIgnoreChars"], value.ToString('/')); }
        }

        public string ArenaIgnoreCharsString
        {
            // Raw view of the same key as ArenaIgnoreChars, for editing the '/'-separated text
            // directly. Writing through either property replaces what the other returns.
            get { return getSetting(_propertyKeyMap["ArenaIgnoreChars"]); }
            set { changeValue(_propertyKeyMap["ArenaIgnoreChars"], value); }
        }

        [Setting("ARENA.FAV.CHARS"), TypeValidation(typeof(string), "", true, '/'), SensitiveUserData]
        public string[] ArenaFavoriteChars
        {
            get { return getSetting(_propertyKeyMap["ArenaFavoriteChars"]).Split('/'); }
            set { changeValue(_propertyKeyMap["ArenaFavoriteChars"], value.ToString('/')); }
        }

        public string ArenaFavoriteCharsString
        {
            // Raw text of the key that ArenaFavoriteChars splits on '/', so both always show the
            // same stored value.
            get { return getSetting(_propertyKeyMap["ArenaFavoriteChars"]); }
            set { changeValue(_propertyKeyMap["ArenaFavoriteChars"], value); }
        }


        [Setting("ARENA.IGNORE.GUILDS"), TypeValidation(typeof(string), "", true, '/'), SensitiveUserData]
        public string[] ArenaIgnoreGuilds
        {
            get { return getSetting(_propertyKeyMap["ArenaIgnoreGuilds"]).Split('/'); }
            set { changeValue(_propertyKeyMap["ArenaIgnoreGuilds"], value.ToString('/')); }
        }

        public string ArenaIgnoreGuildsString
        {
            // Raw text of the key behind ArenaIgnoreGuilds; the two views cannot get out of step
            // because they share one key.
            get { return getSetting(_propertyKeyMap["ArenaIgnoreGuilds"]); }
            set { changeValue(_propertyKeyMap["ArenaIgnoreGuilds"], value); }
        }


        [Setting("ARENA.RANGE.FIX"), BooleanValidation]
        public bool ArenaFixRange
        {
            get { return getSetting(_propertyKeyMap["ArenaFixRange"]) == "1"; }
            set { changeValue(_propertyKeyMap["ArenaFixRange"], (value ? 1 : 0).ToString()); }
        }

        [Setting("ARENA.RANGE.FROM"), NumberValidation(1, 1000000, 0, 1)]
        public int ArenaRangeFrom
        {
            // The two range ends are stored independently; nothing here keeps ArenaRangeFrom at or
            // below ArenaRangeTo.
            get { return int.Parse(getSetting(_propertyKeyMap["ArenaRangeFrom"])); }
            set { changeValue(_propertyKeyMap["ArenaRangeFrom"], value.ToString()); }
        }

        [Setting("ARENA.RANGE.TO"), NumberValidation(1, 1000000, 0, 1)]
        public int ArenaRangeTo
        {
            get { return int.Parse(getSetting(_propertyKeyMap["ArenaRangeTo"])); }
            set { changeValue(_propertyKeyMap["ArenaRangeTo"], value.ToString()); }
        }

        [Setting("ARENA.SIMULATE_FIGHT"), BooleanValidation]
        public bool ArenaSimulateFight
        {
            get { return getSetting(_propertyKeyMap["ArenaSimulateFight"]) == "1"; }
            set { changeValue(_propertyKeyMap["ArenaSimulateFight"], (value ? 1 : 0).ToString()); }
        }

        [Setting("ARENA.STOP_AFTER_10_FIGHTS"), BooleanValidation]
        public bool ArenaStopAfter10Fights
        {
            get { return getSetting(_propertyKeyMap["ArenaStopAfter10Fights"]) == "1"; }
            set { changeValue(_propertyKeyMap["ArenaStopAfter10Fights"], (value ? 1 : 0).ToString()); }
        }

        [Setting("ARENA.STOP_WHILE_ON_CITYGUARD"), BooleanValidation]
        public bool ArenaStopFightsOnCityGuard
        {
            get { return getSetting(_propertyKeyMap["ArenaStopFightsOnCityGuard"]) == "1"; }
            set { changeValue(_propertyKeyMap["ArenaStopFightsOnCityGuard"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SKILLS"), BooleanValidation]
        public bool Skills
        {
            get { return getSetting(_propertyKeyMap["Skills"]) == "1"; }
            set { changeValue(_propertyKeyMap["Skills"], (value ? 1 : 0).ToString()); }
        }

        [Setting("SKILLS.AFTER_EACH_QUEST", false), BooleanValidation]
        protected bool CompatibilitySkillAfterEachQuest
        {
            // Protected and read-only, used only by the SkillTimeMode fallback when the newer key
            // holds None.
            get { return getSetting(_propertyKeyMap["CompatibilitySkillAfterEachQuest"]) == "1"; }
        }

        [Setting("SKILLS.SKILL_METHOD"), EnumValidation(typeof(SkillTimeMode), (int)SkillTimeMode.None)]
        public SkillTimeMode SkillTimeMode
        {
            get
            {
                // Enum.Parse here has no ignoreCase, so the stored name must match the member's
                // exact spelling.
                var skillTimeMode = Enum.Parse<SkillTimeMode>(getSetting(_propertyKeyMap["SkillTimeMode"]));

                // A stored None is not taken as final: it is resolved from the older Skills and
                // after-each-quest flags.
                if (skillTimeMode == SkillTimeMode.None)
                {
                    // Skills off keeps None. Skills on gives AfterEachQuest if the old flag is
                    // "1", otherwise BeforeCityGuard; for example Skills on with the old flag "0"
                    // reads as BeforeCityGuard.
                    if (!Skills)
                        return SkillTimeMode.None;

                    if (CompatibilitySkillAfterEachQuest)
                        return SkillTimeMode.AfterEachQuest;

                    return SkillTimeMode.BeforeCityGuard;
                }

                return skillTimeMode;
            }
            // Writing None stores "None", so the getter goes on deriving the mode from the older
            // flags rather than keeping it off.
            set { changeValue(_propertyKeyMap["SkillTimeMode"], value.ToString()); }
        }

        [Setting("SKILLS.Type"), SkillMethodValidation]
        public String SkillType
        {
            // Stored as raw text. Its format is checked by SkillMethodValidation, not by this
            // getter.
            get { return getSetting(_propertyKeyMap["SkillType"]); }
            set { changeValue(_propertyKeyMap["SkillType"], value); }
        }

        [Setting("SKILLS.RATIO"), TypeValidation(typeof(Int32), "0/0/0/0/0", true, '/')]
        public Int32[] SkillRatio
        {
            // Slash-separated integers in the order the per-attribute properties use: index 0
            // strength, 1 dexterity, 2 intelligence, 3 endurance, 4 luck. Every entry must parse
            // as an int, and fewer than five entries make those properties throw.
            get { return getSetting(_propertyKeyMap["SkillRatio"]).Split('/').Select(s => int.Parse(s)).ToArray(); }
            set { changeValue(_propertyKeyMap["SkillRatio"], value.ToString('/')); }
        }

        /// <summary>
        /// Each per-attribute property reads the whole array and writes all of it back with one
        /// index replaced, e.g. setting 3 on [2,0,0,0,1] stores [2,3,0,0,1]. Two writers
        /// interleaving can overwrite each other's entry.
        /// </summary>
        public Int32 SkillRatioDexterity { get { return SkillRatio[1]; } set { var ratio = SkillRatio; ratio[1] = value; SkillRatio = ratio; } }

        public Int32 SkillRatioEndurance { get { return SkillRatio[3]; } set { var ratio = SkillRatio; ratio[3] = value; SkillRatio = ratio; } }

        public Int32 SkillRatioIntelligence { get { return SkillRatio[2]; } set { var ratio = SkillRatio; ratio[2] = value; SkillRatio = ratio; } }

        public Int32 SkillRatioLuck { get { return SkillRatio[4]; } set { var ratio = SkillRatio; ratio[4] = value; SkillRatio = ratio; } }

        public Int32 SkillRatioStrength { get { return SkillRatio[0]; } set { var ratio = SkillRatio; ratio[0] = value; SkillRatio = ratio; } }

        [Setting("TOWN_WATCH"), BooleanValidation]
        public bool TownWatch
        {
            get { return getSetting(_propertyKeyMap["TownWatch"]) == "1"; }
            set { changeValue(_propertyKeyMap["TownWatch"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TOWN_WATCH.HOURS"), NumberValidation(1, 10, 0, 1)]
        public int TownWatchHours
        {
            get { return int.Parse(getSetting(_propertyKeyMap["TownWatchHours"])); }
            set { changeValue(_propertyKeyMap["TownWatchHours"], value.ToString()); }
        }

        [Setting("TOWN_WATCH.FROM"), TimeSpanValidation(0, (int)TimeSpan.MillisecondsPerDay, 0)]
        public TimeSpan TownWatchFrom
        {
            // TimeSpan.ToString() writes the constant format, such as "22:30:00", which
            // TimeSpan.Parse reads back. A span of a day or more gains a day part, e.g.
            // "1.02:00:00".
            get { return TimeSpan.Parse(getSetting(_propertyKeyMap["TownWatchFrom"])); }
            set { changeValue(_propertyKeyMap["TownWatchFrom"], value.ToString()); }
        }

        [Setting("TOWN_WATCH.UNTIL"), TimeSpanValidation(0, (int)TimeSpan.MillisecondsPerDay, 0)]
        public TimeSpan TownWatchUntil
        {
            // Stored the same way as TownWatchFrom. Nothing here requires the until-time to come
            // after the from-time.
            get { return TimeSpan.Parse(getSetting(_propertyKeyMap["TownWatchUntil"])); }
            set { changeValue(_propertyKeyMap["TownWatchUntil"], value.ToString()); }
        }

        [Setting("TOWN_WATCH.WAITFORTENWINS"), BooleanValidation]
        public bool NoTownWatchBeforeTenArenaWins
        {
            get { return getSetting(_propertyKeyMap["NoTownWatchBeforeTenArenaWins"]) == "1"; }
            set { changeValue(_propertyKeyMap["NoTownWatchBeforeTenArenaWins"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.DONATIONS"), BooleanValidation]
        public bool GuildDonations
        {
            get { return getSetting(_propertyKeyMap["GuildDonations"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildDonations"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.DONATIONS.ALL"), BooleanValidation]
        public bool GuildDonateAll
        {
            get { return getSetting(_propertyKeyMap["GuildDonateAll"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildDonateAll"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.DONATIONS.ALL.LONG"), BooleanValidation]
        public bool GuildDonateAllLongCityGuardOnly
        {
            // Like PasswordEncrypted, anything other than "0" reads as true, so an empty value
            // means enabled.
            get { return getSetting(_propertyKeyMap["GuildDonateAllLongCityGuardOnly"]) != "0"; }
            set { changeValue(_propertyKeyMap["GuildDonateAllLongCityGuardOnly"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.DONATIONS.GOLD"), NumberValidation(0, 10000000)]
        public int GuildDonateGold
        {
            // Stored as an int amount; GuildDonateGoldInPercent is a separate key and is not
            // consulted here.
            get { return int.Parse(getSetting(_propertyKeyMap["GuildDonateGold"])); }
            set { changeValue(_propertyKeyMap["GuildDonateGold"], value.ToString()); }
        }

        [Setting("GUILD.DONATIONS.MUSHROOMS"), NumberValidation(0, 100)]
        public int GuildDonateMush
        {
            get { return int.Parse(getSetting(_propertyKeyMap["GuildDonateMush"])); }
            set { changeValue(_propertyKeyMap["GuildDonateMush"], value.ToString()); }
        }

        [Setting("GUILD.DONATIONS.GOLD.ART"), BooleanValidation]
        public bool GuildDonateGoldInPercent
        {
            get { return getSetting(_propertyKeyMap["GuildDonateGoldInPercent"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildDonateGoldInPercent"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.DONATIONS.MUSHROOMS.ART"), BooleanValidation]
        public bool GuildDonateMushInPercent
        {
            get { return getSetting(_propertyKeyMap["GuildDonateMushInPercent"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildDonateMushInPercent"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.DONATIONS.TIMESTAMP"), DateTimeValidation]
        public DateTime GuildDonateTimestamp
        {
            // Written with DateTime.ToString() and read with DateTime.Parse, both in the current
            // culture, so the stored text parses back only under the same culture settings.
            get { return DateTime.Parse(getSetting(_propertyKeyMap["GuildDonateTimestamp"])); }
            set { changeValue(_propertyKeyMap["GuildDonateTimestamp"], value.ToString()); }
        }

        [Setting("GUILD.BATTLES"), BooleanValidation]
        public bool GuildFights
        {
            get { return getSetting(_propertyKeyMap["GuildFights"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildFights"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.BATTLES.ATTACK"), BooleanValidation]
        public bool GuildFightsAttack
        {
            get { return getSetting(_propertyKeyMap["GuildFightsAttack"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildFightsAttack"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.BATTLES.DEF"), BooleanValidation]
        public bool GuildFightsDef
        {
            get { return getSetting(_propertyKeyMap["GuildFightsDef"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildFightsDef"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.BATTLES.RAID"), BooleanValidation]
        public bool GuildFightsRaid
        {
            get { return getSetting(_propertyKeyMap["GuildFightsRaid"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildFightsRaid"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.BATTLES.1.START"), BooleanValidation]
        public bool StartGuildFight1
        {
            get { return getSetting(_propertyKeyMap["StartGuildFight1"]) == "1"; }
            set { changeValue(_propertyKeyMap["StartGuildFight1"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.BATTLES.2.START"), BooleanValidation]
        public bool StartGuildFight2
        {
            get { return getSetting(_propertyKeyMap["StartGuildFight2"]) == "1"; }
            set { changeValue(_propertyKeyMap["StartGuildFight2"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.RAID.START"), BooleanValidation]
        public bool StartGuildRaid
        {
            get { return getSetting(_propertyKeyMap["StartGuildRaid"]) == "1"; }
            set
            {
                // The flag is stored before any timer work. The background thread reads
                // StartGuildRaid back from storage instead of using value, so it sees this write.
                changeValue(_propertyKeyMap["StartGuildRaid"], (value ? 1 : 0).ToString());
                // Finds the running account whose settings block matches this block name, ignoring
                // case. The same lookup appears in every timer-aware setter and in
                // GetGemValueForBetterItemsCheck.
                var acc = Bot.CurrentBot.ThreadSafeAccounts.FirstOrDefault(a => string.Equals(a.Settings.Block, _blockname, StringComparison.OrdinalIgnoreCase));
                // Without a matching account, timers or a raid timer, only the stored flag changes
                // and no timer is touched.
                if (acc?.AccountTimers?.GuildRaidTimer is not { } timer)
                    return;

                // The timer is changed on a separate thread that starts at once, so the setter
                // returns before the raid timer is rescheduled or stopped.
                PerformanceHelper.createThread(() =>
                {
                    // The timer is armed only while the flag is on and the stored start time is
                    // now or still ahead. Otherwise it is stopped, which also covers switching the
                    // flag off.
                    if (StartGuildRaid && System.DateTime.Now <= this.StartGuildRaidDateTime)
                    {
                        // Adds a random 0 to 3 minutes to the start time (Next's upper bound is
                        // exclusive), seeded from the current millisecond. E.g. start 20:00, now
                        // 19:58 and a draw of 2 give 240000 ms.
                        var dif = this.StartGuildRaidDateTime.AddMinutes(new Random(System.DateTime.Now.Millisecond).Next(0, 4))
                            .Subtract(System.DateTime.Now)
                            .TotalMilliseconds;
                        // A delay of zero or less is replaced by 1000 ms, so a start time reached
                        // just now still fires about a second later.
                        acc.AccountTimers.StartTimer(acc.AccountTimers.GuildRaidTimer, false, dif > 0 ? dif : 1000);
                    }
                    else
                        AccountTimers.StopTimer(acc.AccountTimers.GuildRaidTimer);
                }, "HandleAccountTimeronGuildRaidSettingChange", false).Start();
            }
        }

        [Setting("GUILD.RAID.STARTDATE"), DateTimeValidation]
        public DateTime StartGuildRaidDateTime
        {
            get { return DateTime.Parse(getSetting(_propertyKeyMap["StartGuildRaidDateTime"])); }
            set
            {
                // The date is stored before the timer work, and the thread reads it back from
                // storage.
                changeValue(_propertyKeyMap["StartGuildRaidDateTime"], value.ToString());

                // Same account lookup as StartGuildRaid: without a matching account and raid
                // timer, only the stored date changes.
                var acc = Bot.CurrentBot.ThreadSafeAccounts.FirstOrDefault(a => string.Equals(a.Settings.Block, _blockname, StringComparison.OrdinalIgnoreCase));
                if (acc?.AccountTimers?.GuildRaidTimer is not { } timer)
                    return;

                // Runs on its own thread, so the timer change happens after the setter has
                // returned.
                PerformanceHelper.createThread(() =>
                {
                    // Armed only while StartGuildRaid is on and the new date is now or ahead. A
                    // date already past stops the timer.
                    if (StartGuildRaid && DateTime.Now <= this.StartGuildRaidDateTime)
                    {
                        // The same 0 to 3 minute random offset is added as in StartGuildRaid, but
                        // with no 1000 ms floor: the computed delay is passed on as it is.
                        acc.AccountTimers.StartTimer(acc.AccountTimers.GuildRaidTimer, false,
                            this.StartGuildRaidDateTime.AddMinutes(new Random(System.DateTime.Now.Millisecond)
                                    .Next(0, 4)).Subtract(System.DateTime.Now)
                                .TotalMilliseconds);
                    }
                    else
                        AccountTimers.StopTimer(acc.AccountTimers.GuildRaidTimer);
                }, "HandleAccountTimeronGuildRaidDateSettingChange", false).Start();
            }
        }
        [Setting("GUILD.RAID.REOCCURING"), BooleanValidation]
        public bool StartReoccuringGuildRaid
        {
            get { return getSetting(_propertyKeyMap["StartReoccuringGuildRaid"]) == "1"; }
            set
            {
                // Stored before recomputing, so UpdateReoccuringRaid sees the new flag.
                changeValue(_propertyKeyMap["StartReoccuringGuildRaid"], (value ? 1 : 0).ToString());
                var acc = Bot.CurrentBot.ThreadSafeAccounts.FirstOrDefault(a => string.Equals(a.Settings.Block, _blockname, StringComparison.OrdinalIgnoreCase));
                // Unlike the one-off raid setters, only the account's timers are needed here, not
                // the raid timer itself.
                if (acc?.AccountTimers is not { } timers)
                    return;

                // Recomputing the recurring raid is left to AccountTimers.UpdateReoccuringRaid,
                // which runs on the caller's thread, unlike the one-off raid setters that start a
                // thread.
                timers.UpdateReoccuringRaid();
            }
        }

        [Setting("GUILD.RAID.REOCCURING.DAY"), EnumValidation(typeof(DayOfWeek), (int)DayOfWeek.Monday)]
        public DayOfWeek StartReoccuringGuildRaidDay
        {
            get { return Enum.Parse<DayOfWeek>(getSetting(_propertyKeyMap["StartReoccuringGuildRaidDay"])); }
            set
            {
                // The day name is written first and parsed case-sensitively on read; the recurring
                // raid is then recomputed as for the enable flag.
                changeValue(_propertyKeyMap["StartReoccuringGuildRaidDay"], value.ToString());
                var acc = Bot.CurrentBot.ThreadSafeAccounts.FirstOrDefault(a => string.Equals(a.Settings.Block, _blockname, StringComparison.OrdinalIgnoreCase));
                if (acc?.AccountTimers is not { } timers)
                    return;

                timers.UpdateReoccuringRaid();
            }
        }

        [Setting("GUILD.RAID.REOCCURING.TIME"), TimeSpanValidation(0, (int)TimeSpan.MillisecondsPerDay, 0)]
        public TimeSpan StartReoccuringGuildRaidTime
        {
            get { return TimeSpan.Parse(getSetting(_propertyKeyMap["StartReoccuringGuildRaidTime"])); }
            set
            {
                // Stored in TimeSpan's constant format like the other times of day, then the
                // recurring raid is recomputed through the account's timers.
                changeValue(_propertyKeyMap["StartReoccuringGuildRaidTime"], value.ToString());
                var acc = Bot.CurrentBot.ThreadSafeAccounts.FirstOrDefault(a => string.Equals(a.Settings.Block, _blockname, StringComparison.OrdinalIgnoreCase));
                if (acc?.AccountTimers is not { } timers)
                    return;

                timers.UpdateReoccuringRaid();
            }
        }

        [Setting("GUILD.BATTLES.1.TIME"), TimeSpanValidation(0, (int)TimeSpan.MillisecondsPerDay, 0)]
        public TimeSpan StartGuildFightsTime1
        {
            get { return TimeSpan.Parse(getSetting(_propertyKeyMap["StartGuildFightsTime1"])); }
            // Unlike the raid settings, changing a guild fight time only stores the value; no
            // timer is touched here.
            set { changeValue(_propertyKeyMap["StartGuildFightsTime1"], value.ToString()); }
        }

        [Setting("GUILD.BATTLES.2.TIME"), TimeSpanValidation(0, (int)TimeSpan.MillisecondsPerDay, 0)]
        public TimeSpan StartGuildFightsTime2
        {
            get { return TimeSpan.Parse(getSetting(_propertyKeyMap["StartGuildFightsTime2"])); }
            set { changeValue(_propertyKeyMap["StartGuildFightsTime2"], value.ToString()); }
        }

        [Setting("GUILD.BATTLES.FAV.GUILDS"), TypeValidation(typeof(string), "", true, '/'), SensitiveUserData]
        public string[] GuildFightsFavoriteGuilds
        {
            get { return getSetting(_propertyKeyMap["GuildFightsFavoriteGuilds"]).Split('/'); }
            set { changeValue(_propertyKeyMap["GuildFightsFavoriteGuilds"], value.ToString('/')); }
        }

        public string GuildFightsFavoriteGuildsString
        {
            // Raw '/'-separated text of the same key that GuildFightsFavoriteGuilds splits.
            get { return getSetting(_propertyKeyMap["GuildFightsFavoriteGuilds"]); }
            set { changeValue(_propertyKeyMap["GuildFightsFavoriteGuilds"], value); }
        }

        [Setting("GUILD.UPGRADE.FORTRESS"), BooleanValidation]
        public bool GuildUpgradeFortress
        {
            get { return getSetting(_propertyKeyMap["GuildUpgradeFortress"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildUpgradeFortress"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.UPGRADE.TREASURE"), BooleanValidation]
        public bool GuildUpgradeTreasure
        {
            get { return getSetting(_propertyKeyMap["GuildUpgradeTreasure"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildUpgradeTreasure"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.UPGRADE.MASTER"), BooleanValidation]
        public bool GuildUpgradeMaster
        {
            get { return getSetting(_propertyKeyMap["GuildUpgradeMaster"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildUpgradeMaster"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.UPGRADE.PET"), BooleanValidation]
        public bool GuildUpgradePet
        {
            get { return getSetting(_propertyKeyMap["GuildUpgradePet"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildUpgradePet"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.UPGRADE.MAXLEVEL"), NumberValidation(1, 1000, 0, 1)]
        public int GuildUpgradeMaxLevel
        {
            // Stored as a plain int. GuildUpgradeMaxLevelUseGroup is a separate key and is not
            // combined with it here.
            get { return int.Parse(getSetting(_propertyKeyMap["GuildUpgradeMaxLevel"])); }
            set { changeValue(_propertyKeyMap["GuildUpgradeMaxLevel"], value.ToString()); }
        }

        [Setting("GUILD.UPGRADE.MAXLEVEL.USEALL"), BooleanValidation]
        public bool GuildUpgradeMaxLevelUseGroup
        {
            get { return getSetting(_propertyKeyMap["GuildUpgradeMaxLevelUseGroup"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildUpgradeMaxLevelUseGroup"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.PORTAL"), BooleanValidation]
        public bool GuildPortal
        {
            get { return getSetting(_propertyKeyMap["GuildPortal"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildPortal"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.PORTAL.AFTER_QUESTS"), BooleanValidation]
        public bool GuildPortalAfterQuests
        {
            get { return getSetting(_propertyKeyMap["GuildPortalAfterQuests"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildPortalAfterQuests"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.HYDRA"), BooleanValidation]
        public bool GuildHydra
        {
            get { return getSetting(_propertyKeyMap["GuildHydra"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildHydra"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.HYDRA.AFTER_QUESTS"), BooleanValidation]
        public bool GuildHydraAfterQuests
        {
            get { return getSetting(_propertyKeyMap["GuildHydraAfterQuests"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildHydraAfterQuests"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.HYDRA.RUSHBEFOREMIDNIGHT"), BooleanValidation]
        public bool GuildHydraRushBeforeMidnight
        {
            get { return getSetting(_propertyKeyMap["GuildHydraRushBeforeMidnight"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildHydraRushBeforeMidnight"], (value ? 1 : 0).ToString()); }
        }

        [Setting("GUILD.MESSAGES.TRAYTIP"), BooleanValidation]
        public bool GuildMessagesTrayTip
        {
            get { return getSetting(_propertyKeyMap["GuildMessagesTrayTip"]) == "1"; }
            set { changeValue(_propertyKeyMap["GuildMessagesTrayTip"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN"), BooleanValidation]
        public bool Tavern
        {
            get { return getSetting(_propertyKeyMap["Tavern"]) == "1"; }
            set { changeValue(_propertyKeyMap["Tavern"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.QUEST_START"), TimeSpanValidation(0, (int)TimeSpan.MillisecondsPerDay, 0)]
        public TimeSpan TavernQuestStart
        {
            get { return TimeSpan.Parse(getSetting(_propertyKeyMap["TavernQuestStart"])); }
            set { changeValue(_propertyKeyMap["TavernQuestStart"], value.ToString()); }
        }

        [Setting("TAVERN.PREFER_EXPEDITION"), BooleanValidation]
        public bool TavernPreferExpedition
        {
            get { return getSetting(_propertyKeyMap["TavernPreferExpedition"]) == "1"; }
            set { changeValue(_propertyKeyMap["TavernPreferExpedition"], (value ? 1 : 0).ToString()); }
        }

        [Setting("MAIL.OPEN_REWARDS"), BooleanValidation(false)]
        public bool OpenRewardMail
        {
            get { return getSetting(_propertyKeyMap["OpenRewardMail"]) == "1"; }
            set { changeValue(_propertyKeyMap["OpenRewardMail"], (value ? 1 : 0).ToString()); }
        }
        [Setting("TASKS.OPEN_REWARDS"), BooleanValidation(false)]
        public bool OpenTaskRewards
        {
            get { return getSetting(_propertyKeyMap["OpenTaskRewards"]) == "1"; }
            set { changeValue(_propertyKeyMap["OpenTaskRewards"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.EXPEDITION_STRATEGY"), EnumValidation(typeof(ExpeditionStrategy), (int)ExpeditionStrategy.BestGold)]
        public ExpeditionStrategy ExpeditionStrategy
        {
            get { return Enum.Parse<ExpeditionStrategy>(getSetting(_propertyKeyMap["ExpeditionStrategy"])); }
            set { changeValue(_propertyKeyMap["ExpeditionStrategy"], value.ToString()); }
        }

        [Setting("TAVERN.MODE"), EnumValidation(typeof(TavernMode), (int)TavernMode.Smart)]
        public TavernMode TavernMode
        {
            get { return Enum.Parse<TavernMode>(getSetting(_propertyKeyMap["TavernMode"])); }
            set { changeValue(_propertyKeyMap["TavernMode"], value.ToString()); }
        }

        [Setting("TAVERN.SKIP_QUEST"), BooleanValidation]
        public bool SkipQuests
        {
            get { return getSetting(_propertyKeyMap["SkipQuests"]) == "1"; }
            // SkipQuests and SkipQuestsWithMush are separate keys. upgradeInternal turns both on
            // together when it moves older skip settings across.
            set { changeValue(_propertyKeyMap["SkipQuests"], (value ? 1 : 0).ToString()); }
        }
        [Setting("TAVERN.SKIP_QUEST.MUSH"), BooleanValidation]
        public bool SkipQuestsWithMush
        {
            get { return getSetting(_propertyKeyMap["SkipQuestsWithMush"]) == "1"; }
            set { changeValue(_propertyKeyMap["SkipQuestsWithMush"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.SKIP_ITEM_QUEST"), BooleanValidation]
        public bool SkipItemQuest
        {
            get { return getSetting(_propertyKeyMap["SkipItemQuest"]) == "1"; }
            set { changeValue(_propertyKeyMap["SkipItemQuest"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.SKIP_QUEST.GLASS"), BooleanValidation]
        public bool SkipQuestsWithGlass
        {
            get { return getSetting(_propertyKeyMap["SkipQuestsWithGlass"]) == "1"; }
            set { changeValue(_propertyKeyMap["SkipQuestsWithGlass"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.SKIP_QUEST.GLASS.MINUTES"), NumberValidation(1, 20, 0, 15)]
        public int SkipQuestsWithGlassMinutes
        {
            // Also written by upgradeInternal from an older minutes key, which can store 0 when
            // that key did not parse.
            get { return int.Parse(getSetting(_propertyKeyMap["SkipQuestsWithGlassMinutes"])); }
            set { changeValue(_propertyKeyMap["SkipQuestsWithGlassMinutes"], value.ToString()); }
        }

        [Setting("TAVERN.TOILET.FLUSH"), BooleanValidation]
        public bool ToiletFlush
        {
            get { return getSetting(_propertyKeyMap["ToiletFlush"]) == "1"; }
            set { changeValue(_propertyKeyMap["ToiletFlush"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.TOILET.FLUSH.SELL_ITEM"), BooleanValidation]
        public bool ToiletFlushSell
        {
            get { return getSetting(_propertyKeyMap["ToiletFlushSell"]) == "1"; }
            set { changeValue(_propertyKeyMap["ToiletFlushSell"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.TOILET"), BooleanValidation]
        public bool Toilet
        {
            get { return getSetting(_propertyKeyMap["Toilet"]) == "1"; }
            set { changeValue(_propertyKeyMap["Toilet"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.TOILET.SELL_ITEM"), BooleanValidation]
        public bool ToiletSell
        {
            get { return getSetting(_propertyKeyMap["ToiletSell"]) == "1"; }
            set { changeValue(_propertyKeyMap["ToiletSell"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.TOILET.SELL_ITEM.EPICAFTER23"), BooleanValidation]
        public bool ToiletSellEpicAfter23
        {
            get { return getSetting(_propertyKeyMap["ToiletSellEpicAfter23"]) == "1"; }
            set { changeValue(_propertyKeyMap["ToiletSellEpicAfter23"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.TOILET.PREFER_GEMS"), BooleanValidation]
        public bool ToiletPreferGems
        {
            get { return getSetting(_propertyKeyMap["ToiletPreferGems"]) == "1"; }
            set { changeValue(_propertyKeyMap["ToiletPreferGems"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.TOILET.SELL_ITEM.NONGEMAFTER23"), BooleanValidation]
        public bool ToiletWaitNonGemUntil23
        {
            get { return getSetting(_propertyKeyMap["ToiletWaitNonGemUntil23"]) == "1"; }
            // Stored as "1" only while ToiletPreferGems is on at the moment of writing. Otherwise
            // it is forced to "0", so set ToiletPreferGems first.
            set { changeValue(_propertyKeyMap["ToiletWaitNonGemUntil23"], ((value && ToiletPreferGems) ? "1" : "0")); }
        }

        [Setting("TAVERN.CALC_GOLD_WITH_ITEMS"), BooleanValidation]
        public bool CalcGoldWithItems
        {
            get { return getSetting(_propertyKeyMap["CalcGoldWithItems"]) == "1"; }
            set { changeValue(_propertyKeyMap["CalcGoldWithItems"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.CALC_GEM_WITH_ITEMS"), BooleanValidation]
        public bool CalcGemWithItems
        {
            get { return getSetting(_propertyKeyMap["CalcGemWithItems"]) == "1"; }
            set { changeValue(_propertyKeyMap["CalcGemWithItems"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.BEER.BUY_SEPARATE"), BooleanValidation]
        public bool BuyBeerSeparatly
        {
            get { return getSetting(_propertyKeyMap["BuyBeerSeparatly"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuyBeerSeparatly"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.BEER.WEEKEND_ONLY", false)]
        [NumberValidation(0, 11)]
        protected int CompatibilityBeerWeekendOnly
        {
            // Protected and read-only. int.Parse throws if the stored text is not a number.
            get { return int.Parse(getSetting(_propertyKeyMap["CompatibilityBeerWeekendOnly"])); }
        }

        [Setting("TAVERN.BEER.EVENT_AMOUNT")]
        [NumberValidation(0, 11)]
        public int BuyBeerEventAmount
        {
            get
            {
                // A non-zero value under the older key takes priority over the newer key.
                int compatibilityAmount = CompatibilityBeerWeekendOnly;
                if (compatibilityAmount != 0)
                {
                    // The older key is removed from the section as soon as it is read, so the next
                    // read falls through to the newer key. The returned value lands in the newer
                    // key only if a caller then sets BuyBeerEventAmount, as InitializeDefaults
                    // does.
                    IniFile.Instance.GetSection(_blockname).RemoveKey(_propertyKeyMap["CompatibilityBeerWeekendOnly"]);
                    return compatibilityAmount;
                }

                // TryParse keeps an empty or malformed stored value from throwing, so such a value
                // reads as 0.
                if (int.TryParse(getSetting(_propertyKeyMap["BuyBeerEventAmount"]), out int amount))
                    return amount;

                return 0;
            }
            set { changeValue(_propertyKeyMap["BuyBeerEventAmount"], value.ToString()); }
        }

        [Setting("TAVERN.BEER.EVENT_AMOUNT.EVENT"), EnumValidation(typeof(Event), (int)Event.WeekEnds)]
        public Event BuyBeerOnEventEvents
        {
            // Parsed without ignoreCase, unlike LastEvent, so the stored name must match the
            // member's exact spelling.
            get { return Enum.Parse<Event>(getSetting(_propertyKeyMap["BuyBeerOnEventEvents"])); }
            set { changeValue(_propertyKeyMap["BuyBeerOnEventEvents"], value.ToString()); }
        }


        [Setting("TAVERN.BEER"), NumberValidation(0, 11)]
        public int Beer
        {
            get { return int.Parse(getSetting(_propertyKeyMap["Beer"])); }
            set { changeValue(_propertyKeyMap["Beer"], value.ToString()); }
        }

        [Setting("TAVERN.INVENTORY_FULL.HANDLING"), EnumValidation(typeof(TavernItemFullHandling), (int)TavernItemFullHandling.None)]
        public TavernItemFullHandling TavernInventoryFull
        {
            get { return Enum.Parse<TavernItemFullHandling>(getSetting(_propertyKeyMap["TavernInventoryFull"]), ignoreCase: true); }
            set { changeValue(_propertyKeyMap["TavernInventoryFull"], value.ToString()); }
        }

        [Setting("TAVERN.SMART.PRIORITY"), SmartTypeValidation]
        public SmartType SmartType
        {
            get
            {
                // Stored as two comma-separated parts, primary then alternate. A value with no
                // comma makes data[1] throw.
                var data = getSetting(_propertyKeyMap["SmartType"]).Split(',');
                // Enum.Parse also accepts the numbers the setter writes, so "1,2" parses like the
                // matching member names.
                return new SmartType(Enum.Parse<TavernMode>(data[0], ignoreCase: true), Enum.Parse<TavernMode>(data[1], ignoreCase: true));
            }
            set
            {
                // Writes the members as integers, not names, e.g. "3,1". The getter reads both
                // forms.
                changeValue(_propertyKeyMap["SmartType"], $"{(int)value.First},{(int)value.Alternate}");
            }
        }

        public TavernMode SmartPrimary
        {
            get
            {
                var data = getSetting(_propertyKeyMap["SmartType"]).Split(',');
                // Reads only the first part of the shared SmartType key.
                return Enum.Parse<TavernMode>(data[0], ignoreCase: true);
            }
            set
            {
                // When the new primary equals the current secondary, the secondary is reset to
                // Time. E.g. primary Gold and secondary Xp, then setting the primary to Xp, stores
                // Xp with Time as secondary.
                var secondary = SmartSecondary;
                if (secondary == value)
                    secondary = TavernMode.Time;

                // Writes both parts at once as integers, replacing the whole SmartType value.
                changeValue(_propertyKeyMap["SmartType"], $"{(int)value},{(int)secondary}");
            }
        }

        public TavernMode SmartSecondary
        {
            get
            {
                var data = getSetting(_propertyKeyMap["SmartType"]).Split(',');
                // Reads the second part of the shared key; a stored value with no comma makes this
                // throw.
                return Enum.Parse<TavernMode>(data[1], ignoreCase: true);
            }
            set
            {
                // Keeps the current primary and replaces only the secondary. There is no guard
                // here against the secondary equalling the primary.
                changeValue(_propertyKeyMap["SmartType"], $"{(int)SmartPrimary},{(int)value}");
            }
        }

        [Setting("TAVERN.QUESTS.GOLD_PRIORITY"), EnumValidation(typeof(TavernMode), (int)TavernMode.Gold)]
        public TavernMode QuestGoldSecondary
        {
            // The three quest secondaries are separate keys read in any casing; nothing ties them
            // to SmartType.
            get { return Enum.Parse<TavernMode>(getSetting(_propertyKeyMap["QuestGoldSecondary"]), ignoreCase: true); }
            set { changeValue(_propertyKeyMap["QuestGoldSecondary"], value.ToString()); }
        }

        [Setting("TAVERN.QUESTS.XP_PRIORITY"), EnumValidation(typeof(TavernMode), (int)TavernMode.XP)]
        public TavernMode QuestXPSecondary
        {
            get { return Enum.Parse<TavernMode>(getSetting(_propertyKeyMap["QuestXPSecondary"]), ignoreCase: true); }
            set { changeValue(_propertyKeyMap["QuestXPSecondary"], value.ToString()); }
        }

        [Setting("TAVERN.QUESTS.TIME_PRIORITY"), EnumValidation(typeof(TavernMode), (int)TavernMode.Gold)]
        public TavernMode QuestTimeSecondary
        {
            get { return Enum.Parse<TavernMode>(getSetting(_propertyKeyMap["QuestTimeSecondary"]), ignoreCase: true); }
            set { changeValue(_propertyKeyMap["QuestTimeSecondary"], value.ToString()); }
        }

        [Setting("TAVERN.PREFERE_PRIORITY_LIST"), EnumValidation(typeof(PreferMode),
            new[]
            {
                (int) PreferMode.None,
                (int) PreferMode.Mushrooms,
                (int) PreferMode.Silver,
                (int) PreferMode.Wood,
                (int) PreferMode.Stone,
                (int) PreferMode.Experience,
                (int) PreferMode.UnderworldSouls,
                (int) PreferMode.PlayEvents
            }, true)]
        public List<QuestPreferMode> PreferPriority
        {
            get
            {
                // The stored order is the reverse of the order returned. Each comma-separated name
                // must be a PreferMode member or Enum.Parse throws.
                var data = getSetting(_propertyKeyMap["PreferPriority"]).Split(',');
                var result = new List<QuestPreferMode>();
                foreach (var place in data)
                    result.Add(new QuestPreferMode(Enum.Parse<PreferMode>(place)));

                // Shorter stored lists are extended step by step: 4 entries gain PlayEvents and
                // KeysAndShards, 6 gain ItemForWitch, 7 gain RedQuests, 8 gain MissingPet. The
                // checks are chained, so a 4-entry list ends with 9 entries.
                if (result.Count == 4)
                {
                    result.Add(new QuestPreferMode(PreferMode.PlayEvents));
                    result.Add(new QuestPreferMode(PreferMode.KeysAndShards));
                }

                if (result.Count == 6)
                {
                    result.Add(new QuestPreferMode(PreferMode.ItemForWitch));
                }

                if (result.Count == 7)
                {
                    result.Add(new QuestPreferMode(PreferMode.RedQuests));
                }

                if (result.Count == 8)
                {
                    result.Add(new QuestPreferMode(PreferMode.MissingPet));
                }

                // Reversing puts the appended entries first. E.g. "Mushrooms,Silver,Wood,Stone"
                // returns MissingPet, RedQuests, ItemForWitch, KeysAndShards, PlayEvents, Stone,
                // Wood, Silver, Mushrooms.
                result.Reverse();
                return result;
            }
            set
            {
                // Copies the list before reversing, so the caller's list keeps its order while the
                // stored text is reversed to match the getter.
                List<QuestPreferMode> prios = new List<QuestPreferMode>(value);
                prios.Reverse();
                // The list must not be empty: Aggregate without a seed throws on an empty
                // sequence.
                changeValue(_propertyKeyMap["PreferPriority"], prios.Select(pm => pm.PrefMode.ToString())
                    .Aggregate((current, next) => current + "," + next));
            }
        }

        [Setting("TAVERN.EXPEDITION_ITEM_PRIORITY_LIST"), EnumValidation(typeof(RewardType),
            [
                (int)RewardType.Egg,
                (int)RewardType.EpicEquipment,
                (int)RewardType.Artefact,
                (int)RewardType.ArtefactPieceWarrior,
                (int)RewardType.ArtefactPieceRogue,
                (int)RewardType.ArtefactPieceMage,
                (int)RewardType.Key,
                (int)RewardType.WarriorLegendaryGemstone,
                (int)RewardType.MageLegendaryGemstone,
                (int)RewardType.RogueLegendaryGemstone,
                (int)RewardType.WarriorRunestone,
                (int)RewardType.MageRunestone,
                (int)RewardType.RogueRunestone,
                (int)RewardType.WarriorBlackgemstone,
                (int)RewardType.MageBlackgemstone,
                (int)RewardType.RogueBlackgemstone,
                (int)RewardType.Armor,
                (int)RewardType.Weapon,
                (int)RewardType.Headgear,
                (int)RewardType.Shield
            ], true)]
        public List<RewardTypeLocalized> ExpeditionItemPriority
        {
            get
            {
                // Names that are not RewardType members are skipped by the catch below instead of
                // failing the read.
                string[] prios = getSetting(_propertyKeyMap["ExpeditionItemPriority"]).Split(',');

                List<RewardType> rewards = new List<RewardType>();

                foreach (string s in prios)
                {
                    try
                    {
                        var reward = (RewardType)Enum.Parse(typeof(RewardType), s);
                        rewards.Add(reward);
                    }
                    catch { continue; }
                }

                // Egg, Equipment and EpicEquipment are appended in that order when missing, so
                // they are always present. E.g. a stored "Key,Egg" returns Key, Egg, Equipment,
                // EpicEquipment.
                foreach (var item in new[] { RewardType.Egg, RewardType.Equipment, RewardType.EpicEquipment })
                    if (!rewards.Contains(item))
                        rewards.Add(item);

                return rewards.Select(a => new RewardTypeLocalized(a)).ToList();
            }
            set
            {
                // string.Join writes each RewardType by name. An empty list is stored as an empty
                // string, which the getter turns into just the three appended types.
                changeValue(_propertyKeyMap["ExpeditionItemPriority"], string.Join(",", value.Select(a => a.RewardType).ToArray()));
            }
        }

        [Setting("TAVERN.EXPEDITION_TYPE_PRIORITY_LIST"), EnumValidation(typeof(ExpeditionThing),
            [
                (int)ExpeditionThing.WinnersPodium,
                (int)ExpeditionThing.Dragon,
                (int)ExpeditionThing.Unicorn,
                (int)ExpeditionThing.Klaus,
                (int)ExpeditionThing.RoyalFrog,
                (int)ExpeditionThing.RevealingCouple,
                (int)ExpeditionThing.Balloons,
                (int)ExpeditionThing.Cake,
                (int)ExpeditionThing.ToiletPaper,
                (int)ExpeditionThing.BurntCampfire,
                (int)ExpeditionThing.BrokenSword,
            ], true)]
        public List<ExpeditionLocalized> ExpeditionTypePriority
        {
            get
            {
                // Names that do not parse as ExpeditionThing are dropped by the catch below. An
                // empty stored value therefore gives an empty list, since nothing is appended
                // here.
                string[] prios = getSetting(_propertyKeyMap["ExpeditionTypePriority"]).Split(',');

                List<ExpeditionThing> things = new List<ExpeditionThing>();

                foreach (string s in prios)
                {
                    try
                    {
                        things.Add(Enum.Parse<ExpeditionThing>(s));
                    }
                    catch { continue; }
                }
                // Only a list in exactly this eleven-entry sequence is replaced by the attribute's
                // listed order. Any other order, including other arrangements of the same entries,
                // is returned unchanged.
                if (things.Select(a => (int)a).ToArray() is [(int)ExpeditionThing.Klaus, (int)ExpeditionThing.Unicorn, (int)ExpeditionThing.ToiletPaper, (int)ExpeditionThing.Cake, (int)ExpeditionThing.Dragon, (int)ExpeditionThing.WinnersPodium, (int)ExpeditionThing.RevealingCouple, (int)ExpeditionThing.Balloons, (int)ExpeditionThing.BurntCampfire, (int)ExpeditionThing.BrokenSword, (int)ExpeditionThing.RoyalFrog])
                {
                    things = [ExpeditionThing.WinnersPodium, ExpeditionThing.Dragon, ExpeditionThing.Unicorn, ExpeditionThing.Klaus, ExpeditionThing.RoyalFrog, ExpeditionThing.RevealingCouple, ExpeditionThing.Balloons, ExpeditionThing.Cake, ExpeditionThing.ToiletPaper, ExpeditionThing.BurntCampfire, ExpeditionThing.BrokenSword];
                }
                return things.Select(a => new ExpeditionLocalized(a)).ToList();
            }
            set
            {
                // Writes each ExpeditionThing by name. The replacement made by the getter is
                // stored only when a caller sets this property.
                changeValue(_propertyKeyMap["ExpeditionTypePriority"], string.Join(",", value.Select(a => a.ExpeditionThing).ToArray()));
            }
        }

        [Setting("TAVERN.ExpeditionPreference"), EnumValidation(typeof(ExpeditionPreference), (int)ExpeditionPreference.Item)]
        public ExpeditionPreference ExpeditionPreference
        {
            get { return Enum.Parse<ExpeditionPreference>(getSetting(_propertyKeyMap["ExpeditionPreference"])); }
            set { changeValue(_propertyKeyMap["ExpeditionPreference"], value.ToString()); }
        }

        [Setting("FORTRESS.BUILDORDER"), EnumValidation(typeof(BuildingOrder), (int)BuildingOrder.AsFilled)]
        public BuildingOrder FortressBuildingOrder
        {
            get { return Enum.Parse<BuildingOrder>(getSetting(_propertyKeyMap["FortressBuildingOrder"])); }
            set { changeValue(_propertyKeyMap["FortressBuildingOrder"], value.ToString()); }
        }

        [Setting("FORTRESS.BUILDORDER.FALLBACK"), BooleanValidation(true)]
        public bool FortressCustomBuildingOrderFallback
        {
            get { return getSetting(_propertyKeyMap["FortressCustomBuildingOrderFallback"]) == "1"; }
            set { changeValue(_propertyKeyMap["FortressCustomBuildingOrderFallback"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.BUILDINGORDERLIST"), EnumValidation(typeof(FortressBuildingType), (int)FortressBuildingType.None, true)]
        public List<LocalizedFortressBuildingType> FortressOrderPriority
        {
            get
            {
                // Each comma-separated name must be a FortressBuildingType member or Enum.Parse
                // throws. Unlike DungeonIgnoreList, duplicates are kept, and the "None"
                // placeholder comes back as an entry.
                var names = getSetting(_propertyKeyMap["FortressOrderPriority"]).Split(',');
                var prios = new List<LocalizedFortressBuildingType>();
                foreach (var s in names)
                    prios.Add((LocalizedFortressBuildingType)Enum.Parse<FortressBuildingType>(s));

                return prios;
            }
            set
            {
                // An empty list is written as "None" through DefaultIfEmpty, which also keeps
                // Aggregate from throwing on an empty sequence.
                changeValue(_propertyKeyMap["FortressOrderPriority"], value.Select(fbt => ((FortressBuildingType)fbt).ToString())
                    .DefaultIfEmpty(FortressBuildingType.None.ToString())
                    .Aggregate((current, next) => current + "," + next));
            }
        }

        [Setting("FORTRESS.GATHER_ITEMS"), EnumValidation(typeof(FortressItemType), (int)FortressItemType.None)]
        public FortressItemType GatherFortressItems
        {
            get
            {
                // Any exception while reading, such as an unknown name, reads as None instead of
                // failing.
                try
                {
                    var stored = getSetting(_propertyKeyMap["GatherFortressItems"]);
                    // A comma-separated value uses positions 1, 2 and 3 for Wood, Stone and
                    // Experience; other parts are ignored. E.g. "1,3" reads as Wood combined with
                    // Experience, and "2,9" as Stone alone.
                    if (!string.IsNullOrEmpty(stored) && stored.Contains(","))
                    {
                        var result = FortressItemType.None;
                        foreach (var s in stored.Split(','))
                        {
                            switch (s)
                            {
                                case "1":
                                    result |= FortressItemType.Wood;
                                    break;
                                case "2":
                                    result |= FortressItemType.Stone;
                                    break;
                                case "3":
                                    result |= FortressItemType.Experience;
                                    break;

                            }
                        }
                        return result;
                    }
                    else if (string.IsNullOrEmpty(stored))
                        return FortressItemType.None;
                    else
                        return Enum.Parse<FortressItemType>(stored);
                }
                catch (Exception)
                {
                    return FortressItemType.None;
                }

            }
            set
            {
                // Always writes the integer of the combined flags, so after any set the comma form
                // is no longer stored.
                changeValue(_propertyKeyMap["GatherFortressItems"], ((int)value).ToString());
            }
        }

        [Setting("FORTRESS.GATHERTIME"), NumberValidation(0, (int)TimeSpan.MillisecondsPerDay, 0, (int)(TimeSpan.MillisecondsPerHour * 2))]
        public TimeSpan GatherFortressTime
        {
            // Stored as whole milliseconds, e.g. two hours is "7200000". The second argument is
            // the microseconds overload's extra part, passed as 0.
            get { return TimeSpan.FromMilliseconds(Convert.ToInt64(getSetting(_propertyKeyMap["GatherFortressTime"])), 0); }
            // Writes TotalMilliseconds as a double's text. Whole-millisecond spans give plain
            // digits that Convert.ToInt64 reads back.
            set { changeValue(_propertyKeyMap["GatherFortressTime"], value.TotalMilliseconds.ToString()); }
        }

        [Setting("FORTRESS.GATHERSTOP.FROM"), TimeSpanValidation(0, (int)TimeSpan.MillisecondsPerDay, 0)]
        public TimeSpan GatherStopFrom
        {
            // Stored in TimeSpan's constant format, unlike GatherFortressTime, which uses
            // milliseconds.
            get { return TimeSpan.Parse(getSetting(_propertyKeyMap["GatherStopFrom"])); }
            set { changeValue(_propertyKeyMap["GatherStopFrom"], value.ToString()); }
        }

        [Setting("FORTRESS.GATHERSTOP.UNTIL"), TimeSpanValidation(0, (int)TimeSpan.MillisecondsPerDay, 0)]
        public TimeSpan GatherStopUntil
        {
            get { return TimeSpan.Parse(getSetting(_propertyKeyMap["GatherStopUntil"])); }
            set { changeValue(_propertyKeyMap["GatherStopUntil"], value.ToString()); }
        }

        [Setting("FORTRESS.BUILD.MAGICAN"), BooleanValidation]
        public bool BuildFortressMagicians
        {
            get { return getSetting(_propertyKeyMap["BuildFortressMagicians"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuildFortressMagicians"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.BUILD.ARCHER"), BooleanValidation]
        public bool BuildFortressArcher
        {
            get { return getSetting(_propertyKeyMap["BuildFortressArcher"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuildFortressArcher"], (value ? 1 : 0).ToString()); }
        }


        [Setting("FORTRESS.BUILD.SOLDIER"), BooleanValidation]
        public bool BuildFortressSoldier
        {
            get { return getSetting(_propertyKeyMap["BuildFortressSoldier"]) == "1"; }
            set { changeValue(_propertyKeyMap["BuildFortressSoldier"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.UPGRADE.MAGICAN"), BooleanValidation]
        public bool UpgradeFortressMagician
        {
            get { return getSetting(_propertyKeyMap["UpgradeFortressMagician"]) == "1"; }
            set { changeValue(_propertyKeyMap["UpgradeFortressMagician"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.UPGRADE.ARCHER"), BooleanValidation]
        public bool UpgradeFortressArcher
        {
            get { return getSetting(_propertyKeyMap["UpgradeFortressArcher"]) == "1"; }
            set { changeValue(_propertyKeyMap["UpgradeFortressArcher"], (value ? 1 : 0).ToString()); }
        }


        [Setting("FORTRESS.UPGRADE.SOLDIER"), BooleanValidation]
        public bool UpgradeFortressSoldier
        {
            get { return getSetting(_propertyKeyMap["UpgradeFortressSoldier"]) == "1"; }
            set { changeValue(_propertyKeyMap["UpgradeFortressSoldier"], (value ? 1 : 0).ToString()); }
        }


        [Setting("FORTRESS.BUILD.BUILDING"), BooleanValidation]
        public bool UpgradeFortressBuilding
        {
            get { return getSetting(_propertyKeyMap["UpgradeFortressBuilding"]) == "1"; }
            set { changeValue(_propertyKeyMap["UpgradeFortressBuilding"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.BUILD.PREFERGUILDBONUS"), BooleanValidation]
        public bool PreferBuildingGroupBonus
        {
            get { return getSetting(_propertyKeyMap["PreferBuildingGroupBonus"]) == "1"; }
            set { changeValue(_propertyKeyMap["PreferBuildingGroupBonus"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.BUILD.IGNOREUNITBUILDINGS"), BooleanValidation]
        public bool IgnoreUnitBuildings
        {
            get { return getSetting(_propertyKeyMap["IgnoreUnitBuildings"]) == "1"; }
            set { changeValue(_propertyKeyMap["IgnoreUnitBuildings"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.SEARCH.GEMS"), BooleanValidation]
        public bool FortressSearchGems
        {
            get { return getSetting(_propertyKeyMap["FortressSearchGems"]) == "1"; }
            set { changeValue(_propertyKeyMap["FortressSearchGems"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.SEARCH.GEMS.LONGGUARD"), BooleanValidation]
        public bool FortressSearchGemsLongGuard
        {
            get { return getSetting(_propertyKeyMap["FortressSearchGemsLongGuard"]) == "1"; }
            set { changeValue(_propertyKeyMap["FortressSearchGemsLongGuard"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.SEARCH.GEMS.SKIP"), BooleanValidation]
        public bool FortressSearchGemsEnableSkip
        {
            get { return getSetting(_propertyKeyMap["FortressSearchGemsEnableSkip"]) == "1"; }
            set { changeValue(_propertyKeyMap["FortressSearchGemsEnableSkip"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.SEARCH.GEMS.SKIP.TIME"), NumberValidation(0, (int)TimeSpan.MillisecondsPerDay, 0, 0)]
        public TimeSpan FortressSearchGemsSkipAtTime
        {
            // Uses the same whole-millisecond encoding as GatherFortressTime.
            get { return TimeSpan.FromMilliseconds(Convert.ToInt64(getSetting(_propertyKeyMap["FortressSearchGemsSkipAtTime"])), 0); }
            set { changeValue(_propertyKeyMap["FortressSearchGemsSkipAtTime"], value.TotalMilliseconds.ToString()); }
        }

        [Setting("FORTRESS.ATTACKS"), BooleanValidation]
        public bool FortressAttacks
        {
            get { return getSetting(_propertyKeyMap["FortressAttacks"]) == "1"; }
            set { changeValue(_propertyKeyMap["FortressAttacks"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.ATTACKS.TYPE"), EnumValidation(typeof(FortressAttackType), (int)FortressAttackType.Chest)]
        public FortressAttackType FortressAttackType
        {
            get { return Enum.Parse<FortressAttackType>(getSetting(_propertyKeyMap["FortressAttackType"])); }
            set { changeValue(_propertyKeyMap["FortressAttackType"], value.ToString()); }
        }

        public bool FortressAttacksMaxSoldiersNegativeModifier
        {
            // The sign of the stored maximum doubles as a flag: a negative number means the
            // negative modifier is on.
            get { return Math.Sign(FortressAttacksMaxSoldiers) == -1; }
            // Flips the sign only when it does not already match, e.g. -30 with false becomes 30.
            // A stored 0 has sign 0 and stays 0 either way.
            set { if (Math.Sign(FortressAttacksMaxSoldiers) != (value ? -1 : 1)) FortressAttacksMaxSoldiers *= -1; }
        }
        public int FortressAttacksMaxSoldiersAbsolute
        {
            // Reads the size without its sign, e.g. -45 gives 45.
            get { return Math.Abs(FortressAttacksMaxSoldiers); }
            // Keeps the current sign and replaces the size, e.g. stored -30 and a new size of 45
            // store -45. A stored 0 counts as positive.
            set { FortressAttacksMaxSoldiers = (FortressAttacksMaxSoldiers < 0 ? -1 : 1) * value; }
        }

        [Setting("FORTRESS.ATTACKS.MAX_SOLDIERS"), NumberValidation(-100, 100, 0, 100)]
        public int FortressAttacksMaxSoldiers
        {
            // Read by both derived properties above. Writing it directly changes both the size and
            // the negative-modifier flag.
            get { return int.Parse(getSetting(_propertyKeyMap["FortressAttacksMaxSoldiers"])); }
            set { changeValue(_propertyKeyMap["FortressAttacksMaxSoldiers"], value.ToString()); }
        }

        [Setting("FORTRESS.ATTACKS.MIN_SOLDIERS"), NumberValidation(0, 100)]
        public int FortressAttacksMinStartSoldiers
        {
            get { return int.Parse(getSetting(_propertyKeyMap["FortressAttacksMinStartSoldiers"])); }
            set { changeValue(_propertyKeyMap["FortressAttacksMinStartSoldiers"], value.ToString()); }
        }

        [Setting("FORTRESS.ATTACKS.LOOSING"), BooleanValidation]
        public bool FortressAttackLooseWith1Soldier
        {
            get { return getSetting(_propertyKeyMap["FortressAttackLooseWith1Soldier"]) == "1"; }
            set { changeValue(_propertyKeyMap["FortressAttackLooseWith1Soldier"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.ATTACKS.LOOSING.MIN_SOLDIERS"), NumberValidation(0, int.MaxValue)]
        public int FortressAttackLooseWith1SoldierMinSoldiers
        {
            get { return int.Parse(getSetting(_propertyKeyMap["FortressAttackLooseWith1SoldierMinSoldiers"])); }
            set { changeValue(_propertyKeyMap["FortressAttackLooseWith1SoldierMinSoldiers"], value.ToString()); }
        }

        [Setting("FORTRESS.ATTACKS.ONLYIFWORTH"), BooleanValidation]
        public bool FortressAttacksOnlyIfWorth
        {
            get { return getSetting(_propertyKeyMap["FortressAttacksOnlyIfWorth"]) == "1"; }
            set { changeValue(_propertyKeyMap["FortressAttacksOnlyIfWorth"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.ATTACKS.MINRES.ENABLE"), BooleanValidation]
        public bool FortressAttacksMinResourcesEnable
        {
            get { return getSetting(_propertyKeyMap["FortressAttacksMinResourcesEnable"]) == "1"; }
            set { changeValue(_propertyKeyMap["FortressAttacksMinResourcesEnable"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.ATTACKS.MINRES.WOOD"), NumberValidation(-100, 100, 0, 1)]
        public int FortressAttacksMinResourcesWood
        {
            // Negative values are valid here and parse like any int; the wood and stone minimums
            // are independent keys.
            get { return int.Parse(getSetting(_propertyKeyMap["FortressAttacksMinResourcesWood"])); }
            set { changeValue(_propertyKeyMap["FortressAttacksMinResourcesWood"], value.ToString()); }
        }

        [Setting("FORTRESS.ATTACKS.MINRES.STONE"), NumberValidation(-100, 100, 0, 1)]
        public int FortressAttacksMinResourcesStone
        {
            get { return int.Parse(getSetting(_propertyKeyMap["FortressAttacksMinResourcesStone"])); }
            set { changeValue(_propertyKeyMap["FortressAttacksMinResourcesStone"], value.ToString()); }
        }

        [Setting("FORTRESS.ATTACKS.MODIFIER"), NumberValidation(0, 100)]
        public int FortressAttackSoldierPercentModifier
        {
            get { return int.Parse(getSetting(_propertyKeyMap["FortressAttackSoldierPercentModifier"])); }
            set { changeValue(_propertyKeyMap["FortressAttackSoldierPercentModifier"], value.ToString()); }
        }

        [Setting("FORTRESS.ATTACKS.USECOMBATLOGREROLL"), BooleanValidation]
        public bool FortressAttackUseCombatlogForReroll
        {
            get { return getSetting(_propertyKeyMap["FortressAttackUseCombatlogForReroll"]) == "1"; }
            set { changeValue(_propertyKeyMap["FortressAttackUseCombatlogForReroll"], (value ? 1 : 0).ToString()); }
        }

        [Setting("FORTRESS.ATTACKS.ONLYATTACKHIGHER"), BooleanValidation]
        public bool FortressAttackOnlyAttackHigher
        {
            get { return getSetting(_propertyKeyMap["FortressAttackOnlyAttackHigher"]) == "1"; }
            set { changeValue(_propertyKeyMap["FortressAttackOnlyAttackHigher"], (value ? 1 : 0).ToString()); }
        }
        [Setting("FORTRESS.ATTACKS.ONLYATTACKHIGHER.MAXLOWERDIFF"), BooleanValidation]
        public bool FortressAttackMaxLowerDiffEnabled
        {
            get { return getSetting(_propertyKeyMap["FortressAttackMaxLowerDiffEnabled"]) == "1"; }
            set { changeValue(_propertyKeyMap["FortressAttackMaxLowerDiffEnabled"], (value ? 1 : 0).ToString()); }
        }
        [Setting("FORTRESS.ATTACKS.ONLYATTACKHIGHER.MAXLOWERDIFF.VALUE"), NumberValidation(0, 2, 0, 2)]
        public int FortressAttackMaxLowerDiff
        {
            get { return int.Parse(getSetting(_propertyKeyMap["FortressAttackMaxLowerDiff"])); }
            set { changeValue(_propertyKeyMap["FortressAttackMaxLowerDiff"], value.ToString()); }
        }

        public bool PetsFeed
        {
            // True whenever the stored mode text is anything other than None's name, so any
            // non-None mode means feeding is on.
            get { return getSetting(_propertyKeyMap["PetsFeedMode"]) != PetFeedMode.None.ToString(); }
            // Setting false writes None. Setting true does nothing, because the mode to use must
            // come from PetsFeedMode.
            set { if (!value) changeValue(_propertyKeyMap["PetsFeedMode"], PetFeedMode.None.ToString()); }
        }

        [Setting("PETS.FEED.MODE"), EnumValidation(typeof(PetFeedMode), (int)PetFeedMode.None)]
        public PetFeedMode PetsFeedMode
        {
            // Parsed case-sensitively, so the comparison in PetsFeed and this parse both rely on
            // the exact member name.
            get { return Enum.Parse<PetFeedMode>(getSetting(_propertyKeyMap["PetsFeedMode"])); }
            set { changeValue(_propertyKeyMap["PetsFeedMode"], value.ToString()); }
        }

        [Setting("PETS.FEED.IGNORE"), EnumValidation(typeof(ExcludeClass), (int)ExcludeClass.None, true)]
        public ExcludeClass PetsFeedIgnore
        {
            get { return Enum.Parse<ExcludeClass>(getSetting(_propertyKeyMap["PetsFeedIgnore"])); }
            set { changeValue(_propertyKeyMap["PetsFeedIgnore"], value.ToString()); }
        }

        [Setting("PETS.FEED.MAXAMOUNT.ENABLE"), BooleanValidation]
        public bool PetFeedMaxAmountEnable
        {
            get { return getSetting(_propertyKeyMap["PetFeedMaxAmountEnable"]) == "1"; }
            set { changeValue(_propertyKeyMap["PetFeedMaxAmountEnable"], (value ? 1 : 0).ToString()); }
        }

        [Setting("PETS.FEED.MAXAMOUNT"), NumberValidation(0, 150, 0, 1)]
        public int PetFeedMaxAmount
        {
            get { return int.Parse(getSetting(_propertyKeyMap["PetFeedMaxAmount"])); }
            set { changeValue(_propertyKeyMap["PetFeedMaxAmount"], value.ToString()); }
        }

        [Setting("PETS.USEEGGS"), BooleanValidation]
        public bool PetsUseEggs
        {
            get { return getSetting(_propertyKeyMap["PetsUseEggs"]) == "1"; }
            set { changeValue(_propertyKeyMap["PetsUseEggs"], (value ? 1 : 0).ToString()); }
        }

        [Setting("PETS.FEED.PRIORITY.SHADOW"), NumberValidation(0, 20, 0, [20, 17, 13, 2, 1, 19, 18, 16, 15, 14, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3], true, ',')]
        public List<int> PetFeedingPriorityListShadow
        {
            get
            {
                // A stored "1" while the feed mode is not PriorityList is replaced by the fixed
                // list below through the setter, then read again, so the replacement is saved on
                // first read.
                var prio = getSetting(_propertyKeyMap["PetFeedingPriorityListShadow"]);
                //Check for Compatibility
                if (PetsFeedMode != PetFeedMode.PriorityList && prio == "1")
                {
                    PetFeedingPriorityListShadow = new List<int>() { 20, 17, 13, 2, 1, 19, 18, 16, 15, 14, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3 };
                    prio = getSetting(_propertyKeyMap["PetFeedingPriorityListShadow"]);
                }
                // Empty entries are dropped, so an empty stored value gives an empty list. Each
                // remaining entry must parse as an int.
                return prio.Split([','], StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            }
            set
            {
                changeValue(_propertyKeyMap["PetFeedingPriorityListShadow"], string.Join(",", value));
            }
        }

        [Setting("PETS.FEED.PRIORITY.LIGHT"), NumberValidation(0, 20, 0, [20, 18, 12, 3, 2, 1, 19, 17, 16, 15, 14, 13, 11, 10, 9, 8, 7, 6, 5, 4], true, ',')]
        public List<int> PetFeedingPriorityListLight
        {
            get
            {
                // Same replacement rule as the shadow list, with this list's own fixed order.
                var prio = getSetting(_propertyKeyMap["PetFeedingPriorityListLight"]);
                //Check for Compatibility
                if (PetsFeedMode != PetFeedMode.PriorityList && prio == "1")
                {
                    PetFeedingPriorityListLight = new List<int>() { 20, 18, 12, 3, 2, 1, 19, 17, 16, 15, 14, 13, 11, 10, 9, 8, 7, 6, 5, 4 };
                    prio = getSetting(_propertyKeyMap["PetFeedingPriorityListLight"]);
                }
                return prio.Split([','], StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            }
            set
            {
                changeValue(_propertyKeyMap["PetFeedingPriorityListLight"], string.Join(",", value));
            }
        }

        [Setting("PETS.FEED.PRIORITY.EARTH"), NumberValidation(0, 20, 0, [20, 14, 3, 2, 1, 19, 18, 17, 16, 15, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4], true, ',')]
        public List<int> PetFeedingPriorityListEarth
        {
            get
            {
                // Same replacement of a stored "1" as the other element lists, using this list's
                // fixed order.
                var prio = getSetting(_propertyKeyMap["PetFeedingPriorityListEarth"]);
                //Check for Compatibility
                if (PetsFeedMode != PetFeedMode.PriorityList && prio == "1")
                {
                    PetFeedingPriorityListEarth = new List<int>() { 20, 14, 3, 2, 1, 19, 18, 17, 16, 15, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4 };
                    prio = getSetting(_propertyKeyMap["PetFeedingPriorityListEarth"]);
                }
                return prio.Split([','], StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            }
            set
            {
                changeValue(_propertyKeyMap["PetFeedingPriorityListEarth"], string.Join(",", value));
            }
        }

        [Setting("PETS.FEED.PRIORITY.FIRE"), NumberValidation(0, 20, 0, [20, 16, 11, 2, 1, 19, 18, 17, 15, 14, 13, 12, 10, 9, 8, 7, 6, 5, 4, 3], true, ',')]
        public List<int> PetFeedingPriorityListFire
        {
            get
            {
                // Same rule: a stored "1" outside PriorityList mode is replaced and saved before
                // parsing.
                var prio = getSetting(_propertyKeyMap["PetFeedingPriorityListFire"]);
                //Check for Compatibility
                if (PetsFeedMode != PetFeedMode.PriorityList && prio == "1")
                {
                    PetFeedingPriorityListFire = new List<int>() { 20, 16, 11, 2, 1, 19, 18, 17, 15, 14, 13, 12, 10, 9, 8, 7, 6, 5, 4, 3 };
                    prio = getSetting(_propertyKeyMap["PetFeedingPriorityListFire"]);
                }
                return prio.Split([','], StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            }
            set
            {
                changeValue(_propertyKeyMap["PetFeedingPriorityListFire"], string.Join(",", value));
            }
        }

        [Setting("PETS.FEED.PRIORITY.WATER"), NumberValidation(0, 20, 0, [20, 19, 16, 11, 3, 2, 1, 18, 17, 15, 14, 13, 12, 10, 9, 8, 7, 6, 5, 4], true, ',')]
        public List<int> PetFeedingPriorityListWater
        {
            get
            {
                // Same rule as the other four lists, with its own fixed order written through the
                // setter.
                var prio = getSetting(_propertyKeyMap["PetFeedingPriorityListWater"]);
                //Check for Compatibility
                if (PetsFeedMode != PetFeedMode.PriorityList && prio == "1")
                {
                    PetFeedingPriorityListWater = new List<int>() { 20, 19, 16, 11, 3, 2, 1, 18, 17, 15, 14, 13, 12, 10, 9, 8, 7, 6, 5, 4 };
                    prio = getSetting(_propertyKeyMap["PetFeedingPriorityListWater"]);
                }
                return prio.Split([','], StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            }
            set
            {
                changeValue(_propertyKeyMap["PetFeedingPriorityListWater"], string.Join(",", value));
            }
        }

        public string PetFeedingPriorityWater
        {
            // Raw comma-separated text of the water list key. Reading it skips the replacement of
            // a stored "1" that the list getter performs.
            get { return getSetting(_propertyKeyMap["PetFeedingPriorityListWater"]); }
            set { changeValue(_propertyKeyMap["PetFeedingPriorityListWater"], value); }
        }
        public string PetFeedingPriorityLight
        {
            // Raw text of the light list key, with no replacement and no parsing.
            get { return getSetting(_propertyKeyMap["PetFeedingPriorityListLight"]); }
            set { changeValue(_propertyKeyMap["PetFeedingPriorityListLight"], value); }
        }
        public string PetFeedingPriorityEarth
        {
            get { return getSetting(_propertyKeyMap["PetFeedingPriorityListEarth"]); }
            set { changeValue(_propertyKeyMap["PetFeedingPriorityListEarth"], value); }
        }
        public string PetFeedingPriorityShadow
        {
            // Raw text of the shadow list key, with no replacement and no parsing.
            get { return getSetting(_propertyKeyMap["PetFeedingPriorityListShadow"]); }
            set { changeValue(_propertyKeyMap["PetFeedingPriorityListShadow"], value); }
        }
        public string PetFeedingPriorityFire
        {
            get { return getSetting(_propertyKeyMap["PetFeedingPriorityListFire"]); }
            set { changeValue(_propertyKeyMap["PetFeedingPriorityListFire"], value); }
        }


        [Setting("PETS.DUNGEONS.ENABLE"), BooleanValidation]
        public bool PetDungeonsEnable
        {
            get { return getSetting(_propertyKeyMap["PetDungeonsEnable"]) == "1"; }
            set { changeValue(_propertyKeyMap["PetDungeonsEnable"], (value ? 1 : 0).ToString()); }
        }

        [Setting("PETS.ARENA.ENABLE"), BooleanValidation]
        public bool PetArenaEnable
        {
            get { return getSetting(_propertyKeyMap["PetArenaEnable"]) == "1"; }
            set { changeValue(_propertyKeyMap["PetArenaEnable"], (value ? 1 : 0).ToString()); }
        }

        /// <summary>
        /// Derived only: true whenever any underworld gather flag is set. It has no setter, so
        /// InitializeDefaults skips it.
        /// </summary>
        public bool EnableGatherUnderworld { get { return this.GatherUnderworldItems != UnderworldItemType.None; } }
        [Setting("UNDERWORLD.GATHER_ITEMS"), EnumValidation(typeof(UnderworldItemType), (int)UnderworldItemType.None, true)]
        public UnderworldItemType GatherUnderworldItems
        {
            get
            {
                // Each comma-separated part is parsed and OR-ed, so a stored "A,B" reads as A
                // combined with B. An empty stored value makes Enum.Parse throw.
                var data = getSetting(_propertyKeyMap["GatherUnderworldItems"]).Split(',');
                var result = UnderworldItemType.None;
                foreach (string s in data)
                    result |= Enum.Parse<UnderworldItemType>(s);

                return result;
            }
            set
            {
                // Writes the enum's own ToString form, which the getter's split and OR read back.
                changeValue(_propertyKeyMap["GatherUnderworldItems"], value.ToString());
            }
        }

        [Setting("UNDERWORLD.GATHERTIME"), TimeSpanValidation(0, (int)TimeSpan.MillisecondsPerDay, (int)TimeSpan.MillisecondsPerHour * 2)]
        public TimeSpan GatherUnderworldTime
        {
            // Read with TimeSpan.Parse, but the setter uses the hh\:mm\:ss format, which leaves
            // out days: 25 hours would be stored as "01:00:00".
            get { return TimeSpan.Parse(getSetting(_propertyKeyMap["GatherUnderworldTime"])); }
            set { changeValue(_propertyKeyMap["GatherUnderworldTime"], value.ToString(@"hh\:mm\:ss")); }
        }

        [Setting("UNDERWORLD.GATHERSTOP.FROM"), TimeSpanValidation(0, int.MaxValue, 0)]
        public TimeSpan UnderworldGatherStopFrom
        {
            // Written in the same day-less hh\:mm\:ss form as GatherUnderworldTime.
            get { return TimeSpan.Parse(getSetting(_propertyKeyMap["UnderworldGatherStopFrom"])); }
            set { changeValue(_propertyKeyMap["UnderworldGatherStopFrom"], value.ToString(@"hh\:mm\:ss")); }
        }

        [Setting("UNDERWORLD.GATHERSTOP.UNTIL"), TimeSpanValidation(0, int.MaxValue, 0)]
        public TimeSpan UnderworldGatherStopUntil
        {
            get { return TimeSpan.Parse(getSetting(_propertyKeyMap["UnderworldGatherStopUntil"])); }
            set { changeValue(_propertyKeyMap["UnderworldGatherStopUntil"], value.ToString(@"hh\:mm\:ss")); }
        }

        [Setting("UNDERWORLD.ATTACKS.CHARS"), TypeValidation(typeof(string), "", true, '/')]
        public string[] UnderworldAttackFavoriteChars
        {
            get
            {
                // An empty stored value returns an empty array, unlike ArenaFavoriteChars and the
                // other '/' lists, which return one empty name.
                var chars = getSetting(_propertyKeyMap["UnderworldAttackFavoriteChars"]).Split('/');
                if (chars?[0] == "")
                    return [];

                return chars;
            }
            set { changeValue(_propertyKeyMap["UnderworldAttackFavoriteChars"], value.ToString('/')); }
        }

        public string UnderworldAttackFavoriteCharsString
        {
            // Raw '/'-separated text of the same key; it returns an empty string where the array
            // getter returns an empty array.
            get { return getSetting(_propertyKeyMap["UnderworldAttackFavoriteChars"]); }
            set { changeValue(_propertyKeyMap["UnderworldAttackFavoriteChars"], value); }
        }

        [Setting("UNDERWORLD.BUILDORDER"), EnumValidation(typeof(BuildingOrder), (int)BuildingOrder.AsFilled)]
        public BuildingOrder UnderworldBuildingOrder
        {
            get { return Enum.Parse<BuildingOrder>(getSetting(_propertyKeyMap["UnderworldBuildingOrder"])); }
            set { changeValue(_propertyKeyMap["UnderworldBuildingOrder"], value.ToString()); }
        }

        [Setting("UNDERWORLD.BUILDINGORDERLIST"), EnumValidation(typeof(UnderworldBuildingType), (int)UnderworldBuildingType.None, true)]
        public List<LocalizedUnderworldBuildingType> UnderworldOrderPriority
        {
            get
            {
                // Each comma-separated name must be an UnderworldBuildingType member or Enum.Parse
                // throws. Duplicates and the "None" placeholder are kept.
                var names = getSetting(_propertyKeyMap["UnderworldOrderPriority"]).Split(',');
                var prios = new List<LocalizedUnderworldBuildingType>();
                foreach (var s in names)
                    prios.Add((LocalizedUnderworldBuildingType)Enum.Parse<UnderworldBuildingType>(s));

                return prios;
            }
            set
            {
                // An empty list is written as "None". The Aggregate also skips an empty first
                // part, so no leading comma is written after an empty name.
                changeValue(_propertyKeyMap["UnderworldOrderPriority"], value.Select(fbt => ((UnderworldBuildingType)fbt).ToString())
                    .DefaultIfEmpty(UnderworldBuildingType.None.ToString())
                    .Aggregate((current, next) => current != string.Empty ? current + "," + next : next));
            }
        }
        [Setting("UNDERWORLD.BUILDING.ENABLE"), BooleanValidation]
        public bool UpgradeUnderworldBuilding
        {
            get { return getSetting(_propertyKeyMap["UpgradeUnderworldBuilding"]) == "1"; }
            set { changeValue(_propertyKeyMap["UpgradeUnderworldBuilding"], (value ? 1 : 0).ToString()); }
        }

        [Setting("UNDERWORLD.BUILDING.IGNOREUNITBUILDINGS"), BooleanValidation]
        public bool IgnoreUnderworldUnitBuildings
        {
            get { return getSetting(_propertyKeyMap["IgnoreUnderworldUnitBuildings"]) == "1"; }
            set { changeValue(_propertyKeyMap["IgnoreUnderworldUnitBuildings"], (value ? 1 : 0).ToString()); }
        }

        public bool EnableUnderworldAttacks
        {
            // Derived from UnderworldAttacks: true for any mode other than None.
            get { return this.UnderworldAttacks != UnderworldAttackMode.None; }
            // Only switching off is stored, as None; setting true leaves the current mode as it
            // is.
            set { if (!value) this.UnderworldAttacks = UnderworldAttackMode.None; }
        }
        [Setting("UNDERWORLD.ATTACKS"), EnumValidation(typeof(UnderworldAttackMode), (int)UnderworldAttackMode.None)]
        public UnderworldAttackMode UnderworldAttacks
        {
            // ignoreCase lets the stored mode name match in any casing.
            get { return Enum.Parse<UnderworldAttackMode>(getSetting(_propertyKeyMap["UnderworldAttacks"]), ignoreCase: true); }
            set { changeValue(_propertyKeyMap["UnderworldAttacks"], value.ToString()); }
        }

        [Setting("UNDERWORLD.UPGRADE.KEEPER"), BooleanValidation]
        public bool UnderworldUpgradeKeeper
        {
            get { return getSetting(_propertyKeyMap["UnderworldUpgradeKeeper"]) == "1"; }
            set { changeValue(_propertyKeyMap["UnderworldUpgradeKeeper"], (value ? 1 : 0).ToString()); }
        }

        [Setting("UNDERWORLD.UPGRADE.KEEP_SOULS"), NumberValidation(0, long.MaxValue)]
        public long UnderworldUpgradeUnitsKeepSouls
        {
            // Stored as a long, so soul counts beyond the int range parse without overflow.
            get { return long.Parse(getSetting(_propertyKeyMap["UnderworldUpgradeUnitsKeepSouls"])); }
            set { changeValue(_propertyKeyMap["UnderworldUpgradeUnitsKeepSouls"], value.ToString()); }
        }

        [Setting("LOGINCOUNT"), NumberValidation(0, int.MaxValue, 0, 1), SensitiveUserData]
        public int LoginCount
        {
            // Stored as an int; every call site that changes it must write it back through this
            // setter to persist it.
            get { return int.Parse(getSetting(_propertyKeyMap["LoginCount"])); }
            set { changeValue(_propertyKeyMap["LoginCount"], value.ToString()); }
        }

        [Setting("CRYPKEY", false), TypeValidation(typeof(string), ""), SensitiveUserData]
        public string tempCryptoKey
        {
            // An empty stored key falls back to the global settings' key, so a block with no key
            // of its own shares the global one. The fallback value is not written here.
            get { return getSetting(_propertyKeyMap["tempCryptoKey"]) != "" ? getSetting(_propertyKeyMap["tempCryptoKey"]) : GlobalSettings.Settings.CryptoKey; }
            set { changeValue(_propertyKeyMap["tempCryptoKey"], value.ToString()); }
        }

        [Setting("CRYPID", false), TypeValidation(typeof(string), "0-00000000000000"), SensitiveUserData]
        public string tempCryptoID
        {
            // Returned exactly as stored, with no fallback, unlike tempCryptoKey.
            get { return getSetting(_propertyKeyMap["tempCryptoID"]); }
            set { changeValue(_propertyKeyMap["tempCryptoID"], value.ToString()); }
        }

        [Setting("IDLEGAME.ACTIVE"), BooleanValidation]
        public bool IdleGameActive
        {
            get { return getSetting(_propertyKeyMap["IdleGameActive"]) == "1"; }
            set { changeValue(_propertyKeyMap["IdleGameActive"], (value ? 1 : 0).ToString()); }
        }

        [Setting("IDLEGAME.BUILDING.ACTIVE"), BooleanValidation]
        public bool IdleGameBuildingActive
        {
            get { return getSetting(_propertyKeyMap["IdleGameBuildingActive"]) == "1"; }
            set { changeValue(_propertyKeyMap["IdleGameBuildingActive"], (value ? 1 : 0).ToString()); }
        }

        [Setting("IDLEGAME.BUILDING.TYPE"), EnumValidation(typeof(IdleGameStrategyType), (int)IdleGameStrategyType.TimeOptimal)]
        public IdleGameStrategyType IdleGameBuildStrategy
        {
            get { return Enum.Parse<IdleGameStrategyType>(getSetting(_propertyKeyMap["IdleGameBuildStrategy"])); }
            set { changeValue(_propertyKeyMap["IdleGameBuildStrategy"], value.ToString()); }
        }

        [Setting("IDLEGAME.SACRIFICE.ACTIVE"), BooleanValidation]
        public bool IdleGameSacrificeActive
        {
            get { return getSetting(_propertyKeyMap["IdleGameSacrificeActive"]) == "1"; }
            set { changeValue(_propertyKeyMap["IdleGameSacrificeActive"], (value ? 1 : 0).ToString()); }
        }

        [Setting("IDLEGAME.SACRFICE.TYPE"), EnumValidation(typeof(IdleGameSacrificeStrategy), (int)IdleGameSacrificeStrategy.SimpleIncreasing)]
        public IdleGameSacrificeStrategy IdleGameSacrificeStrategy
        {
            get { return Enum.Parse<IdleGameSacrificeStrategy>(getSetting(_propertyKeyMap["IdleGameSacrificeStrategy"])); }
            set { changeValue(_propertyKeyMap["IdleGameSacrificeStrategy"], value.ToString()); }
        }

        [Setting("IDLEGAME.SACRFICE.STATICAMOUNT"), NumberValidation(0, int.MaxValue, 0, 20)]
        public int IdleGameSacrificeStatic
        {
            get { return int.Parse(getSetting(_propertyKeyMap["IdleGameSacrificeStatic"])); }
            set { changeValue(_propertyKeyMap["IdleGameSacrificeStatic"], value.ToString()); }
        }

        [Setting("IDLEGAME.SACRFICE.INCREASING.AMOUNT"), NumberValidation(-99, 400)]
        public int IdleGameSacrificeIncreasing
        {
            // Negative values are valid and parse like any int.
            get { return int.Parse(getSetting(_propertyKeyMap["IdleGameSacrificeIncreasing"])); }
            set { changeValue(_propertyKeyMap["IdleGameSacrificeIncreasing"], value.ToString()); }
        }

        [Setting("IDLEGAME.SACRFICE.INCREASING.MINAMOUNT"), NumberValidation(1, 400, 0, 10)]
        public int IdleGameSacrificeIncreasingMin
        {
            get { return int.Parse(getSetting(_propertyKeyMap["IdleGameSacrificeIncreasingMin"])); }
            set { changeValue(_propertyKeyMap["IdleGameSacrificeIncreasingMin"], value.ToString()); }
        }

        [Setting("IDLEGAME.BUILDING.MAXBUILDING"), BooleanValidation(defaultValue: true)]
        [Obsolete("Deprecated due to downsides for bot and server")]
        public bool IdleGameBuildMaxOnly
        {
            get { return getSetting(_propertyKeyMap["IdleGameBuildMaxOnly"]) == "1"; }
            set { changeValue(_propertyKeyMap["IdleGameBuildMaxOnly"], (value ? 1 : 0).ToString()); }
        }

        [Setting("IDLEGAME.BUILDING.DELAY.MIN"), NumberValidation(0, 300, 0, 1)]
        public int IdleGameBuildingDelayMin
        {
            // The minimum and maximum building delays are separate keys, and nothing here keeps
            // the minimum at or below the maximum.
            get { return int.Parse(getSetting(_propertyKeyMap["IdleGameBuildingDelayMin"])); }
            set { changeValue(_propertyKeyMap["IdleGameBuildingDelayMin"], value.ToString()); }
        }

        [Setting("IDLEGAME.BUILDING.DELAY.MAX"), NumberValidation(0, 300, 0, 2)]
        public int IdleGameBuildingDelayMax
        {
            get { return int.Parse(getSetting(_propertyKeyMap["IdleGameBuildingDelayMax"])); }
            set { changeValue(_propertyKeyMap["IdleGameBuildingDelayMax"], value.ToString()); }
        }

        [Setting("IDLEGAME.BUILDING.MAXCOMMANDSPERCYCLE"), NumberValidation(1, 100, 0, 15)]
        public int IdleGameBuildingMaxCommands
        {
            get { return int.Parse(getSetting(_propertyKeyMap["IdleGameBuildingMaxCommands"])); }
            set { changeValue(_propertyKeyMap["IdleGameBuildingMaxCommands"], value.ToString()); }
        }

        [Setting("IDLEGAME.BUILDING.CUSTOMORDER"), RegExValidation(@"^((([1-9]|10):\d+,)*([1-9]|10):\d+)?$", "1:25,2:1,1:50")]
        public List<Tuple<IdleGameBuildingType, int>> IdleGameBuildCustomOrderList
        {
            get
            {
                // Expected form is comma-separated "type:count" pairs, e.g. "1:25,2:1,1:50" gives
                // the pairs (1,25), (2,1), (1,50). An empty value gives an empty list.
                string stored = getSetting(_propertyKeyMap["IdleGameBuildCustomOrderList"]);
                bool error = false;
                List<Tuple<IdleGameBuildingType, int>> list = new List<Tuple<IdleGameBuildingType, int>>();
                string[] entries = stored.Split([','], StringSplitOptions.RemoveEmptyEntries);
                foreach (string entry in entries)
                {
                    // One malformed entry rejects the whole list: the loop stops and null is
                    // returned instead of a partial list.
                    if (!entry.Contains(":"))
                    {
                        error = true;
                        break;
                    }

                    string[] parts = entry.Split(':');
                    // The type must be a number from 1 to 10 and the count at least 1, so "11:5",
                    // "0:5" or "3:x" all give null. Parts after a second colon are ignored.
                    if (!int.TryParse(parts[0], out var type) || !int.TryParse(parts[1], out var count) || type < 1 || count < 1 || type > 10)
                    {
                        error = true;
                        break;
                    }

                    list.Add(new Tuple<IdleGameBuildingType, int>((IdleGameBuildingType)type, count));
                }
                // Callers must handle null as well as an empty list: null means the stored text
                // was malformed.
                if (error)
                {
                    list = null;
                }
                return list;
            }
            set
            {
                // Null clears the stored value to an empty string, which the getter reads back as
                // an empty list, not null.
                if (value == null)
                {
                    changeValue(_propertyKeyMap["IdleGameBuildCustomOrderList"], "");
                    return;
                }

                List<string> entries = new List<string>();
                foreach (Tuple<IdleGameBuildingType, int> pair in value)
                {
                    // Each pair is written as the building type's integer, a colon and the count,
                    // joined with commas, which is the same format the getter parses.
                    entries.Add(((int)pair.Item1).ToString() + ":" + pair.Item2.ToString());
                }
                changeValue(_propertyKeyMap["IdleGameBuildCustomOrderList"], string.Join(",", entries));
            }
        }

        public string IdleGameCustomBuildOrder
        {
            // Raw view of the custom order text, with no format check on read or write.
            get { return getSetting(_propertyKeyMap["IdleGameBuildCustomOrderList"]); }
            set { changeValue(_propertyKeyMap["IdleGameBuildCustomOrderList"], value); }
        }

        [Setting("TAVERN.DICE_GAME.ACTIVE"), BooleanValidation]
        public bool DiceGameActive
        {
            get { return getSetting(_propertyKeyMap["DiceGameActive"]) == "1"; }
            set { changeValue(_propertyKeyMap["DiceGameActive"], (value ? 1 : 0).ToString()); }
        }

        [Setting("TAVERN.DICE_GAME.MAXHOURLGASS"), NumberValidation(0, 19)]
        public int DiceGameMaxHourGlassTry
        {
            get { return int.Parse(getSetting(_propertyKeyMap["DiceGameMaxHourGlassTry"])); }
            set { changeValue(_propertyKeyMap["DiceGameMaxHourGlassTry"], value.ToString()); }
        }

        [Setting("TAVERN.DICE_GAME.PRIORITY_LIST"), EnumValidation(typeof(DiceType), new int[]
        {
            (int)DiceType.ExperienceBonus,
            (int)DiceType.UnfinishedQuestTime,
            (int)DiceType.MushroomsPayout,
            (int)DiceType.HourGlass,
            (int)DiceType.MissingAttributes,
            (int)DiceType.InstantSkill,
            (int)DiceType.GoldPayout
        }, true)]
        public List<DiceGameDiceType> DiceGamePriority
        {
            get
            {
                // Each comma-separated name must be a DiceType member or Enum.Parse throws. Unlike
                // PreferPriority, the order is stored and returned as it is, with nothing reversed
                // or appended.
                var data = getSetting(_propertyKeyMap["DiceGamePriority"]).Split(',');
                var result = new List<DiceGameDiceType>();
                foreach (var place in data)
                    result.Add(new DiceGameDiceType(Enum.Parse<DiceType>(place)));

                return result;
            }
            set
            {
                List<DiceGameDiceType> prios = new List<DiceGameDiceType>(value);
                // The list must not be empty: Aggregate without a seed throws on an empty
                // sequence.
                changeValue(_propertyKeyMap["DiceGamePriority"], prios.Select(pm => pm.DiceType.ToString())
                    .Aggregate((current, next) => current + "," + next));
            }
        }

        [Setting("HELLEVATOR.ACTIVE"), BooleanValidation]
        public bool HellevatorActive
        {
            get { return getSetting(_propertyKeyMap["HellevatorActive"]) == "1"; }
            set { changeValue(_propertyKeyMap["HellevatorActive"], (value ? 1 : 0).ToString()); }
        }

        [Setting("HELLEVATOR.MINKEYCARDS"), NumberValidation(1, 15, 0, 5)]
        public int HellevatorMinKeyCardsAmount
        {
            get { return int.Parse(getSetting(_propertyKeyMap["HellevatorMinKeyCardsAmount"])); }
            set { changeValue(_propertyKeyMap["HellevatorMinKeyCardsAmount"], value.ToString()); }
        }

        public static ReadOnlyCollection<Settings> AllSettings
        {
            get
            {
                // A read-only wrapper over the shared list, so callers see later additions and
                // removals but cannot change the list themselves.
                return _settings.AsReadOnly();
            }
        }
        #endregion


        #region Konstruktor

        /// <summary>
        /// Klassenkonstruktor
        /// </summary>
        /// <param name="blockName">Name des Blocks</param>
        public Settings(string blockName, bool fromV3 = false) : base(blockName.ToUpper(), true, typeof(Settings).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            // Registered before the migrations run, so the instance is listed even if
            // upgradeInternal throws.
            _settings.Add(this);
            // Stored before upgradeInternal, which itself ignores it; only InitializeDefaults
            // reads the flag.
            _isImportFromV3 = fromV3;
            // The migrations compare against the global settings' version string, which must parse
            // as a System.Version or this call throws.
            upgradeInternal(new System.Version(GlobalSettings.Settings.Version));

            // The block's own version is stamped only after the migrations. The migrations never
            // read it, since they use the global version.
            Version = BaseProgram.GetFileVersion().ToString();
        }

        #endregion

        public int GetGemValueForBetterItemsCheck()
        {
            // Finds the running account for this block by its block name, ignoring case; only the
            // Automatic case uses it.
            var acc = Bot.CurrentBot.ThreadSafeAccounts.FirstOrDefault(a => string.Equals(a.Settings.Block, _blockname, StringComparison.OrdinalIgnoreCase));

            switch (GemValueForBetterItemEnabled)
            {
                case GemValueForBetterItemState.Automatic:
                    // Without a running account, the automatic value is 0.
                    if(acc == null)
                        return 0;

                    // Accounts below level 25 always get 0.
                    if (acc.Level < 25)
                        return 0;

                    // The null-conditional makes a missing fortress compare as null, and a
                    // comparison with null is false, so accounts without a fortress return 0 just
                    // like those whose gem mine is at level 0.
                    if (!(acc.Fortress?.Buildings[FortressBuildingType.GemMine].Level > 0))
                        return 0;

                    // A positive cached average for this server address and account name is
                    // returned at once, without scanning items.
                    var gemLevel = ISqliteDao.Instance.GetAverageGemLevel(acc.Server.Url, acc.Name);

                    if (gemLevel > 0)
                        return gemLevel;

                    IEnumerable<Gem> gems;
                    // Gems come from socketed equipped items, the companions' socketed items,
                    // socketed items in the bag and loose gems in the bag.
                    gems = acc.getItems().Where(i => i.HasSocket && i.Gem != null).Select(i => i.Gem);
                    // Companion items are added only when the warrior companion exists; all three
                    // companions are then walked.
                    if (acc.CompanionWarrior != null)
                        foreach (var companion in new Companion?[] { acc.CompanionWarrior, acc.CompanionMage, acc.CompanionScout })
                            gems = gems.Concat(companion.getItems().Where(i => i.HasSocket && i.Gem != null).Select(i => i.Gem));

                    gems = gems.Concat(acc.Bag.GetItems<Item>(i => i.HasSocket && i.Gem != null).Select(a => a.Item.Gem));
                    gems = gems.Concat(acc.Bag.GetItems<Gem>().Select(a => a.Item));

                    // A gem of GemType.All has its value divided by 0.6 before averaging, so 60
                    // counts as 100. With two other gems of 100 and 120, the average of 106.67 is
                    // cut to 106.
                    var gemValues = gems
                        .Select(g => g.GemType == GemType.All ? g.Value / 0.6 : g.Value).ToList();
                    // No gems at all gives 0 before Average is called, since Average throws on an
                    // empty sequence.
                    if (gemValues.Count == 0)
                        return 0;

                    gemLevel = (int)gemValues.Average();
                    // An average that truncates to 0 is returned without being cached.
                    if (gemLevel == 0)
                        return 0;

                    // Only a positive average is cached, together with the current gem mine level,
                    // so the next call returns it early from GetAverageGemLevel.
                    ISqliteDao.Instance.UpdateAverageGemLevel(acc.Server.Url, acc, gemLevel, acc.Fortress.Buildings[FortressBuildingType.GemMine].Level);

                    return gemLevel;
                case GemValueForBetterItemState.Manual:
                    // Manual returns the stored number as it is, with none of the account checks.
                    return GemValueForBetterItemsCheck;
            }

            // Any other state reads as 0.
            return 0;
        }

        public string getSetting(string name)
        {
            // Every typed property reads through here, so all values come from this instance's own
            // block.
            return GetValue(_blockname, name);
        }

        private void changeValue(string key, string newValue)
        {
            // Every typed setter writes through here into this block. Saving to disk is separate,
            // through Save.
            changeValue(_blockname, key, newValue);
        }

        private void upgradeInternal(Version oldVersion)
        {
            if (oldVersion < new Version("4.4.0.0"))
            {
                IniFile.Instance.SetKeyValue(_blockname, "ARENA.ATTACK_SUGGESTIONS", getSetting(_propertyKeyMap["CompatibilityArena"]) == "1" ? "1" : "0");
                IniFile.Instance.SetKeyValue(_blockname, "ARENA", getSetting(_propertyKeyMap["CompatibilityArena"]) == "0" ? "0" : "1");
            }
            if (oldVersion < new Version("4.4.1.0") && IniFile.Instance.GetKeyValue(_blockname, "ARENA.ATTACK_SUGGESTIONS") == "1")
                IniFile.Instance.SetKeyValue(_blockname, "ARENA.ATTACK_MODE", "1");

            // Copies the older delete-only-after-win key into its newer key; the older key is left
            // in place.
            if (oldVersion < new Version("5.0.0.0") && IniFile.Instance.GetKeyValue(_blockname, "ARENA.ATTACK_SUGGESTIONS.DELETEONLYAFTERWIN") == "1")
                this.ArenaDeleteSuggestedOnlyAfterWin = true;

            if (oldVersion < new Version("5.4.1.1"))
            {
                // An old skip flag turns on both quest skipping and skipping with mushrooms.
                if (IniFile.Instance.GetKeyValue(_blockname, "TAVERN.SKIP_QUEST") == "1")
                {
                    this.SkipQuests = true;
                    this.SkipQuestsWithMush = true;
                }

                // A parsable old minutes value is copied first. If TryParse fails, minutes stays
                // 0.
                if (int.TryParse(IniFile.Instance.GetKeyValue(_blockname, "TAVERN.HOURGLASS.MINUTES"), out var minutes))
                    this.SkipQuestsWithGlassMinutes = minutes;

                // The old hourglass flag turns on quest skipping with hourglasses.
                if (IniFile.Instance.GetKeyValue(_blockname, "TAVERN.USE_HOURGLASS") == "1")
                {
                    this.SkipQuests = true;
                    this.SkipQuestsWithGlass = true;
                }

                // The minutes are written again when they are non-zero or when the hourglass flag
                // is on. So the flag on with an unparsable old minutes key stores 0.
                if (minutes != 0 || IniFile.Instance.GetKeyValue(_blockname, "TAVERN.USE_HOURGLASS") == "1")
                {
                    this.SkipQuestsWithGlassMinutes = minutes;
                }
            }

            if (oldVersion < new Version("5.4.4.0"))
            {
                // Starts from the current ignore list, so entries already present are kept and the
                // additions below can repeat them.
                var ign = this.DungeonIgnoreList;

                // Each older per-dungeon flag that is not "1", including a missing one, adds that
                // dungeon to the ignore list.
                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.TWISTER") != "1")
                    ign.Add(DungeonType.Twister);

                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.OSTEROS") != "1")
                    ign.Add(DungeonType.Osteros);

                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.SHADOWACT.OSTEROS") != "1")
                    ign.Add(DungeonType.Shadow_Osteros);

                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.SCHOOL_OF_MAGIC") != "1")
                    ign.Add(DungeonType.Time_Honored_School_of_Magic);

                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.SHADOWACT.SCHOOL_OF_MAGIC") != "1")
                    ign.Add(DungeonType.Shadow_Time_Honored_School_of_Magic);

                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.HEMORRIDOR") != "1")
                    ign.Add(DungeonType.Hemorridor);

                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.SHADOWACT.HEMORRIDOR") != "1")
                    ign.Add(DungeonType.Shadow_Hemorridor);

                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.LOOPOFTUBES") != "1")
                    ign.Add(DungeonType.Continuous_Loop_of_Idols);

                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.SHADOWACT.NORDIC") != "1")
                    ign.Add(DungeonType.Nordic);

                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.SHADOWACT.SHADOW_NORDIC") != "1")
                    ign.Add(DungeonType.Shadow_Nordic);

                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.OLYMPUS") != "1")
                    ign.Add(DungeonType.Mount_Olympus);

                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.SHADOWACT.OLYMPUS") != "1")
                    ign.Add(DungeonType.Shadow_Mount_Olympus);

                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.TAVERNOFTHEDARKDOPPELGANGERS") != "1")
                    ign.Add(DungeonType.Tavern_of_the_Dark_Doppelgangers);

                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.SHADOWACT.TAVERNOFTHEDARKDOPPELGANGERS") != "1")
                    ign.Add(DungeonType.Shadow_Tavern_of_the_Dark_Doppelgangers);

                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.TOWER") != "1")
                    ign.Add(DungeonType.Tower);

                // With the shadow-act flag not "1", every dungeon type whose side is Shadow,
                // except Twister, is added as well.
                if (IniFile.Instance.GetKeyValue(_blockname, "DUNGEON.SHADOWACT") != "1")
                    foreach (var type in Enum.GetValues<DungeonType>())
                        if (DungeonTypeInformationProvider.GetSideTypeFromDungeonType(type) == DungeonSideType.Shadow && type != DungeonType.Twister)
                            ign.Add(type);

                // Written once through the setter, which joins the collected names with commas.
                DungeonIgnoreList = ign;
            }

            // Runs whether or not any migration applied, asking the INI file to save all sections.
            Save();
        }

        /// <summary>
        /// Method to initialize default values from property attributes
        /// </summary>
        public void InitializeDefaults()
        {
            // Imported blocks keep their values as read; no property is rewritten.
            if (this.IsImportfromV3)
                return;

            // Type.GetProperties returns public properties only, so the protected compatibility
            // properties are skipped, and the order is not guaranteed. A getter that throws stops
            // the loop and leaves the remaining properties unwritten.
            foreach (var property in typeof(Settings).GetProperties())
            {
                // Skips read-only properties and the indexer, whose getter takes a key parameter
                // and so fails the parameter count check.
                if (!property.CanWrite || property.GetGetMethod().GetParameters().Length != 0)
                    continue;

                // Each getter's result is written back through its setter, which stores parsed
                // defaults, migrated values and derived values such as ArenaMode in the setter's
                // format. Setters with side effects run too: the guild raid setters start or stop
                // timers, and setters that check other properties, such as
                // SellIgnoreOnlyBlackGems, see whatever state is stored at that moment.
                property.GetSetMethod().Invoke(this, new[] { property.GetGetMethod().Invoke(this, Array.Empty<object>()) });
            }
        }

        public static void Save()
        {
            // Static, so it saves every section of the shared INI file, not just this block.
            IniFile.Instance.RequestSave();
        }

        public void delete()
        {
            // After removal the instance no longer shows up in AllSettings, though other
            // references to it still exist.
            _settings.Remove(this);
            // Removes this block's whole section from the INI data. delete itself does not call
            // Save.
            IniFile.Instance.RemoveSection(_blockname);
        }

        /// <summary>
        /// Takes a raw stored key, not a property name, so it skips _propertyKeyMap and all
        /// parsing; values are written exactly as given.
        /// </summary>
        public override string this[string key] { get => getSetting(key); set => changeValue(key, value); }

        public List<int> GetPetFeedingPriority(PetClass type)
        {
            // Each element goes through its list getter, so a stored "1" outside PriorityList mode
            // is replaced and saved here too.
            switch (type)
            {
                case PetClass.Shadow:
                    return PetFeedingPriorityListShadow;
                case PetClass.Water:
                    return PetFeedingPriorityListWater;
                case PetClass.Light:
                    return PetFeedingPriorityListLight;
                case PetClass.Fire:
                    return PetFeedingPriorityListFire;
                case PetClass.Earth:
                    return PetFeedingPriorityListEarth;
            }

            // Any PetClass not listed above gets a new empty list instead of an exception.
            return new List<int>();
        }
    }
}
