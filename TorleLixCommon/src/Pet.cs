/*
 * Represents one companion pet of an account and serves as an IFighter for the fight simulator. A
 * pet's index from 1 to 100 fixes its element, in blocks of 20, and its habitat number within that
 * block. recalcProperties turns index, level and habitat into class, base skills, armour and
 * damage using the two static tables at the end; both constructors and update call it after
 * setting those inputs. When a findable pet is built with createRequirements,
 * initialiseRequirements maps element and habitat to a place, time, weekday, season, date, event
 * or special condition, which requirementsMet later checks against a finished quest. The remaining
 * methods send stats, dungeon, duel and feeding commands through the owning Account and write
 * failures to its log.
 */
using System;
using System.Collections.Generic;
using TorleLix.Common;
using TorleLix.Pets;
using TorleLix.Properties;

namespace TorleLix.Common
{
    public class Pet : IFighter
    {
        /// <summary>
        /// Null for pets built with the parameterless constructor; getWinChance and
        /// recalcProperties guard with ?., but RefreshInfos, EnterDungeon, EnterPVPFight and FeedIt
        /// dereference it directly.
        /// </summary>
        public Account Account { get; }

        /// <summary>
        /// Set by recalcProperties from level and class (10, 25 or 50 per level), except for
        /// ClassType.All, where the previous value is kept.
        /// </summary>
        public int Armor { get; set; }

        /// <summary>
        /// Computed on every read from the endurance total, the class multiplier and level plus
        /// one; for example, endurance 450 at level 9 gives 450 × multiplier × 10.
        /// </summary>
        public long Life => getStamina() * Class.LifeMultiplier() * (Level + 1);

        public int Level { get; set; }

        /// <summary>
        /// Position of the pet inside its element's block of 20; for example, index 65 in the block
        /// starting at 61 gives 5. It selects both the BaseStatArray entry and the requirement
        /// case.
        /// </summary>
        public int HabitatLevel => NumberFromIndex(Element, Index);

        /// <summary>
        /// Real pets use 1 to 100. recalcProperties uses it directly as a position in
        /// PetIndexClassTypeArray, which holds 101 entries, so any other value throws there.
        /// </summary>
        public int Index { get; set; }

        public PetClass Element { get; set; }

        /// <summary>
        /// Overwritten from PetIndexClassTypeArray on every recalcProperties call, so a value
        /// assigned beforehand does not survive it.
        /// </summary>
        public ClassType Class { get; set; }

        /// <summary>
        /// recalcProperties always sets MaxDamageBase equal to this value; only update can load
        /// them separately, and it calls recalcProperties straight afterwards.
        /// </summary>
        public long MinDamageBase { get; set; }
        public long MaxDamageBase { get; set; }

        /// <summary>
        /// Replaced as a whole by update; the skill properties below read and write through it, so
        /// it must exist before any of them is used.
        /// </summary>
        public Skills Skills { get; private set; }

        public DateTime Expires { get; private set; }

        /// <summary>
        /// Gates both requirementsMet and whether the constructor builds requirements at all.
        /// </summary>
        public bool CanBeFound { get; private set; }

        public int FedToday { get; private set; }

        public string Name { get; set; }

        public int DungeonLevel { get; set; }

        /// <summary>
        /// Keyed by element; each list is indexed by habitat number minus one and names each pet
        /// after its element and habitat number.
        /// </summary>
        internal static readonly Dictionary<PetClass, List<string>> _petNames = Enum.GetValues<PetClass>()
            .Where(c => c != PetClass.None).ToDictionary(c => c, c => Enumerable.Range(1, 20).Select(i => $"{c} {i}").ToList());

        #region Implementation of IFighter

        /// <summary>
        /// True only when every listed getter returns a non-zero value. Because Life multiplies by
        /// the endurance total, a zero endurance also makes getLife zero.
        /// </summary>
        public bool CanSimulateFight =>
            getStrength() != 0 && getDexterity() != 0 &&
            getIntelligence() != 0 && getLevel() != 0 &&
            getLife() != 0 && getLuck() != 0 && getMaxDamage() != 0 &&
            getMinDamage() != 0 && getStrength() != 0;

        /// <summary>
        /// The getter returns base plus bonus, while the setter replaces only the base; with a
        /// bonus of 20, assigning 100 reads back as 120. The four properties below follow the same
        /// pattern.
        /// </summary>
        public long Strength
        {
            get => GetTotal(Skilltype.Strength);
            set => SetBase(Skilltype.Strength, value);
        }

        public long Dexterity
        {
            get => GetTotal(Skilltype.Dexterity);
            set => SetBase(Skilltype.Dexterity, value);
        }

