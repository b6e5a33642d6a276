/*
 * Turns the server's flat pet record into per-element counts, explored totals, habitat fight
 * flags, arena enemy data and a dictionary of 100 pets keyed 1 to 100, in blocks of 20 per
 * element. updateOwnPets must run first: until it does, Pets is null, enumeration yields nothing
 * and updatePetStats cannot find a pet. After building the pets, it writes one factor per element
 * into Account.PetFactors and recalculates every pet. It then passes the explored counts to the
 * dungeon tasker and the skill values to the account.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#nullable enable
namespace TorleLix.Common;

public class PetCollection(Account acc) : GameElement("PetCollection", acc), IEnumerable<Pet>
{
    public int TotalNumberOfCollectedPets { get; private set; }
    public int[]? NumberOfCollectedPets { get; private set; }
    public int[]? NumberOfExploredPets { get; private set; }

    public int[]? LevelOfNextPetToExplore { get; private set; }

    public Dictionary<PetClass, int>? Fruits { get; set; }
    public int Honor { get; private set; }
    public int Rank { get; private set; }
    public Dictionary<int, Tuple<PetClass, Pet>>? Pets { get; private set; }
    public int EnemyID { get; private set; }
    public int EnemyLevelTotal { get; private set; }
    public int EnemyPetCount { get; private set; }
    public DateTime NextFreeFight { get; private set; }
    public DateTime EnemyRerollDate { get; private set; }
    public Dictionary<PetClass, bool>? HabitatFightsDone { get; private set; }

    /// <summary>
    /// Ignores pets at level 0 or 1 and groups the rest by element. Within each group it sorts by
    /// level plus four times NumberFromIndex, highest first, and keeps at most three.
    /// </summary>
    public IEnumerable<Pet> TopThreePetsPerElements =>
        this.Where(p => p.Level > 1)
            .GroupBy(p => p.Element)
            .SelectMany(g => g
                .OrderByDescending(p => p.Level + Pet.NumberFromIndex(p.Element, p.Index) * 4)
                .Take(3));

    public void updateOwnPets(string raw)
    {
        var fields = SFTools.MakeList(raw);
        // Every value is read by fixed position, up to index 254, so a shorter list throws
        // IndexOutOfRangeException.
        var petData = fields.Select(value => SFTools.ConvertToInt64(value)).ToArray();
        TotalNumberOfCollectedPets = (int)petData[103];
        // Indexed below by element value minus one, so element values 1 to 5 use slots 0 to 4.
        NumberOfExploredPets = [(int)petData[210], (int)petData[211], (int)petData[212], (int)petData[213], (int)petData[214]];
        HabitatFightsDone = new Dictionary<PetClass, bool>
            {
                {PetClass.Shadow, petData[223] == 1},
                {PetClass.Light, petData[224] == 1},
                {PetClass.Earth, petData[225] == 1},
                {PetClass.Fire, petData[226] == 1},
                {PetClass.Water, petData[227] == 1}
            };
        EnemyID = (int)petData[231];
        NextFreeFight = Account.Server.GetLocalTime(petData[232]);

        Rank = (int)petData[233];
        Honor = (int)petData[234];
        EnemyPetCount = (int)petData[235];
        EnemyLevelTotal = (int)petData[236];
        EnemyRerollDate = Account.Server.GetLocalTime(petData[237]);

        LevelOfNextPetToExplore = [(int)petData[238], (int)petData[239], (int)petData[240], (int)petData[241], (int)petData[242]];

        Skills skills = new(new SkillJar(petData[250], petData[251], petData[252], petData[253], petData[254]));

        Account.PetFactors = new double[5];
        NumberOfCollectedPets = new int[5];
        
        // For pet i, the level is at petData[1 + i] and the second value is at petData[109 + i],
        // so pets 1 to 100 read positions 2 to 101 and 110 to 209.
        Pets = Enumerable.Range(1, 100).ToDictionary(
            i => i,
            i => Tuple.Create(
                Pet.PetGetElementFromIndex(i),
                new Pet(Account, i, (int)petData[1 + i],
                    (int)petData[109 + i],
                    PetExplorable(i, NumberOfExploredPets[(int)Pet.PetGetElementFromIndex(i) - 1], (int)petData[1 + i]), true)
        ));

        for (var a = 0; a < 5; a++)
        {
            var number = 0;
            var num100 = 0;
            var num150 = 0;
            var num200 = 0;
            for (var index = 0; index < 20; index++)
            {
                // Element block a holds pet ids a*20+1 to a*20+20, for example 21 to 40 when a is
                // 1.
                var level = Pets[index + a * 20 + 1].Item2.Level;
                if (level > 0)
                {
                    number++;
                    if (level >= 100)
                    {
                        num100++;
                    }

                    if (level >= 150)
                    {
                        num150++;
                    }

                    if (level >= 200)
                    {
                        num200++;
                    }
                }
            }

            // Each owned pet counts 1, plus 0.5 at level 100, 0.25 more at 150 and 0.25 more at
            // 200. For example, 20 owned, 10 at 100 or more, 4 at 150 or more and 2 at 200 gives
            // 20+5+1+0.5 = 26.5, which floors to 26 and becomes 0.26. The largest possible value
            // is 40/100 = 0.40.
            Account.PetFactors[a] = Math.Round((Math.Floor(number + num100 * 0.5 + num150 * 0.25 + num200 * 0.25)) / 100.0,2);

            NumberOfCollectedPets[a] = number;
        }
        
        // Runs only after all 100 pets and all five PetFactors exist.
        foreach (var pet in this)
        {
            pet.recalcProperties();
        }

        // Request Dungeon progress
        Account.Taskers.Dungeon.UpdatePetDungeons(NumberOfExploredPets);

        // Request own Skills
        Account.updatePetSkills(skills);
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Yields no pets while Pets is null.
    /// </summary>
    public IEnumerator<Pet> GetEnumerator() => 
        (Pets?.Values.Select(t => t.Item2) ?? []).GetEnumerator();

    /// <summary>
    /// The first value is the pet id and must be a key from 1 to 100 in an already loaded Pets
    /// dictionary.
    /// </summary>
    internal void updatePetStats(string ownpetstats)
    {
        var stats = SFTools.MakeList(ownpetstats).Select(value => SFTools.ConvertToInt64(value)).ToArray();
        var id = (int)stats[0];
        Pets[id].Item2.update(stats);
    }

    /// <summary>
    /// A pet is explorable only while unowned, at level 0, and only if its position in its element
    /// is at most the larger of the explored count and 3. With 0 explored, positions 1 to 3
    /// qualify; with 10 explored, positions 1 to 10 qualify.
    /// </summary>
    internal static bool PetExplorable(int i, int numberofExploredPets, int level)
    {
        return (level == 0 && !(Math.Max(numberofExploredPets, 3) < GetIndexOfElement(i)));
    }

    /// <summary>
    /// Reduces a pet id to its 1-to-20 position within its element: 40 gives 20 and 41 gives 1.
    /// Values of 20 or below, including zero or negative ones, come back unchanged.
    /// </summary>
    internal static int GetIndexOfElement(int i)
    {
        while (i > 20)
            i -= 20;
        return i;
    }
}
