/*
 * Models an account's dungeons and the global dungeon data they are built from. DungeonCollection
 * keeps each Dungeon in a lazily built read-only dictionary. Its updateDungeonProgress copies
 * unlock flags, progress and timers from server data into those dungeons and reports whether
 * anything changed. A Dungeon derives open, completed and current-monster state from Progress and
 * MaximumLevel, and it sends its entry command only when the block time, bag space and timer
 * allow. Monster lists and level counts come from a remote JSON resource that is loaded once on
 * first use and parsed by parseDungeonList into one DungeonGlobalInfo per DungeonType.
 */
using TorleLix.Common;
using TorleLix.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace TorleLix.Common
{
    public class Dungeon : GameElement
        , TorleLix.Dungeons.IDungeon // as long we want to cast to Dungeon in Legacy dungeon tasker
        , IOpponentCollectionBase
    {
        public DungeonType Type { get; }
        public DungeonSideType SideType => DungeonTypeInformationProvider.GetSideTypeFromDungeonType(Type);
        public bool IsUnlocked { get; set; }
        public bool IsOpen => IsUnlocked && !Completed;
        public int MaximumLevel { get; set; }
        /// <summary>
        /// Progress is the 1-based current level, so it counts itself as left. MaximumLevel 10 with
        /// Progress 10 leaves 1; Progress 11 leaves 0 and marks the dungeon Completed.
        /// </summary>
        public int LevelsLeft => MaximumLevel - Progress + 1;
        public bool Completed => LevelsLeft <= 0;
        public int Progress { get; set; }
        public ReadOnlyCollection<Monster> Monsters { get; }
        /// <summary>
        /// The current monster sits at index Progress - 1. GetMonster returns null outside the
        /// list, for example when Progress is 0 or the dungeon is completed.
        /// </summary>
        public IFighter CurrentMonster => GetMonster(Progress - 1);
        public Monster CurrentMonsterReal => GetMonster(Progress - 1);
        public IFighter PreviousMonster => GetMonster(Progress - 2);

        private Monster GetMonster(int index)
        {
            if (index < 0 || index >= Monsters.Count)
                return null;
            return Monsters[index];
        }

        public DateTime Timer { get; set; }

        /// <summary>
        /// Portal follows its own setting, and every type at or after Macine in the enum follows
        /// the pet-dungeon setting. All other types need the general dungeon switch and must be
        /// absent from the ignore list.
        /// </summary>
        public static bool isEnabledToEnter(Settings s, DungeonType type)
        {
            return type switch
            {
                DungeonType.Portal => s.Portal,
                >= DungeonType.Macine => s.PetDungeonsEnable,
                _ => s.Dungeon && !s.DungeonIgnoreList.Contains((LocalizedDungeonType)type),
            };
        }

        internal Dungeon(Account acc, DungeonType type, IList<Monster> monsters, int maximumLevel) : base(nameof(Dungeon), acc)
        {
            Type = type;
            MaximumLevel = maximumLevel;
            // ReadOnlyCollection wraps the given list instead of copying it.
            Monsters = new ReadOnlyCollection<Monster>(monsters);
        }

        #region Actions

        public Response enter(bool manual)
        {
            return enter(manual, false);
        }

        /// <summary>
        /// Returns null instead of a Response when entry is refused, so callers must check for
        /// null.
        /// </summary>
        public Response enter(bool manual = false, bool mush = false)
        {
            if (!IsAllowedToEnter(manual))
                return null;

            this.Account.Log.Info($"Entering Dungeon {Type}", LogSource.Dungeon);

            var cmd = GetDungeonEntryCommand(mush);
            var response = this.Account.Send(cmd);

            // On a full inventory, sells once and resends the same command a single time.
            if (response.ErrorType is ResponseType.ERR_INVENTORY_FULL or ResponseType.ERR_INVENTORY_FULL_2)
            {
                this.Account.Bag.Sell();
                response = this.Account.Send(cmd);
            }

            if (!response.IsError)
                this.Account.update();

            // When a Twister fight counts as free, the timer is set 2 to 7 seconds in the past so
            // the dungeon is ready again. The method then returns before the portal and pyramid
            // steps.
            if (Type == DungeonType.Twister && !mush && IsFreeFromRounds(response.getResponse<MainDungeonFightResponse>()?.Rounds))
            {
                this.Account.Log.Info("Won Twister fight so fast, that the next fight is free", LogSource.Dungeon);
                Timer = DateTime.Now.Subtract(new TimeSpan(0, 0, Random.Shared.Next(2, 8)));
                return response;
            }

            if (Type == DungeonType.Portal && !response.IsError)
            {
                this.Account.NotifyPropertyChanged(nameof(this.Account.DemonPortal));
            }
            // Once this entry completes the Pyramids, OpenDungeonCommand is sent again.
            if (Type == DungeonType.Pyramids_of_Madness && Completed)
            {
                this.Account.Send(new OpenDungeonCommand());
            }

            return response;
        }

        /// <summary>
        /// Returns true when a single round ended with negative foe life, or when the player kept
        /// more than 90% of the starting life. For example, 1000 to 950 gives 0.95 and true, while
        /// 1000 to 900 gives exactly 0.9 and false. Null, empty or zero starting life yields false.
        /// </summary>
        public static bool IsFreeFromRounds(FightRound[] lastRounds)
        {
            if (lastRounds == null || lastRounds.Length == 0)
            {
                return false;
            }
            if (lastRounds.Length == 1 && lastRounds[0].FoeNewLife < 0)
            {
                // The fight lasted max round time and stopped because of it, and not because one fighter was killed
                return true;
            }

            var myStartHealth = lastRounds.First().YourStartLife;
            var myEndHealth = lastRounds.Last().YourNewLife;

            if (myStartHealth == 0)
            {
                return false;
            }

            return (double)myEndHealth / myStartHealth > 0.9;
        }

        /// <summary>
        /// Checks run in this order: the block time, an account update, a bag sale, then
        /// OpenDungeonCommand. A manual entry skips the full-bag block and the timer but never the
        /// DungeonBlocked check.
        /// </summary>
        private bool IsAllowedToEnter(bool manual)
        {
            if (Account.DungeonBlocked > DateTime.Now)
                return false;

            this.Account.update();

            if (this.Account.Bag.IsFull) { this.Account.Bag.Sell(); }

            if (this.Account.Bag.IsFull && !manual)
            {
                var minutesToHold = 30;
                this.Account.Log.writeLog(Resources.inventarVollDungeon, LogWeight.Warn, LogSource.Dungeon);
                this.Account.Log.writeLog(string.Format(Resources.TryAgainIn, minutesToHold), LogWeight.Warn, LogSource.Dungeon);
                // Sets the block 30 minutes ahead, so later calls return at the first check
                // without sending anything.
                this.Account.DungeonBlocked = DateTime.Now.AddMinutes(minutesToHold);
                return false;
            }

            this.Account.Send(new OpenDungeonCommand());

            if (Timer > DateTime.Now && !manual)
            {
                return false;
            }
            return true;
        }

        private ICommand GetDungeonEntryCommand(bool mush)
        {
            // Portal and Tower use dedicated commands, and Twister always uses the light command.
            // Other types pick their command by side type, and None throws.
            if (Type is DungeonType.Portal)
            {
                // for stoned portal specific
                return new PlayerPortalBattleCommand();
            }

            if (Type is DungeonType.Tower)
            {

                // When no companion warrior is known, a login(true) runs before the tower command
                // is built from the current Progress.
                if (this.Account.CompanionWarrior is null)
                {
                    // need to re-fetch tower from player save
                    this.Account.Log.Debug("Sending relog/invalidating session in order to force tower update.", LogSource.Dungeon);
                    this.Account.login(true);
                }
                return new EnterTowerCommand(Progress, mush);
            }

            if (Type == DungeonType.Twister)
            {
                return new EnterLightDungeonCommand(Type, mush);
            }

            return SideType switch
            {
                DungeonSideType.Light => new EnterLightDungeonCommand(Type, mush),
                DungeonSideType.Shadow => new EnterShadowDungeonCommand(Type, mush),
                DungeonSideType.None => throw new NotImplementedException("Can not enter None dungeon type"),
            };
        }

        #endregion

        public override string ToString()
        {
            // Produces text like "Name (3): MonsterName", or "None" when no current monster
            // exists.
            return $"{GetLocalizedValue(Type.ToString())} ({Progress}): {CurrentMonster?.getName() ?? "None"}";
        }

        /// <summary>
        /// Returns "" for an empty key and the key itself when no resource matches it.
        /// </summary>
        private static string GetLocalizedValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return "";
            }
            var translation = Resources.ResourceManager.GetString(key);
            if (string.IsNullOrEmpty(translation))
            {
                return key;
            }
            return translation;
        }
    }

    public class DungeonCollection : GameElement
    {
        private readonly Lazy<ReadOnlyDictionary<DungeonType, Dungeon>> _dungeons;

        public DungeonCollection(Account acc) : base(nameof(DungeonCollection), acc)
        {
            // One dungeon per type of the global dungeon data, built on first use.
            _dungeons = new(() => new ReadOnlyDictionary<DungeonType, Dungeon>(_dungeonGlobalInfos.Value.ToDictionary(
                kv => kv.Key, kv => new Dungeon(acc, kv.Key, kv.Value.PossibleMonsters, kv.Value.MaximumLevel))));
        }

        public IReadOnlyDictionary<DungeonType, Dungeon> Dungeons => _dungeons.Value;

        /// <summary>
        /// Returns null for an absent type instead of throwing as the dictionary indexer would.
        /// </summary>
        public Dungeon this[DungeonType type]
        {
            get
            {
                if (!Dungeons.TryGetValue(type, out var d))
                {
                    return null;
                }
                return d;
            }
        }

        /// <summary>
        /// Entry i of the list maps to game id i + 1 on the given side. A value of -1 means locked.
        /// Stored progress is the value plus one, so 4 becomes 5 and -1 becomes 0. Passing -1 as
        /// portal day leaves the portal's timer unchanged.
        /// </summary>
        public bool updateDungeonProgress(string list, DungeonSideType side)
        {
            var data = new Dictionary<DungeonType, DungeonData>();
            var progressList = list.MakeIntList();
            for (int i = 0; i < progressList.Count; i++)
            {
                var progress = progressList[i];
                var type = DungeonTypeInformationProvider.GetDungeonTypeFromGameId(i + 1, side);
                if (type == DungeonType.None)
                {
                    continue;
                }
                data.Add(type, new DungeonData
                {
                    Unlocked = progress != -1,
                    Progress = progress + 1,
                });
            }
            return updateDungeonProgress(data, -1);
        }
        public bool updateDungeonProgress(Dictionary<DungeonType, DungeonData> dungeons, int dungeonPortalDay)
        {
            // Returns false when the dungeon dictionary is empty.
            if (Dungeons.Count == 0)
                return false;

            var changed = false;

            foreach (var dungeonKeyPair in Dungeons)
            {
                try
                {
                    var dungeon = dungeonKeyPair.Value;

                    if (dungeons.TryGetValue(dungeonKeyPair.Key, out var newData))
                    {
                        // The left operand is read before the assignment runs, so changed becomes
                        // true only when the new value differs from the old one.
                        changed |= dungeon.IsUnlocked != (dungeon.IsUnlocked = newData.Unlocked);
                        changed |= dungeon.Progress != (dungeon.Progress = newData.Progress);
                    }


                    // Every dungeon except the portal takes the account-wide DungeonTimer. The
                    // portal keeps its own timer for day -1; otherwise it becomes today's midnight
                    // when doyNotToday is true, or tomorrow's midnight when it is false.
                    var timer = this.Account.DungeonTimer;
                    if (dungeonKeyPair.Key == DungeonType.Portal)
                    {
                        if (dungeonPortalDay == -1)
                        {
                            timer = dungeon.Timer;
                        }
                        else
                        {
                            timer = SFTools.doyNotToday(dungeonPortalDay)
                                ? DateTime.Now.Date
                                : DateTime.Now.Date.AddDays(1);
                        }
                    }
                    changed |= dungeon.Timer != (dungeon.Timer = timer);
                }
                catch (Exception e)
                {
                    // Logs a failure for one dungeon and goes on with the next.
                    this.Account.Log.writeLog($"Dungeon exception! {dungeonKeyPair.Key} possibly not recognized", LogWeight.Error,
                        LogSource.Account, e);
                }
            }

            return changed;
        }



        internal static Monster parseMonster(JsonNode rawMonster)
        {
            var maximumDamage = rawMonster.Get<long>("max_dmg");
            var minimumDamage = rawMonster.Get<long>("min_dmg");
            var level = rawMonster.Get<int>("level");
            var classType = rawMonster.Get("class", ClassType.Warrior);

            var armor = rawMonster.Get<int>("armor");
            // Armor 0 in the data is replaced by level times a class factor, so a level-100
            // Paladin gets 4500.
            var calculatedArmor = armor is not 0
                ? armor
                : (level * classType switch
                {
                    ClassType.Warrior or ClassType.Berserker or ClassType.DemonHunter => 50,
                    ClassType.Paladin => 45,
                    ClassType.Scout or ClassType.Assassin or ClassType.Druid or ClassType.Bard or ClassType.PlagueDoctor => 25,
                    ClassType.Mage or ClassType.WarMage or ClassType.Necromancer => 10,
                    _ => 0
                });

            var name = rawMonster.Get<string>("name");
            // The name is looked up as a resource key; if none matches, underscores become spaces,
            // and an empty result falls back to a generic name.
            var resolvedName = Resources.ResourceManager.GetString(name);
            if (string.IsNullOrEmpty(resolvedName))
                resolvedName = name.Replace("_", " ");
            if (string.IsNullOrEmpty(resolvedName))
                resolvedName = "Dungeon Monster";

            return new Monster
            {
                DungeonLevel = rawMonster.Get<int>("id"),
                Level = level,
                ClassType = classType,
                Armor = calculatedArmor,
                Life = rawMonster.Get<long>("life"),
                Dexterity = rawMonster.Get<long>("dexterity"),
                Intelligence = rawMonster.Get<long>("intelligence"),
                Strength = rawMonster.Get<long>("strength"),
                Stamina = rawMonster.Get<long>("constitution"),
                Luck = rawMonster.Get<long>("luck"),
                MaxDamage = maximumDamage,
                MinDamage = minimumDamage,
                Name = resolvedName,
            };
        }

        /// <summary>
        /// Returns null for empty input, a null result or any exception. Keys are matched to
        /// DungeonType without regard to case, and unmatched sections are logged and skipped.
        /// Monsters marked special "mirror" become MirrorMonster.
        /// </summary>
        internal static Dictionary<DungeonType, DungeonGlobalInfo> parseDungeonList(string rawValue)
        {
            if (string.IsNullOrEmpty(rawValue))
            {
                return null;
            }

            try
            {
                var rawDungeons = JsonSerializer.Deserialize(rawValue, SFSerializerContext.Default.DictionaryStringJsonObject);
                if (rawDungeons is null)
                {
                    return null;
                }
                var dungeons = new Dictionary<DungeonType, DungeonGlobalInfo>();
                foreach (var (key, section) in rawDungeons)
                {
                    if (key is null || !Enum.TryParse<DungeonType>(key, true, out var dungeonType))
                    {
                        Console.WriteLine("Unknown dungeon type: " + key);
                        Log.GeneralLog.writeLog("Could not parse dungeon file section " + key, LogWeight.Error, LogSource.Dungeon);
                        continue;
                    }
                    var monsters = section.Get<JsonArray?>("monsters", null).OfType<JsonNode>().Select(raw =>
                        raw.Get<string?>("special", null) == "mirror"
                            ? new MirrorMonster()
                            : parseMonster(raw))
                        .ToList();
                    var dungeon = new DungeonGlobalInfo
                    {
                        PossibleMonsters = monsters,
                        MaximumLevel = section.Get<int>("levels"),
                    };
                    dungeons.Add(dungeonType, dungeon);
                }
                return dungeons;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Log.GeneralLog.writeLog("Could not parse dungeons", LogWeight.Error, LogSource.Dungeon, e);
                return null;
            }
        }

        /// <summary>
        /// Loads on first access. .Result blocks the caller until the update finishes, and a null
        /// result or an exception yields an empty dictionary, so the value is never null.
        /// </summary>
        internal static readonly Lazy<Dictionary<DungeonType, DungeonGlobalInfo>> _dungeonGlobalInfos = new(() =>
        {
            try
            {
                return TorleLix.Updater.TorleLixUpdater.Instance.updateResource(Updater.RemoteResource.Dungeons, parseDungeonList).Result
                    ?? [];
            }
            catch (Exception e)
            {
                Log.GeneralLog.writeLog(e);
                return [];
            }
        });
    }

    /// <summary>
    /// Progress holds the already shifted value that updateDungeonProgress produces from the raw
    /// list.
    /// </summary>
    public struct DungeonData
    {
        public bool Unlocked { get; set; }
        public int Progress { get; set; }
    }

    internal struct DungeonGlobalInfo
    {
        public List<Monster> PossibleMonsters { get; set; }

        public int MaximumLevel { get; set; }
    }
}