        public long Intelligence
        {
            get => GetTotal(Skilltype.Intelligence);
            set => SetBase(Skilltype.Intelligence, value);
        }

        public long Luck
        {
            get => GetTotal(Skilltype.Luck);
            set => SetBase(Skilltype.Luck, value);
        }

        public long Endurance
        {
            get => GetTotal(Skilltype.Endurance);
            set => SetBase(Skilltype.Endurance, value);
        }

        /// <summary>
        /// Reads the skill entry from the list returned by getSkillList(true) and adds its base and
        /// bonus values.
        /// </summary>
        private long GetTotal(Skilltype type)
        {
            var s = Skills.getSkillList(true)[type];
            return s.BaseValue + s.BonusValue;
        }

        /// <summary>
        /// Writes only the base value, through the list returned by getSkillList(false); the bonus
        /// is left as it is.
        /// </summary>
        private void SetBase(Skilltype type, long value)
        {
            Skills.getSkillList(false)[type].BaseValue = value;
        }

        /// <summary>
        /// Runs the shared simulator in win-chance mode with empty potion and pet factors on both
        /// sides, turns the fraction into a percentage and logs it at debug level when an account
        /// is attached.
        /// </summary>
        public double getWinChance(IFighter pEnemy)
        {
            var noFactors = (DSkillJar.Empty, DSkillJar.Empty);
            // Keeps three decimals when the new simulation is enabled and two otherwise; for
            // example, a raw 0.456789 becomes 45.679 or 45.68.
            var chance = Math.Round(
                IFightSimulator.Instance.simulate(this, pEnemy, noFactors, noFactors, SimulationType.WinChance, false) * 100,
                GlobalSettings.Settings.EnableNewSimulation ? 3 : 2);

            Account?.Log.writeLog(
                $"Pet {getName()} Level {Level} has a Winchance of {chance}% against {pEnemy.getName()} Level {pEnemy.getLevel()}",
                LogWeight.Debug, LogSource.Pet);

            return chance;
        }

        public ClassType GetClass()
        {
            return Class;
        }

        public int getArmor()
        {
            return Armor;
        }

        /// <summary>
        /// The factor arguments are not used; the stored total is returned as is. The same holds
        /// for the intelligence, life, luck, stamina and strength getters.
        /// </summary>
        public long getDexterity(double? pPotionFactor = null, double? pPetFactor = null)
        {
            return GetTotal(Skilltype.Dexterity);
        }

        public long getIntelligence(double? pPotionFactor = null, double? pPetFactor = null)
        {
            return GetTotal(Skilltype.Intelligence);
        }

        public int getLevel()
        {
            return Level;
        }

        public long getLife(double? pPotionFactor = null, double? pPetFactor = null)
        {
            return Life;
        }

        public long getLuck(double? pPotionFactor = null, double? pPetFactor = null)
        {
            return GetTotal(Skilltype.Luck);
        }

        /// <summary>
        /// Builds a skill jar from the individual getters; because those ignore their factors, the
        /// result equals the raw totals whatever jars are passed in.
        /// </summary>
        public DSkillJar getAllSkills(DSkillJar pPotionFactor = default, DSkillJar pPetFactor = default)
        {
            return new DSkillJar(
                getStrength(pPotionFactor.Strength, pPetFactor.Strength),
                getDexterity(pPotionFactor.Dexterity, pPetFactor.Dexterity),
                getIntelligence(pPotionFactor.Intelligence, pPetFactor.Intelligence),
                getStamina(pPotionFactor.Endurance, pPetFactor.Endurance),
                getLuck(pPotionFactor.Luck, pPetFactor.Luck));
        }

        public long getMaxDamage()
        {
            return MaxDamageBase;
        }

        public long getMinDamage()
        {
            return MinDamageBase;
        }

        /// <summary>
        /// Uses 2.0 so odd sums keep their half, as in 5 and 6 giving 5.5; after recalcProperties
        /// the minimum and maximum are equal, so this returns that same value.
        /// </summary>
        public double getAverageWeaponDamage()
        {
            return (MaxDamageBase + MinDamageBase) / 2.0;
        }

        /// <summary>
        /// Pets always report a portal damage modifier of 0.
        /// </summary>
        public int getPortalDamageModifier()
        {
            return 0;
        }

        /// <summary>
        /// Falls back to the element and index, such as "Fire 65", when no name is set.
        /// </summary>
        public string getName()
        {
            return Name ?? Element + " " + Index;
        }

        public long getStamina(double? pPotionFactor = null, double? pPetFactor = null)
        {
            return GetTotal(Skilltype.Endurance);
        }

        public long getStrength(double? pPotionFactor = null, double? pPetFactor = null)
        {
            return GetTotal(Skilltype.Strength);
        }

