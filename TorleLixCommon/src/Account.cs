/*
 * One game character the bot plays: its ini section (Settings), its log, its server, the state
 * objects the game shows (bag, shops, smith, fortress, tavern, guild, pets, dungeons, mails, mini
 * games), the character's values and the taskers that work on them. This part holds the state and
 * the character's own rules (gold reserve, potion and pet bonuses, skilling, guild donations);
 * Account.Protocol.cs holds the connection, the main loop and the reading of the server's answers.
 * Two accounts are equal only when they are the same object.
 */
using System.Runtime.CompilerServices;

namespace TorleLix.Common;

public partial class Account : Player
{
    #region Answer parts and save-list offsets
    // Parts of the server's answers that carry the character's state; Account applies them on every
    // answer (Account.Protocol.cs, ApplyState). Lists are values separated by '/', read with
    // SFTools.MakeList; item records are Item.PARSE_LEN (19) numbers each (Item.parseItem).
    //   sessionid        session id (login answer; later answers may renew it)
    //   servertime       server clock, unix seconds
    //   ownplayersave    the save list, offsets below; the fortress block is read by Fortress.update
    //   owngroupsave     own guild: id/name/next attack/attacked id/attacked name/next defense/
    //                    attacking id/attacking name/raid (1)/GuildRaidType/hydra pet id/portal
    //                    stages won (Guild.UpdateGroup)
    //   owngroupmembers  member save lists ("otherplayer" offsets) joined by ';' (Guild.UpdateMembers)
    //   owngroupchat     chat lines joined by ';', each time/sender/text (Guild.UpdateChat)
    //   tavern           max beer/happy hour (1)/adventure setting (0 quests, 1 expeditions)
    //   quests           three quests joined by ';' (empty = none): duration seconds/silver/
    //                    experience/QuestLocation/red (1)/album monster (1)/item record
    //   expeditions      offered expeditions joined by ';': target thing/ALU seconds/location 1/location 2
    //   expedition       running expedition (empty = none): target/collected/needed/floor/stage
    //                    (1 encounter, 2 reward, 3 boss, 4 waiting, 5 finished)/busy until/things
    //                    joined by ','/encounters thing,heroism,.../reward codes joined by ','
    //   underworld       unlocked (1)/expanding building/expansion end/store time/gold pit level/
    //                    gold in store/gold store size/gold per hour (Underworld.Update)
    //   idlegame         money/runes/available runes, then per building Seat..Toilet: level/income
    //                    per second/next level gain/price 1/10/25/100 (IdleGameBuildings.Update)
    //   backpack         bag: 19 numbers per slot and a trailing '/' (Bag.Update)
    //   charmstore       magic shop: 6 item records (Shop.UpdateShopData)
    //   weaponstore      weapon shop: 6 item records
    //   fortressprice    building prices (Fortress.UpdateBuildingPrices)
    //   unitprice        unit prices (Fortress.UpdateUnitPrice)
    //   unitupgradeprice unit upgrade prices (Fortress.UpdateUnitUpgradePrice)
    //   unitlevel        unit levels (Fortress.UpdateUnitLevels)
    //   groupbonusprice  group bonus price (Fortress.UpdateGroupBonusPrices)
    //   ownpets          pet record, 255 numbers (PetCollection.updateOwnPets)
    //   petstats         one pet's stats (PetCollection.updatePetStats)
    //   fruits           fruits per element: Shadow/Light/Earth/Fire/Water
    //   messagelist, combatloglist, pendingrewards   mail lists (MailBox.updateMessageList,
    //                    updateCombatLog, updateRewardMails)
    //   dicestatus       the five dice (DiceGame.update)
    //   dungeonprogresslight, dungeonprogressshadow  progress per dungeon game id, -1 locked
    //   smith            dismantles left/last spend (time) (Blacksmith.update)
    //   scrapbook        scrapbook record, base64 (Album)
    //   unlockfeature    features to unlock: pairs UnlockableFeatureType number/sub type
    //   companions       warrior, mage, scout; each level/min damage/max damage/10 item records
    //   manequin         second equipment set: 10 item records (empty value: none)
    //
    // The save list ("ownplayersave", and "otherplayer" for a looked-up character, which Response
    // reads): numbers are whole numbers, times are server unix seconds (0 = none), texts are
    // $-escaped, enum values are the enum's numbers. A list too short for a field leaves that
    // field unchanged.
    //
    // Character block (own and other characters):
    internal const int SaveName = 1;              // name (text)
    internal const int SaveGuildName = 2;         // guild name (text, empty = no guild)
    internal const int SaveLevel = 3;
    internal const int SaveExperience = 4;
    internal const int SaveHonor = 5;
    internal const int SaveClass = 6;             // ClassType
    internal const int SaveBaseAttributes = 7;    // 7-11 bought attributes: Str, Dex, Int, Con, Luck
    internal const int SaveArmor = 12;
    internal const int SavePortalLife = 13;       // guild portal life bonus, percent
    internal const int SavePortalDamage = 14;     // demon portal damage bonus, percent
    internal const int SaveMirror = 15;           // 1 = mirror complete
    internal const int SavePetBonus = 16;         // 16-20 pet bonus percent: Str, Dex, Int, Con, Luck
    internal const int SaveEquipment = 30;        // 30-219 worn items, 10 records of Item.PARSE_LEN (19)
    internal const int EquipmentSlots = 10;
    internal const int SavePotions = 220;         // 220-276 potion slots 1-3, records of 19 (empty = zeros)
    // Own character only:
    internal const int SaveSilver = 300;          // gold in hundredths
    internal const int SaveMushrooms = 301;
    internal const int SaveHourglasses = 302;
    internal const int SaveThirst = 303;          // adventure time (ALU) left, seconds (6000 = full)
    internal const int SaveBeerDrunk = 304;
    internal const int SaveArenaFights = 305;     // arena fights counted today
    internal const int SaveAction = 306;          // ActionType
    internal const int SaveBusyUntil = 307;       // end of the current action (time)
    internal const int SaveGuildSignUp = 308;     // GuildPlayer.AttackState
    internal const int SaveGuildJoined = 309;     // time of joining the guild
    internal const int SavePortalFought = 310;    // 1 = guild portal fought today
    internal const int SaveHydraFightsLeft = 311;
    internal const int SaveHydraNextFree = 312;   // time
    internal const int SaveMount = 313;           // Mount, 0 = none
    internal const int SaveMountEnd = 314;        // time
    internal const int SaveDungeonTimer = 315;    // next free dungeon fight (time)
    internal const int SaveEvent = 316;           // Event flags
    internal const int SaveSubEvent = 317;        // SubEvent flags
    internal const int SaveArenaNextFree = 318;   // next free arena fight (time)
    internal const int SaveArenaEnemies = 319;    // 319-321 offered arena opponents (ids, 0 = empty)
    internal const int SaveDiceGamesLeft = 322;
    internal const int SaveDiceNextFree = 323;    // time
    internal const int SaveAttributePrices = 324; // 324-328 price of the next point, hundredths: Str, Dex, Int, Con, Luck
    internal const int SaveGuildTreasure = 329;   // own treasure donation level
    internal const int SaveGuildInstructor = 330; // own instructor (master) donation level
    internal const int SaveGuildTreasurePrice = 331;    // hundredths
    internal const int SaveGuildInstructorPrice = 332;  // hundredths
    internal const int SaveFortressSaved = 333;   // 333-335 wood, stone, experience in the fortress saves
    internal const int SaveAlbum = 336;           // 1 = scrapbook owned
    internal const int SaveTowerProgress = 337;   // floors done, -1 = locked
    internal const int SavePortalProgress = 338;  // demon portal fights won, -1 = locked
    internal const int SavePortalDay = 339;       // day of year of the last portal fight, -1 = unknown
    internal const int SaveWitchItemType = 340;   // ItemType the witch collects
    // Other characters only (fortress attack):
    internal const int SaveSoldierAdvice = 400;
    internal const int SavePossibleWood = 401;
    internal const int SavePossibleStone = 402;
    internal const int SavePossibleSilver = 403;
    // Fortress block, read by Fortress.update for the own character (523-598):
    internal const int SaveFortressBuildings = 523;     // level of building type t at 523 + t
    internal const int SaveFortressSoldiersMages = 547; // soldiers (low 16 bits), mages (high 16 bits)
    internal const int SaveFortressArchers = 548;       // archers (low 16 bits)
    internal const int SaveFortressGroupBonus = 598;
    #endregion

