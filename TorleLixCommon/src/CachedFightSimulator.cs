/*
 * Wraps one shared FightSimulator and caches checkItem results in a dictionary keyed by two 64-bit
 * hashes: one for the fighter's stats and one for the item and gem combination. Every other member
 * forwards straight to the shared simulator. Each key string is recorded under its hash before the
 * hash is used, and once two different strings share a hash the cache is bypassed for that call.
 * An hourly timer drops entries older than an hour, and reset empties the cache; both take the
 * same lock on the dictionary that checkItem holds while filling it.
 */
using System.Collections.Concurrent;
using System.Timers;

namespace TorleLix.Common;

public class CachedFightSimulator : IFightSimulator
{
    public CachedFightSimulator() {
        // 3600000 ms is one hour. The timer fires every hour while the instance lives, because
        // AutoReset defaults to true, and Timer_Elapsed runs on a thread-pool thread.
        timer = new System.Timers.Timer(3600000);
        timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
        timer.Start();
    }

    /// <summary>
    /// The field is static and Lazy, so all instances share one FightSimulator, created on first
    /// use. Setting MaxSimulatedRounds or RageBonus through any instance therefore changes it for
    /// every instance.
    /// </summary>
    private static readonly Lazy<FightSimulator> simulator = new(() => new FightSimulator());
    private static FightSimulator Simulator { get { return simulator.Value; } }

    public System.Timers.Timer Timer { get { return timer; } }

    public int MaxSimulatedRounds { get => Simulator.MaxSimulatedRounds; set => Simulator.MaxSimulatedRounds = value; }

    public double RageBonus { get => Simulator.RageBonus; set => Simulator.RageBonus = value; }

    private readonly System.Timers.Timer timer;
    /// <summary>
    /// The key is (fighter hash, item hash). The value holds the simulation result and the
    /// LastAccess time that the hourly eviction reads. Concurrent, because hits are read without
    /// the lock while another thread fills or evicts.
    /// </summary>
    private readonly ConcurrentDictionary<Tuple<long, long>, CacheEntry> cache = new();
    /// <summary>
    /// Maps each hash to every distinct string seen for it; more than one string under a hash means
    /// a collision.
    /// </summary>
    private readonly Dictionary<long, List<string>> collisionCache = [];
    private readonly Lock collisionCacheWriteLock = new();

    /// <summary>
    /// Records value under hash and returns true once that hash has been seen with at least two
    /// distinct strings. The whole check holds collisionCacheWriteLock, so no caller reads the
    /// dictionary or a list while another writes it, and the same string is added only once.
    /// Each new colliding string is logged and appended to Collisions.txt in the working
    /// directory. Example: hash 1F first seen with "a" gives a count of 1 and false; a later "b"
    /// gives a count of 2, one log line, and true from then on.
    /// </summary>
    private bool CheckCollisionHash(long hash, string value, string source) {
        using var scope = this.collisionCacheWriteLock.EnterScope();
        if(!(collisionCache.ContainsKey(hash) && collisionCache[hash].Contains(value))) {
            if(!collisionCache.ContainsKey(hash)) {
                using(this.collisionCacheWriteLock.EnterScope()) {
                    if(!collisionCache.ContainsKey(hash)) {
                        collisionCache.Add(hash, []);
                    }
                }
            }

            if(!collisionCache[hash].Contains(value)) {
                using(this.collisionCacheWriteLock.EnterScope()) {
                    if(!collisionCache[hash].Contains(value)) {
                        collisionCache[hash].Add(value);
                        var cnt = collisionCache[hash].Count;
                        if(cnt > 1) {
                            Log.GeneralLog.writeLog($"{cnt} Collisions from {source} found for hash {hash:X}", LogWeight.Error, LogSource.Account);
                            File.AppendAllText("Collisions.txt", $"{cnt} Collisions from {source} found for hash {hash:X}" + Environment.NewLine);
                        }
                    }
                }
            }
        } else {
            return collisionCache[hash].Count > 1;
        }
        return collisionCache[hash].Count > 1;
    }

    public double CalculateCritChance(long yourLuck, int enemyLevel) => Simulator.CalculateCritChance(yourLuck, enemyLevel);

    public double CalculateDamageReduction(IFighter pal, IFighter foe) => Simulator.CalculateDamageReduction(pal, foe);