        public bool getCanSimulateFight()
        {
            return CanSimulateFight;
        }

        #endregion

        /// <summary>
        /// Derives class, all five base skills, armour and damage from Index, Level, Element and
        /// HabitatLevel. dungeonEnemy switches the stat bonus from the account's collection to the
        /// pet's own habitat.
        /// </summary>
        public void recalcProperties(bool dungeonEnemy = false)
        {
            Class = PetIndexClassTypeArray[Index];
            var bonus = 0.0;
            if (dungeonEnemy)
            {
                // A dungeon opponent gains 5% per habitat level; for example, habitat 10 gives a
                // bonus of 0.5.
                bonus = HabitatLevel * 0.05;
            }
            else if (Account?.PetCollection?.NumberOfExploredPets != null && Element != PetClass.None)
            {
                bonus = 0.05 * Account.PetCollection.NumberOfCollectedPets[(int)Element - 1];
            }

            // The cast truncates; with a table value of 30 at habitat 10, level 9 and bonus 0.5,
            // this gives 30 × 10 × 1.5 = 450.
            var baseStat = (int)(BaseStatArray[HabitatLevel] * (Level + 1) * (1 + bonus));
            // The off-stats get half the main value; 450 gives 225.
            var baseStatAlt = (int)Math.Round(0.5 * baseStat);

            // Math.Round rounds halves to even, so 0.75 × 450 = 337.5 becomes 338. Luck is set for
            // every class, including All.
            Luck = (int)Math.Round(0.75 * baseStat);


            var baseDamage = 0.0;

            // The class picks which attributes get the full value, with endurance always full, as
            // well as the damage factor and the armour per level. ClassType.All, which belongs to
            // table position 0, sets nothing more, so the other skills, armour and damage base
            // stay at 0.
            switch (Class)
            {
                case ClassType.Mage:
                    Strength = baseStatAlt;
                    Dexterity = baseStatAlt;
                    Intelligence = baseStat;
                    Endurance = baseStat;
                    
                    // Mage damage can end in .5; for example, level 2 gives 13.5 before the
                    // rounding below.
                    baseDamage = (Level + 1) * 4.5;
                    Armor = Level * 10;
                    break;
                case ClassType.Scout:
                    Strength = baseStatAlt;
                    Dexterity = baseStat;
                    Intelligence = baseStatAlt;
                    Endurance = baseStat;
                    
                    baseDamage = (Level + 1) * 2.5;
                    Armor = Level * 25;
                    break;
                case ClassType.All:
                    break;
                case ClassType.Warrior:
                    Strength = baseStat;
                    Dexterity = baseStatAlt;
                    Intelligence = baseStatAlt;
                    Endurance = baseStat;

                    baseDamage = (Level + 1) * 2;
                    Armor = Level * 50;
                    break;
            }

            // Runs after the switch, so for ClassType.All the base values passed on are the values
            // that existed before the call. The properties read base plus bonus, so the bonus is
            // taken off again.
            Skills.changeBaseValue(Skilltype.Strength, Strength - Skills.getSkillList(true)[Skilltype.Strength].BonusValue);
            Skills.changeBaseValue(Skilltype.Dexterity, Dexterity - Skills.getSkillList(true)[Skilltype.Dexterity].BonusValue);
            Skills.changeBaseValue(Skilltype.Intelligence, Intelligence - Skills.getSkillList(true)[Skilltype.Intelligence].BonusValue);
            Skills.changeBaseValue(Skilltype.Endurance, Endurance - Skills.getSkillList(true)[Skilltype.Endurance].BonusValue);
            Skills.changeBaseValue(Skilltype.Luck, Luck - Skills.getSkillList(true)[Skilltype.Luck].BonusValue);
            
            // Keeps the floor when it is even and takes the ceiling otherwise. For example, 22.5
            // becomes 22 and 13.5 becomes 14, while a whole odd value such as 5.0 stays 5 because
            // its ceiling is itself.
            MinDamageBase = (int)(Math.Floor(baseDamage) % 2 == 0 ? Math.Floor(baseDamage) : Math.Ceiling(baseDamage));
            MaxDamageBase = MinDamageBase;
        }

        /// <summary>
        /// Null until initialiseRequirements runs, which happens only from the main constructor;
        /// pets built otherwise therefore never meet requirements.
        /// </summary>
        private PetRequirements petRequirements;

        /// <summary>
        /// Returns false for pets that cannot be found or have no requirements built; otherwise it
        /// delegates the check of quest end time and location to PetRequirements.
        /// </summary>
        public bool requirementsMet(QuestLocation loc, DateTime questFinish)
        {
            if (!CanBeFound || petRequirements == null) return false;
            return petRequirements.requirementsMet(questFinish, loc);
        }