    /// <param name="settings">The account's ini section.</param>
    /// <param name="existing">True when the section was read from the ini file; a new section
    /// gets every default written first.</param>
    public Account(Settings settings, bool existing) : base(Server.FromAddress(settings.Address))
    {
        Settings = settings;
        if (!existing)
        {
            settings.InitializeDefaults();
        }

        Log = new Log(settings.Block, settings.Notify);
        Name = settings.User;

        Fortress = new Fortress(this);
        Bag = new Bag(this);
        CharmStore = new CharmStore(this, []);
        WeaponStore = new WeaponStore(this, []);
        DungeonCollection = new DungeonCollection(this);
        DiceGame = new DiceGame(this);
        Mailbox = new MailBox(this);
        Tavern = new Tavern(this);
        Underworld = new Underworld(this);
        IdleGameBuildings = new IdleGameBuildings(this);
        Album = new Album();
        SkillTool = new SkillTool(this);

        // The smith and the taskers keep per-character data in the database under the server
        // address and the name, so an account without a server gets neither (Bot skips it).
        if (Server != null)
        {
            Blacksmith = new Blacksmith(this);
            Taskers = new AccountTaskers(this);
        }
    }

    public Settings Settings { get; }

    public Log Log { get; }

    /// <summary>
    /// Character name and server, as shown in thread names, mails and progress reports.
    /// </summary>
    public string Identifier => $"{Name}@{Settings.Address}";