    /// <summary>
    /// The cache key covers the fighter hash plus Item1, Item2 and the gem only. simFoes, the boni,
    /// position, simType and Item3 do not enter the key, so a call that differs only in these
    /// returns the stored result.
    /// </summary>
    public double[] checkItem(IEquippableFighter pal, (IItem, IItem, IItem) simItems, IFighter[] simFoes, (DSkillJar, DSkillJar) charBoni, (DSkillJar, DSkillJar) foeBoni, Gem gem = null, ItemType position = ItemType.None, SimulationType simType = SimulationType.WinChance) {
        // palCheck is only used for collision detection against palHash. palHash comes from
        // Get64HashCode, not from hashing this string.
        string palCheck = getStatsString(pal);
        long palHash = pal.Get64HashCode();
        bool hasCollision = CheckCollisionHash(palHash, palCheck, "CharComp");

        // An empty array means a miss. It is returned both when the key is absent and when any
        // collision was seen, so collided keys are always simulated again. It also means a
        // simulator result of length zero is never served from the cache.
        double[] getValueIfPossible(Tuple<long, long> charItemHash) {
            if(cache.TryGetValue(charItemHash, out var entry) && !hasCollision) {
                entry.LastAccess = DateTime.Now;
                return entry.Result;
            }
            return [];
        }

        // Item2 and gem may be null and then leave empty segments: with both null the text is
        // Item1's short string followed by "---". Item1 must not be null, because ToShortString is
        // called on it directly.
        string itemCheck = $"{simItems.Item1.ToShortString()}-{simItems.Item2?.ToShortString()}-{gem?.GemType}-{gem?.Value}";

        long itemHash = HashGen.GetHashCodeInt64(itemCheck);

        hasCollision = hasCollision || CheckCollisionHash(itemHash, itemCheck, "ItemComp");

        Tuple<long, long> charItemHash = new(palHash, itemHash);
        var result = getValueIfPossible(charItemHash);
        if(result.Length == 0) {
            // Checks a second time under lock(cache), so two threads that miss together simulate
            // only once.
            lock(cache) {
                result = getValueIfPossible(charItemHash);
                if(result.Length == 0) {
                    result = Simulator.checkItem(pal, simItems, simFoes, charBoni, foeBoni, gem, position, simType);

                    // The key can already be present when a collision forced a miss. TryAdd would
                    // keep the old entry in that case, so the entry is overwritten instead.
                    if(cache.ContainsKey(charItemHash)) {
                        cache[charItemHash] = new CacheEntry(result);
                    } else {
                        cache.TryAdd(charItemHash, new CacheEntry(result));
                    }
                    return result;
                } else {
                    return result;
                }
            }
        } else {
            return result;
        }
    }

    public int reverseSimulateArmor(IFighter pPal, IFighter pFoe, int palDamage) => Simulator.reverseSimulateArmor(pPal, pFoe, palDamage);

    public int reverseSimulateWeaponDamage(IFighter pPal, IFighter pFoe, int foeDamage) => Simulator.reverseSimulateWeaponDamage(pPal, pFoe, foeDamage);

    public double simulate(IFighter pPal, IFighter pFoe, (DSkillJar, DSkillJar) skillBoniPal, (DSkillJar, DSkillJar) skillBoniFoe, SimulationType simType = SimulationType.WinChance, bool decreaseLife = false) 
        => Simulator.simulate(pPal, pFoe, skillBoniPal, skillBoniFoe, simType, decreaseLife);

    public double simulate(Guild g1, Guild g2, SimulationType simType) => Simulator.simulate(g1, g2, simType);

    public double simulate(Guild guild, GuildRaid raid, SimulationType simType) => Simulator.simulate(guild, raid, simType);

    public double Compare(IFighter oldAcc, IFighter newAcc, IFighter target, (DSkillJar, DSkillJar) accBoni, (DSkillJar, DSkillJar) targetBoni, SimulationType simType = SimulationType.WinChance) => Simulator.Compare(oldAcc, newAcc, target, accBoni, targetBoni, simType);

    /// <summary>
    /// Removes entries whose LastAccess is more than an hour old. The keys are copied to a list
    /// first, so nothing is removed while the entries are enumerated.
    /// </summary>
    private void Timer_Elapsed(object sender, ElapsedEventArgs e) {
        lock(cache) {
            var deadline = DateTime.Now.AddHours(-1);
            foreach(var h in cache.Where(kvp => kvp.Value.LastAccess < deadline).Select(kvp => kvp.Key).ToList()) {
                cache.TryRemove(h, out _);
            }
        }
    }

    public void reset() {
        lock(cache) {
            cache.Clear();
        }
    }

    /// <summary>
    /// LastAccess starts at the moment the entry is created. A class, so that a hit updates the
    /// stored entry rather than a copy.
    /// </summary>
    private sealed class CacheEntry(double[] result) {
        public double[] Result { get => result; private set => result = value; }
        public DateTime LastAccess { get => lastAccess; set => lastAccess = value; }
        private double[] result = result;
        private DateTime lastAccess = DateTime.Now;
    }

    #region Helper methods

    /// <summary>
    /// Joins level, stats, armor, average weapon damage and the enchantment flags as an int,
    /// separated by dashes. The result is used only as collision-check text.
    /// </summary>
    private string getStatsString(IEquippableFighter target) => $"{target.getLevel()}-{target.getPortalDamageModifier()}-{target.getLife()}-{target.getMaxDamage()}-{target.getStrength()}-{target.getIntelligence()}-{target.getDexterity()}-{target.getStamina()}-{target.getLuck()}-{target.getArmor()}-{target.getAverageWeaponDamage()}-{(int)target.GetEnchantments()}";

    #endregion
}