        /// <summary>
        /// Starts every condition at None and the find place at Quest, then fills in only what the
        /// element and habitat case sets. An element or habitat outside the cases keeps all the
        /// defaults.
        /// </summary>
        private void initialiseRequirements()
        {
            var timeOfDay = Daytime.None;
            var event_ = Event.None;
            var weekday = Weekday.None;
            var season = Season.None;
            var specialDate = SpecialDate.None;
            var special = SpecialSituation.None;
            var location = QuestLocation.None;
            var findLocation = FindLocation.Quest;

            switch (Element)
            {
                // Habitats 1 to 14 need a quest location and time of day, plus a weekday or season
                // from 5 on; 15 to 19 need special situations, dates or non-quest places; 20 needs
                // only a location. The other elements follow the same scheme.
                case PetClass.Water:
                    switch(HabitatLevel)
                    {
                        case 1:
                            location = QuestLocation.Magmaron;
                            timeOfDay = Daytime.Day;
                            break;
                        case 2:
                            location = QuestLocation.SkullIsland;
                            timeOfDay = Daytime.Day;
                            break;
                        case 3:
                            location = QuestLocation.EvernightForest;
                            timeOfDay = Daytime.Night;
                            break;
                        case 4:
                            location = QuestLocation.Northrunt;
                            timeOfDay = Daytime.Day;
                            break;
                        case 5:
                            location = QuestLocation.RottenLands;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Monday;
                            break;
                        case 6:
                            location = QuestLocation.TuskMountain;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Tuesday;
                            break;
                        case 7:
                            location = QuestLocation.SplitCanyon;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Wednesday;
                            break;
                        case 8:
                            location = QuestLocation.FloodedCaldwell;
                            timeOfDay = Daytime.Day;
                            season = Season.Winter;
                            break;
                        case 9:
                            location = QuestLocation.MoldyForest;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Thursday;
                            break;
                        case 10:
                            location = QuestLocation.SkullIsland;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Friday;
                            break;
                        case 11:
                            location = QuestLocation.BlackWaterSwamp;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Saturday;
                            break;
                        case 12:
                            location = QuestLocation.Erogenion;
                            timeOfDay = Daytime.Night;
                            season = Season.Autumn;
                            break;
                        case 13:
                            location = QuestLocation.SprawlingJungle;
                            timeOfDay = Daytime.Day;
                            season = Season.Summer;
                            break;
                        case 14:
                            location = QuestLocation.ShadowrockMountain;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Sunday;
                            break;
                        // Needs no time of day, only the location together with a special
                        // situation.
                        case 15: 
                            location = QuestLocation.SkullIsland;
                            special = SpecialSituation.StrongEnoughPets;
                            break;
                        // Found outside quests, so the location stays None.
                        case 16:
                            findLocation = FindLocation.CharmStore;
                            break;
                        case 17:
                            location = QuestLocation.SkullIsland;
                            specialDate = SpecialDate.Birthday;
                            break;
                        // Needs no quest location; the find place and the special situation are
                        // the only conditions.
                        case 18:
                            findLocation = FindLocation.Toilet;
                            special = SpecialSituation.Aura20;
                            break;
                        case 19:
                            location = QuestLocation.BustedLands;
                            special = SpecialSituation.OsterosDone;
                            break;
                        case 20:
                            location = QuestLocation.Nevermoor;
                            break;
                    }
                break;
                 // Light habitats follow the same scheme; 15 to 19 use a guild situation, a
                 // season, a date, an event and a situation.
                 case PetClass.Light:
                    switch(HabitatLevel)
                    {
                        case 1:
                            location = QuestLocation.StumbleSteppe;
                            timeOfDay = Daytime.Day;
                            break;
                        case 2:
                            location = QuestLocation.MoldyForest;
                            timeOfDay = Daytime.Night;
                            break;
                        case 3:
                            location = QuestLocation.Erogenion;
                            timeOfDay = Daytime.Day;
                            break;
                        case 4:
                            location = QuestLocation.ShadowrockMountain;
                            timeOfDay = Daytime.Day;
                            break;
                        case 5:
                            location = QuestLocation.SprawlingJungle;
                            timeOfDay = Daytime.Night;
                            season = Season.Spring;
                            break;
                        case 6:
                            location = QuestLocation.Nevermoor;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Saturday;
                            break;
                        case 7:
                            location = QuestLocation.SunburnDesert;
                            timeOfDay = Daytime.Day;
                            season = Season.Summer;
                            break;
                        case 8:
                            location = QuestLocation.FloodedCaldwell;
                            timeOfDay = Daytime.Day;
                            season = Season.Autumn;
                            break;
                        case 9:
                            location = QuestLocation.SkullIsland;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Monday;
                            break;
                        case 10:
                            location = QuestLocation.BustedLands;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Tuesday;
                            break;
                        case 11:
                            location = QuestLocation.TuskMountain;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Sunday;
                            break;
                        case 12:
                            location = QuestLocation.Northrunt;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Wednesday;
                            break;
                        case 13:
                            location = QuestLocation.EvernightForest;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Thursday;
                            break;
                        case 14:
                            location = QuestLocation.BlackWaterSwamp;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Friday;
                            break;
                        case 15: 
                            location = QuestLocation.Erogenion;
                            special = SpecialSituation.StrongEnoughGuild;
                            break;
                        case 16:
                            location = QuestLocation.Northrunt;
                            season = Season.ChristmasDecember;
                            break;
                        case 17:
                            location = QuestLocation.SplitCanyon;
                            specialDate = SpecialDate.FirstOfApril;
                            break;
                        case 18:
                            location = QuestLocation.Erogenion;
                            event_ = Event.EpicEvent;
                            break;
                        case 19:
                            location = QuestLocation.RottenLands;
                            special = SpecialSituation.TowerDone;
                            break;
                        case 20:
                            location = QuestLocation.PlainsOfOzKorr;
                            break;
                    }
                break;
                // Earth habitats 15 to 18 use dates, an event and a fortress situation; 19 is
                // found in the gem mine instead of on a quest.
                case PetClass.Earth:
                    switch(HabitatLevel)
                    {
                        case 1:
                            location = QuestLocation.StumbleSteppe;
                            timeOfDay = Daytime.Day;
                            break;
                        case 2:
                            location = QuestLocation.Gnarogrim;
                            timeOfDay = Daytime.Night;
                            break;
                        case 3:
                            location = QuestLocation.Erogenion;
                            timeOfDay = Daytime.Day;
                            break;
                        case 4:
                            location = QuestLocation.BlackForest;
                            timeOfDay = Daytime.Day;
                            break;
                        case 5:
                            location = QuestLocation.Northrunt;
                            timeOfDay = Daytime.Night;
                            break;
                        case 6:
                            location = QuestLocation.TuskMountain;
                            timeOfDay = Daytime.Day;
                            season = Season.Summer;
                            break;
                        case 7:
                            location = QuestLocation.BlackWaterSwamp;
                            timeOfDay = Daytime.Day;
                            season = Season.Autumn;
                            break;
                        case 8:
                            location = QuestLocation.SplitCanyon;
                            timeOfDay = Daytime.Day;
                            season = Season.Winter;
                            break;
                        case 9:
                            location = QuestLocation.Magmaron;
                            timeOfDay = Daytime.Day;
                            season = Season.Spring;
                            break;
                        case 10:
                            location = QuestLocation.Nevermoor;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Sunday;
                            break;
                        case 11:
                            location = QuestLocation.Maerwynn;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Monday;
                            break;
                        case 12:
                            location = QuestLocation.BustedLands;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Tuesday;
                            break;
                        case 13:
                            location = QuestLocation.EvernightForest;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Wednesday;
                            break;
                        case 14:
                            location = QuestLocation.RottenLands;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Thursday;
                            break;
                        case 15: 
                            location = QuestLocation.Maerwynn;
                            specialDate = SpecialDate.Eastern;
                            break;
                        case 16:
                            location = QuestLocation.SprawlingJungle;
                            specialDate = SpecialDate.Pentecost;
                            break;
                        case 17:
                            location = QuestLocation.PlainsOfOzKorr;
                            event_ = Event.GoldEvent;
                            break;
                        case 18:
                            location = QuestLocation.StumbleSteppe;
                            special = SpecialSituation.StrongEnoughFortress;
                            break;
                        case 19:
                            findLocation = FindLocation.GemMine;
                            special = SpecialSituation.GemMineMax;
                            break;
                        case 20:
                            location = QuestLocation.MoldyForest;
                            break;
                    }
                break;
                // Shadow habitat 6 is the only case that combines a time of day with a special
                // situation.
                case PetClass.Shadow:
                    switch(HabitatLevel)
                    {
                        case 1:
                            location = QuestLocation.Nevermoor;
                            timeOfDay = Daytime.Day;
                            break;
                        case 2:
                            location = QuestLocation.Maerwynn;
                            timeOfDay = Daytime.Night;
                            break;
                        case 3:
                            location = QuestLocation.SprawlingJungle;
                            timeOfDay = Daytime.Night;
                            break;
                        case 4:
                            location = QuestLocation.SplitCanyon;
                            timeOfDay = Daytime.Night;
                            break;
                        case 5:
                            location = QuestLocation.BlackForest;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Monday;
                            break;
                        case 6:
                            location = QuestLocation.BlackWaterSwamp;
                            timeOfDay = Daytime.Night;
                            special = SpecialSituation.Midnight;
                            break;
                        case 7:
                            location = QuestLocation.EvernightForest;
                            timeOfDay = Daytime.Day;
                            season = Season.Summer;
                            break;
                        case 8:
                            location = QuestLocation.SkullIsland;
                            timeOfDay = Daytime.Day;
                            season = Season.Winter;
                            break;
                        case 9:
                            location = QuestLocation.ShadowrockMountain;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Friday;
                            break;
                        case 10:
                            location = QuestLocation.MoldyForest;
                            timeOfDay = Daytime.Day;
                            season = Season.Autumn;
                            break;
                        case 11:
                            location = QuestLocation.FloodedCaldwell;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Monday;
                            break;
                        case 12:
                            location = QuestLocation.TuskMountain;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Tuesday;
                            break;
                        case 13:
                            location = QuestLocation.Erogenion;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Wednesday;
                            break;
                        case 14:
                            location = QuestLocation.StumbleSteppe;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Thursday;
                            break;
                        case 15: 
                            location = QuestLocation.BlackForest;
                            specialDate = SpecialDate.Halloween;
                            break;
                        case 16:
                            location = QuestLocation.Gnarogrim;
                            special = SpecialSituation.StrongEnoughArena;
                            break;
                        case 17:
                            location = QuestLocation.BustedLands;
                            event_ = Event.ExperienceEvent;
                            break;
                        case 18:
                            location = QuestLocation.RottenLands;
                            specialDate = SpecialDate.Friday13;
                            break;
                        case 19:
                            location = QuestLocation.PlainsOfOzKorr;
                            special = SpecialSituation.ShadowDone;
                            break;
                        case 20:
                            location = QuestLocation.SunburnDesert;
                            break;
                    }
                break;
                // Fire habitat 15 is found in the weapon store with no other condition; 16 to 19
                // use an event, dates and a situation.
                case PetClass.Fire:
                    switch(HabitatLevel)
                    {
                        case 1:
                            location = QuestLocation.Nevermoor;
                            timeOfDay = Daytime.Day;
                            break;
                        case 2:
                            location = QuestLocation.FloodedCaldwell;
                            timeOfDay = Daytime.Night;
                            break;
                        case 3:
                            location = QuestLocation.BlackWaterSwamp;
                            timeOfDay = Daytime.Night;
                            break;
                        case 4:
                            location = QuestLocation.TuskMountain;
                            timeOfDay = Daytime.Day;
                            break;
                        case 5:
                            location = QuestLocation.BustedLands;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Tuesday;
                            break;
                        case 6:
                            location = QuestLocation.MoldyForest;
                            timeOfDay = Daytime.Night;
                            season = Season.Autumn;
                            break;
                        case 7:
                            location = QuestLocation.SplitCanyon;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Monday;
                            break;
                        case 8:
                            location = QuestLocation.SunburnDesert;
                            timeOfDay = Daytime.Day;
                            season = Season.Spring;
                            break;
                        case 9:
                            location = QuestLocation.PlainsOfOzKorr;
                            timeOfDay = Daytime.Day;
                            season = Season.Winter;
                            break;
                        case 10:
                            location = QuestLocation.SprawlingJungle;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Wednesday;
                            break;
                        case 11:
                            location = QuestLocation.StumbleSteppe;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Thursday;
                            break;
                        case 12:
                            location = QuestLocation.BlackForest;
                            timeOfDay = Daytime.Day;
                            season = Season.Summer;
                            break;
                        case 13:
                            location = QuestLocation.Magmaron;
                            timeOfDay = Daytime.Day;
                            weekday = Weekday.Friday;
                            break;
                        case 14:
                            location = QuestLocation.EvernightForest;
                            timeOfDay = Daytime.Night;
                            weekday = Weekday.Saturday;
                            break;
                        case 15: 
                            findLocation = FindLocation.WeaponStore;
                            break;
                        case 16:
                            location = QuestLocation.Maerwynn;
                            event_ = Event.MushroomEvent;
                            break;
                        case 17:
                            location = QuestLocation.FloodedCaldwell;
                            specialDate = SpecialDate.ValentinesDay;
                            break;
                        case 18:
                            location = QuestLocation.EvernightForest;
                            specialDate = SpecialDate.SilvesterOrNewYear;
                            break;
                        case 19:
                            location = QuestLocation.Gnarogrim;
                            special = SpecialSituation.FinishedDungeonPortal;
                            break;
                        case 20:
                            location = QuestLocation.SkullIsland;
                            break;
                    }
                break;
            }

            // Passes the account along with all collected conditions; requirementsMet reads only
            // this object afterwards.
            petRequirements = new PetRequirements(Account, timeOfDay, event_, weekday,
                season, specialDate, special, location, findLocation);
        }