    public AccountTaskers Taskers { get; }

    public AccountTimers? AccountTimers { get; private set; }

    public int SavingsCount => Taskers.MoneySaver.SavingsCount;

    public override string ToString() => Identifier;

    public override bool Equals(object? obj) => ReferenceEquals(this, obj);

    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

    /// <summary>
    /// Raises PropertyChanged for the name when the value changes.
    /// </summary>
    private void Set<T>(ref T field, T value, [CallerMemberName] string name = "")
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        NotifyPropertyChanged(name);
    }

    #region Game state objects

    public Bag Bag { get; }
    public CharmStore CharmStore { get; }
    public WeaponStore WeaponStore { get; }

    /// <summary>
    /// Null for an account without a server.
    /// </summary>
    public Blacksmith? Blacksmith { get; }

    public Fortress Fortress { get; }
    public Underworld Underworld { get; }
    public Tavern Tavern { get; }
    public DungeonCollection DungeonCollection { get; }
    public DiceGame DiceGame { get; }
    public IdleGameBuildings IdleGameBuildings { get; }
    public MailBox Mailbox { get; }
    public Album Album { get; }
    public SkillTool SkillTool { get; }

    private Guild? _guild;

    /// <summary>
    /// Null while the character is in no guild.
    /// </summary>
    public Guild? Guild
    {
        get => _guild;
        private set => Set(ref _guild, value);
    }

    /// <summary>
    /// Null until the first pet data has arrived.
    /// </summary>
    public PetCollection? PetCollection { get; private set; }

    /// <summary>
    /// Pet bonus factor per element (index = element value - 1), written by PetCollection. Null
    /// until the pet data has arrived.
    /// </summary>
    public double[]? PetFactors { get; set; }

    /// <summary>
    /// Null until the tower data has arrived.
    /// </summary>
    public Companion? CompanionWarrior { get; private set; }
    public Companion? CompanionMage { get; private set; }
    public Companion? CompanionScout { get; private set; }

    /// <summary>
    /// The second equipment set (mannequin); null when the character has none.
    /// </summary>
    public Equipment? Manequin { get; private set; }

    /// <summary>
    /// Features the character may unlock now (scrapbook, pet nest, hatched pets).
    /// </summary>
    public List<UnlockableFeature> UnlockableFeatures { get; private set; } = [];

    #endregion

    #region Character values

    private double _gold;
    public double Gold { get => _gold; private set => Set(ref _gold, value); }

    /// <summary>
    /// Gold that may be spent: the gold above the reserve (MinGold). Negative below the reserve.
    /// </summary>
    public double EffectiveGold => Gold - Settings.MinGold;

    private int _mushrooms;
    public int Mushrooms { get => _mushrooms; private set => Set(ref _mushrooms, value); }

    public int QuickSandGlassAmount { get; private set; }

    /// <summary>
    /// Adventure time left in minutes; 100 is a full day.
    /// </summary>
    public double ALU { get; private set; }

    public int UsedBeer { get; private set; }

    private long _experience;
    public long Experience { get => _experience; private set => Set(ref _experience, value); }

    private long _honor;
    public long Honor { get => _honor; private set => Set(ref _honor, value); }

    /// <summary>
    /// Arena fights counted today; 10 or more means the daily ten are done.
    /// </summary>
    public int ArenaXP { get; private set; }

    public int GuildRemainingPetBattles { get; private set; }
    public DateTime GuildNextFreePetBattle { get; private set; }
    public Mount? Mount { get; private set; }
    public DateTime MountEnd { get; private set; }

    /// <summary>
    /// Ids of the arena opponents on offer; 0 marks an empty place.
    /// </summary>
    public long[] NextBattleEnemies { get; private set; } = [];

    public Event Event { get; private set; }
    public SubEvent SubEvent { get; private set; }

    private ActionType _currentAction;
    public ActionType CurrentAction { get => _currentAction; private set => Set(ref _currentAction, value); }

    private DateTime _busyUntil;
    public DateTime BusyUntil { get => _busyUntil; private set => Set(ref _busyUntil, value); }

    /// <summary>
    /// Hours of the city guard shift last started by the bot.
    /// </summary>
    public int WorkHours { get; set; }

    public GuildPlayer.AttackState AttackStatus { get; private set; }
    public DateTime JoinedGuild { get; private set; }

    /// <summary>
    /// True once the guild portal was fought today; the guild tasker sets it after a fight.
    /// </summary>
    public bool PortalFought { get; set; }

    /// <summary>
    /// No dungeon is entered before this time (set after a full bag).
    /// </summary>
    public DateTime DungeonBlocked { get; set; }

    public DateTime DungeonTimer { get; private set; }

    /// <summary>
    /// True once the first full character data has been read.
    /// </summary>
    public bool Initialised { get; private set; }

    /// <summary>
    /// Prices of the next attribute point in hundredths of gold, by attribute.
    /// </summary>
    private readonly Dictionary<Skilltype, long> _attributePrices = new();

    private int _guildTreasureLevel;
    private int _guildInstructorLevel;
    private long _guildTreasurePrice;
    private long _guildInstructorPrice;

    #endregion

    #region Display values (bound by name)

    public string SoldierCountString => UnitCountString(FortressUnitType.Soldier);
    public string MageCountString => UnitCountString(FortressUnitType.Magicians);
    public string ArcherCountString => UnitCountString(FortressUnitType.Archer);

    private string UnitCountString(FortressUnitType type) =>
        Fortress.Units[type] is { } unit ? $"{unit.Count}/{unit.MaxCount}" : "";

    /// <summary>
    /// End of the running fortress expansion.
    /// </summary>
    public DateTime FortressBusyUntil => Fortress.ExpandFinish;

    public long FortressRessourcesStone => (long)Fortress.Resources[FortressItemType.Stone].CurrentInStore;

    /// <summary>
    /// Demon portal fights won.
    /// </summary>
    public int DemonPortal => DungeonCollection[DungeonType.Portal]?.Progress ?? 0;

    #endregion

    #region Fighter values

    /// <summary>
    /// Attributes map to the pet elements in the order of the pet data (Str Shadow, Dex Light,
    /// Int Earth, Con Fire, Luck Water); before the pet data arrives the save list's percentages
    /// are used.
    /// </summary>
    public override double getPetBonus(Skilltype type)
    {
        var factors = PetFactors;
        var index = Array.IndexOf(AttributeOrder, type);
        return factors != null && index >= 0 && index < factors.Length ? factors[index] : base.getPetBonus(type);
    }

    public double getPotionBonus(PotionType type) => PotionFactor(type);

    /// <summary>
    /// The character's boni for the simulator: potion factors and pet factors.
    /// </summary>
    public (DSkillJar highestSkills, DSkillJar wearSkill) getSkillBoni() =>
        (getPotionBonus(), new DSkillJar(getPetBonus(Skilltype.Strength), getPetBonus(Skilltype.Dexterity),
            getPetBonus(Skilltype.Intelligence), getPetBonus(Skilltype.Endurance), getPetBonus(Skilltype.Luck)));

    /// <summary>
    /// The slot (1-3) holding a potion of the type and that potion, or (0, null).
    /// </summary>
    public (int slot, Potion? potion) HasPotionEquipped(PotionType type)
    {
        if (Potion1?.PotionType == type) return (1, Potion1);
        if (Potion2?.PotionType == type) return (2, Potion2);
        if (Potion3?.PotionType == type) return (3, Potion3);
        return (0, null);
    }

    /// <summary>
    /// Takes the attribute points the pets give and keeps them with the character's attributes.
    /// </summary>
    public void updatePetSkills(Skills skills)
    {
        var own = Skills?.getBaseSkills() ?? AttributeOrder.ToDictionary(t => t, _ => 0L);
        var pet = skills.getTotalSkills();
        Skills = new Skills(new SkillJar(own[Skilltype.Strength], own[Skilltype.Dexterity], own[Skilltype.Intelligence],
                own[Skilltype.Endurance], own[Skilltype.Luck]), default,
            pet[Skilltype.Strength], pet[Skilltype.Dexterity], pet[Skilltype.Intelligence], pet[Skilltype.Endurance], pet[Skilltype.Luck]);
    }

    /// <summary>
    /// The current monsters of the open dungeons, as opponents for item checks.
    /// </summary>
    public override IFighter[] SimulatorEnemies =>
        DungeonCollection.Dungeons.Values.Where(d => d.IsOpen).Select(d => d.CurrentMonster).OfType<IFighter>().ToArray();

    #endregion

    #region Spending

    /// <summary>
    /// Price in hundredths of gold of the next point of an attribute; 0 while unknown.
    /// </summary>
    internal long AttributePrice(Skilltype type) => _attributePrices.GetValueOrDefault(type);

    /// <summary>
    /// Donates to the guild treasure and instructor, as far as enabled, up to the configured level
    /// and within the spendable gold.
    /// </summary>
    public void upgradeGuildBuildings()
    {
        if (Guild == null)
        {
            return;
        }

        var budget = EffectiveGold;
        (bool enabled, Func<int> level, Func<long> price, int building, string name)[] buildings =
        [
            (Settings.GuildUpgradeTreasure, () => _guildTreasureLevel, () => _guildTreasurePrice, 0, "treasure"),
            (Settings.GuildUpgradeMaster, () => _guildInstructorLevel, () => _guildInstructorPrice, 1, "instructor")
        ];
        foreach (var b in buildings.Where(b => b.enabled))
        {
            while (b.level() < Settings.GuildUpgradeMaxLevel && b.price() > 0 && b.price() / 100.0 <= budget)
            {
                var price = b.price() / 100.0;
                var response = SendRaw("GroupSkillIncrease", b.building.ToString());
                if (response.IsError)
                {
                    Log.writeLog($"Could not upgrade the guild {b.name}: {response.ErrorString}", LogWeight.Warn, LogSource.Guild);
                    break;
                }

                budget -= price;
                Log.writeLog($"Upgraded the guild {b.name} for {price.Pretty()} gold", LogWeight.Info, LogSource.Guild);
            }
        }
    }

    #endregion
}
