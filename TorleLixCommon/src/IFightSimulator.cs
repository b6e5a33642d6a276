/*
 * Contract for the fight simulator, together with one process-wide instance that is built lazily.
 * The first read of Instance checks GlobalSettings.Settings.UseCaching once and creates either
 * CachedFightSimulator or FightSimulator. Changing the setting later does not swap the instance.
 * The members cover duels between two fighters, item and gem checks, comparing two versions of a
 * fighter against the same target, guild and raid fights, and single damage-reduction and
 * crit-chance calculations.
 */
using System;

namespace TorleLix.Common;
public interface IFightSimulator
{
    /// <summary>
    /// Provides even before the simulator instance is created the possibility to reset
    /// </summary>
    private static readonly Lazy<IFightSimulator> _instance = new Lazy<IFightSimulator>(() =>
    {
        // The caching choice is fixed at first access to Instance.
        return GlobalSettings.Settings.UseCaching ? new CachedFightSimulator() : new FightSimulator();
    });

    /// <summary>
    /// Lazy with a factory uses thread-safe execution and publication by default, so concurrent
    /// first reads share one instance.
    /// </summary>
    public static IFightSimulator Instance => _instance.Value;

    /// <summary>
    /// decides how many rounds the simulator will simulate a fight (7 = default)
    /// </summary>
    public int MaxSimulatedRounds { get; set; }

    /// <summary>
    /// the character have rage (makes a x-time more powerful hit
    /// one round is calculated with a probability of 1/4 from the character direct, epic and golem, see DirictFighterPowerUpHit/EpicHit/GolemHit
    /// </summary>
    public double RageBonus { get; set; }

    /// <summary>
    /// simulates the base simulation with two IFighters and their skills
    /// </summary>
    /// <param name="pPal"></param> equippable fighter (character)
    /// <param name="pFoe"></param> target
    /// <param name="skillBoniPal"></param> skills of the character
    /// <param name="skillBoniFoe"></param> skills of the target
    /// <param name="simType"></param> which value should be returned by the simulator
    /// <param name="decreaseLife"></param> if the result is doubted, lets the simulator generate worse predictions (first approach: -10%) Preferably not used
    /// <returns>the win chance of pPal</returns>
    public double simulate(IFighter pPal, IFighter pFoe,
        (DSkillJar highestSkills, DSkillJar wearSkill) skillBoniPal,
        (DSkillJar highestSkills, DSkillJar wearSkill) skillBoniFoe,
        SimulationType simType = SimulationType.WinChance, bool decreaseLife = false);

    /// <summary>
    /// Checks if an equipped character gets stronger after equipping a item or a set of items in a position or a gem at a specific position
    /// </summary>
    /// <param name="pal"></param> Character with all items maybe plus the items (if the items should be equipped) of the param simItems
    /// <param name="simItems"></param> Tripple of items, gem and ItemType, the first item is a item the character already wears, the second is a second item or the specific gem as weapon (the ItemType is NONE), the last item is the alternative item for the second item
    /// <param name="simFoes"></param> Targets
    /// <param name="charBoni"></param> character skill package (post and pre potion)
    /// <param name="foeBoni"></param> target skill package(s) (list = several context)
    /// <param name="gem"></param> a gem for a slot of pal
    /// <param name="position"></param> a slot of pal where the gem should be equipped
    /// <param name="simType"></param> simulation type for the return value
    /// <returns></returns>
    public double[] checkItem(IEquippableFighter pal, (IItem, IItem, IItem) simItems, IFighter[] simFoes,
        (DSkillJar highestSkills, DSkillJar wearSkill) charBoni,
        (DSkillJar highestSkills, DSkillJar wearSkill) foeBoni, Gem gem = null, ItemType position = ItemType.None,
        SimulationType simType = SimulationType.WinChance);

    /// <summary>
    /// Runs oldAcc and newAcc against the same target with the same bonus packages, so only the
    /// fighter differs between the two runs.
    /// </summary>
    public double Compare(IFighter oldAcc, IFighter newAcc, IFighter target,
        (DSkillJar highestSkills, DSkillJar wearSkill) accBoni,
        (DSkillJar highestSkills, DSkillJar wearSkill) targetBoni, SimulationType simType = SimulationType.WinChance);

    /// <summary>
    /// Both reverse methods take two fighters and one damage number and return an int.
    /// </summary>
    public int reverseSimulateWeaponDamage(IFighter pPal, IFighter pFoe, int foeDamage);

    public int reverseSimulateArmor(IFighter pPal, IFighter pFoe, int palDamage);

    public void reset();

    /// <summary>
    /// Unlike the duel overload, both guild overloads need simType passed explicitly.
    /// </summary>
    public double simulate(Guild g1, Guild g2, SimulationType simType);

    public double simulate(Guild guild, GuildRaid raid, SimulationType simType);

    public double CalculateDamageReduction(IFighter pal, IFighter foe);
    /// <summary>
    /// Works on a raw luck value and a level rather than on IFighter objects.
    /// </summary>
    public double CalculateCritChance(long yourLuck, int enemyLevel);
}