        /// <summary>
        /// Leaves Account null and Index, Level and Element at their defaults; only Skills is
        /// created.
        /// </summary>
        public Pet()
        {
            Skills = new Skills(default);
        }

        /// <summary>
        /// The order matters: Element must be derived before the name lookup and before
        /// recalcProperties, and Skills must exist before recalcProperties writes into it.
        /// </summary>
        public Pet(Account account, int index, int level, int fedToday,
            bool canBeFound, bool createRequirements = false)
        {
            Account = account;
            Index = index;
            Level = level;
            FedToday = fedToday;
            // Indexes outside 1 to 100 yield PetClass.None.
            Element = PetGetElementFromIndex(index);
            // Uses the habitat number minus one as the list position; index 65 in its block
            // selects entry 4 of that element's list.
            Name = _petNames[Element][NumberFromIndex(Element, index) - 1];
            CanBeFound = canBeFound;

            Skills = new Skills(default);

            recalcProperties();
            // Requirements are built only for findable pets when the caller asks for them.
            if (canBeFound && createRequirements)
                initialiseRequirements();
        }

        /// <summary>
        /// Expects at least 17 values: index, level, armour and class, then five base and five
        /// bonus skills, then minimum and maximum damage and the element code.
        /// </summary>
        public void update(long[] stats)
        {
            Index = (int) stats[0];
            Level = (int) stats[1];
            Armor = (int) stats[2];
            Class = (ClassType) stats[3];
            var baseSkill = new SkillJar((int) stats[4], (int) stats[5], (int) stats[6], (int) stats[7],
                (int) stats[8]);
            var bonusSkill = new SkillJar((int) stats[9], (int) stats[10], (int) stats[11],
                (int) stats[12], (int) stats[13]);
            // Creates a fresh Skills holding both the base and the bonus values from the array.
            Skills = new Skills(baseSkill, bonusSkill);
            MinDamageBase = (int) stats[14];
            MaxDamageBase = (int) stats[15];
            // An element code of 0 means it is derived from the index; otherwise the code is
            // shifted up by one, so 2 becomes (PetClass)3.
            Element = stats[16] == 0
                ? PetGetElementFromIndex((int) stats[0])
                : (PetClass) (((int) stats[16]) + 1);
            // Recomputes Class and the base skills from Index, Level and Element, and armour and
            // damage as well unless the class is All, replacing the values read just above; the
            // bonus values are kept.
            recalcProperties();
        }

        /// <summary>
        /// Sends a stats request for this index; here the response is only checked for an error,
        /// which is logged.
        /// </summary>
        public void RefreshInfos()
        {
            var response = Account.Send(new PetGetStatsCommand(Index));
            if (response.IsError)
                Account.Log.writeLog("Could not update pet stats: " + response.ErrorString, LogWeight.Error,
                    LogSource.Pet);
        }

        public Response EnterDungeon(PetClass habitatType, int dungeonLevel)
        {
            // Sends the level minus one, so dungeon level 1 goes out as 0.
            var response = Account.Send(new PetDungeonFightCommand(habitatType, dungeonLevel - 1, this));

            // Only a successful request updates the dungeon tasker's last-try time, using local
            // time; failures are logged at debug level and still returned to the caller.
            if (!response.IsError)
                Account.Taskers.Dungeon.LastDungeonTry = DateTime.Now;
            else
                Account.Log.writeLog("Error in Pet.EnterDungeon:" + response.ErrorString, LogWeight.Debug, LogSource.Pet);

            return response;
        }

        public void EnterPVPFight(int enemyID)
        {
            // The response is not checked.
            Account.Send(new PetPVPFightCommand(enemyID, Element));
        }

        public void FeedIt(int fruitIndex)
        {
            // Logged before the request is sent, so this line appears even when feeding fails.
            Account.Log.writeLog(string.Format(Resources.PetFed, Element.LocalizedName()), LogWeight.Info,
                LogSource.Pet);
            var response = Account.Send(new UsePetItemCommand(fruitIndex, Index));
            if (response.IsError)
                Account.Log.writeLog("Error occured during feeding of " + Index + ": " + response.ErrorString + " (" + fruitIndex + "," + Index + ")", LogWeight.Error, LogSource.Pet);
        }

        /// <summary>
        /// Maps blocks of 20 indexes to elements; for example, 65 gives Fire, and 0 or anything
        /// above 100 gives None.
        /// </summary>
        public static PetClass PetGetElementFromIndex(int index)
        {
            return index switch
            {
                >= 1 and <= 20 => PetClass.Shadow,
                >= 21 and <= 40 => PetClass.Light,
                >= 41 and <= 60 => PetClass.Earth,
                >= 61 and <= 80 => PetClass.Fire,
                >= 81 and <= 100 => PetClass.Water,
                _ => PetClass.None
            };
        }

        public static int PetGetRandomIndexFromElement(PetClass element)
        {
            // Random.Next excludes its upper bound, so this yields 1 to 100; a new Random is
            // created on each call.
            if (element == PetClass.None)
                return new Random().Next(1, 101);

            // Picks a habitat number from 1 to 20 and converts it to an index within the element's
            // block.
            return IndexFromNumber(element, new Random().Next(1, 21));
        }

        /// <summary>
        /// Inverse of NumberFromIndex; an element whose integer value is 4 and number 5 give 3 × 20
        /// + 5 = 65.
        /// </summary>
        public static int IndexFromNumber(PetClass element, int number)
        {
            return (int) (element - 1) * 20 + number;
        }

        /// <summary>
        /// Subtracts the start of the element's block; for that same element, index 65 gives 5. An
        /// index from another block gives a value outside 1 to 20.
        /// </summary>
        public static int NumberFromIndex(PetClass element, int index)
        {
            return index - (((int) element - 1) * 20);
        }

        public override string ToString()
        {
            return $"{Element} pet, index {Index}, level {Level}, findable={CanBeFound}";
        }

        /// <summary>
        /// Indexed by pet index; position 0 is All and positions 1 to 100 give each pet's class.
        /// </summary>
        private static readonly ClassType[] PetIndexClassTypeArray =
        {
            ClassType.All, ClassType.Scout, ClassType.Warrior, ClassType.Warrior, ClassType.Mage, ClassType.Mage,
            ClassType.Mage, ClassType.Scout, ClassType.Scout, ClassType.Scout, ClassType.Warrior, ClassType.Mage,
            ClassType.Mage, ClassType.Scout, ClassType.Scout, ClassType.Warrior, ClassType.Warrior, ClassType.Mage,
            ClassType.Warrior, ClassType.Warrior, ClassType.Scout, ClassType.Warrior, ClassType.Warrior,
            ClassType.Warrior, ClassType.Warrior, ClassType.Mage, ClassType.Scout, ClassType.Mage, ClassType.Scout,
            ClassType.Scout, ClassType.Warrior, ClassType.Scout, ClassType.Scout, ClassType.Mage, ClassType.Mage,
            ClassType.Warrior, ClassType.Mage, ClassType.Warrior, ClassType.Warrior, ClassType.Mage, ClassType.Warrior,
            ClassType.Mage, ClassType.Scout, ClassType.Scout, ClassType.Warrior, ClassType.Scout, ClassType.Scout,
            ClassType.Mage, ClassType.Scout, ClassType.Mage, ClassType.Mage, ClassType.Warrior, ClassType.Mage,
            ClassType.Warrior, ClassType.Mage, ClassType.Warrior, ClassType.Warrior, ClassType.Mage, ClassType.Warrior,
            ClassType.Scout, ClassType.Warrior, ClassType.Scout, ClassType.Scout, ClassType.Warrior, ClassType.Mage,
            ClassType.Mage, ClassType.Scout, ClassType.Scout, ClassType.Mage, ClassType.Warrior, ClassType.Mage,
            ClassType.Mage, ClassType.Scout, ClassType.Scout, ClassType.Scout, ClassType.Scout, ClassType.Scout,
            ClassType.Mage, ClassType.Warrior, ClassType.Mage, ClassType.Warrior, ClassType.Mage, ClassType.Warrior,
            ClassType.Warrior, ClassType.Warrior, ClassType.Warrior, ClassType.Scout, ClassType.Warrior, ClassType.Scout,
            ClassType.Scout, ClassType.Warrior, ClassType.Mage, ClassType.Mage, ClassType.Mage, ClassType.Warrior,
            ClassType.Mage, ClassType.Mage, ClassType.Warrior, ClassType.Mage, ClassType.Warrior, ClassType.Scout
        };

        /// <summary>
        /// Indexed by habitat level 0 to 20; level 0 gives 0, so such a pet gets no stats except
        /// through the class switch. Habitats 19 and 20 share the top value.
        /// </summary>
        private static readonly int[] BaseStatArray =
            {0, 10, 11, 12, 13, 14, 16, 18, 20, 25, 30, 35, 40, 50, 60, 70, 80, 100, 130, 160, 160};
    }
}
