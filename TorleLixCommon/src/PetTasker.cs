/*
 * Automates an account's pets: feeding them with the player's fruit, unlocking the nest and
 * hatched pets, and running one pet arena fight when the next free fight comes due. Feeding walks
 * the fruit stock one element at a time, filters that element's pets by the settings, and feeds
 * the one that the chosen mode picks. Arena fights run on a background task, which waits for the
 * free fight time plus some random extra, then picks a habitat from the shared pet collection.
 * Only one arena task runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorleLix.Common;
using TorleLix.Properties;

namespace TorleLix.Common
{
    public class PetTasker : Tasker
    {
        /// <summary>
        /// Starts as a completed task, so the first call to startPetArenaThread always launches a
        /// fight.
        /// </summary>
        private Task PetFighterTask = Task.CompletedTask;

        public PetTasker(Account a) : base(a) { }
        protected override LogSource LogSource => LogSource.Pet;

        #region Feed pets

        /// <summary>
        /// Feeds at most one pet per fruit element that is in stock. Nothing happens when the feed
        /// mode is None or no fruit data is loaded.
        /// </summary>
        public void DoFeedPets(IEnumerable<Pet> pets)
        {
            Settings settings = Settings;
            if (settings.PetsFeedMode == PetFeedMode.None || RefAccount.PetCollection?.Fruits == null)
            {
                return;
            }

            Func<IEnumerable<Pet>, Pet> pickPet = settings.PetsFeedMode switch
            {
                PetFeedMode.None => static delegate {
                    return null;
                },
                PetFeedMode.LowestLevel => static (IEnumerable<Pet> candidates) => candidates.MinBy((Pet p) => (p.Level, -p.Index)),
                PetFeedMode.HighestLevel => static (IEnumerable<Pet> candidates) => candidates.MaxBy((Pet p) => (p.Level, p.Index)),
                PetFeedMode.HighestIndex => static (IEnumerable<Pet> candidates) => candidates.MaxBy((Pet p) => p.Index),
                PetFeedMode.PriorityList => delegate (IEnumerable<Pet> candidates)
                {
                    // Every candidate shares the element of the fruit being handled, so exactly
                    // one distinct element remains.
                    PetClass element = candidates.Select((Pet p) => p.Element).Distinct().Single();
                    IEnumerable<int> source = settings.GetPetFeedingPriority(element).Select((int number) => Pet.IndexFromNumber(element, number));
                    // The join keeps the order of the priority list, so the first listed pet that
                    // is feedable is returned, or null if none is.
                    return (from index in source
                            join pet in candidates on index equals pet.Index
                            select pet).FirstOrDefault();
                },
            };
            int exploredPets = RefAccount.PetCollection.NumberOfExploredPets.Sum();
            // The level cap rises once enough pets are explored: 99 explored pets gives a cap of
            // 100, and 100 gives 200.
            int maxLevel = ((exploredPets >= 100) ? 200 : 100);
            // Pets may be fed 9 times a day during the pet day sub-event, otherwise 3.
            int fedLimit = RefAccount.SubEvent.HasFlag(SubEvent.PetDay) ? 9 : 3;
            using var enumerator = RefAccount.PetCollection.Fruits.Where((KeyValuePair<PetClass, int> p) => p.Value >= 1).GetEnumerator();
            while (enumerator.MoveNext())
            {
                var (petType, _) = enumerator.Current;
                // The total count of fruit across all elements, recomputed on each pass and passed
                // to FeedIt.
                int feedsMax = RefAccount.PetCollection.Fruits.Sum((KeyValuePair<PetClass, int> p) => p.Value);
                IEnumerable<Pet> candidates = pets.Where((Pet p) => p.Element == petType);
                // Class exclusions only apply to the level and index modes. The priority list
                // ignores them.
                if (settings.PetsFeedMode is PetFeedMode.LowestLevel or PetFeedMode.HighestLevel or PetFeedMode.HighestIndex)
                {
                    ExcludeClass petsFeedIgnore = settings.PetsFeedIgnore;
                    if (petsFeedIgnore.HasFlag(ExcludeClass.Mage))
                    {
                        candidates = candidates.Where((Pet p) => p.Class != ClassType.Mage);
                    }
                    if (petsFeedIgnore.HasFlag(ExcludeClass.Scout))
                    {
                        candidates = candidates.Where((Pet p) => p.Class != ClassType.Scout);
                    }
                    if (petsFeedIgnore.HasFlag(ExcludeClass.Warrior))
                    {
                        candidates = candidates.Where((Pet p) => p.Class != ClassType.Warrior);
                    }
                }
                // Materialised here so the later counts and filters do not re-run the class
                // filters.
                candidates = candidates.ToList();
                // When enough pets have already been fed today, only those pets stay eligible. For
                // example, with a limit of 2 and two pets fed, no third pet is started.
                if (settings.PetFeedMaxAmountEnable && candidates.Count((Pet p) => p.FedToday > 0) >= settings.PetFeedMaxAmount)
                {
                    candidates = candidates.Where((Pet p) => p.FedToday > 0);
                }
                Pet[] feedable = candidates.Where((Pet p) => p.Element == petType && p.Level > 0 && p.Level < maxLevel && p.FedToday < fedLimit).ToArray();
                if (feedable.Length == 0)
                {
                    // An element whose pets are all capped or fed out is skipped; later fruit
                    // types are still handled on this call.
                    continue;
                }
                pickPet(feedable)?.FeedIt(feedsMax);
            }
        }
        #endregion
        #region Pet pickup/open nest
        public static void UsePetFeature(List<UnlockableFeature> unlockableFeatures, Action<ICommand> send, Action<string, LogWeight, LogSource> log)
        {
            // Loops over a copy of the matching features, so changes to the list during the loop
            // do not disturb enumeration.
            foreach (var feature in unlockableFeatures.Where(static f => f.Type is UnlockableFeatureType.PetNest or UnlockableFeatureType.Pet).ToList())
            {
                send(new UnlockFeatureCommand(feature.Type, feature.SubType));

                string msg = feature.Type switch
                {
                    UnlockableFeatureType.PetNest => Resources.PetNestActivated,
                    UnlockableFeatureType.Pet => string.Format(Resources.PetHatched, ((PetClass)((feature.SubType / 20) + 1)).LocalizedName()),
                    _ => ""
                };
                log(msg, LogWeight.Info, LogSource.Pet);
            }
        }
        #endregion
        #region Pet arena
        public async Task DoPetArenaFight()
        {
            if (!RefAccount.Settings.PetArenaEnable)
            {
                return;
            }

            PetCollection petCollection = RefAccount.PetCollection;
            TimeSpan wait = petCollection.NextFreeFight - DateTime.Now;
            // Adds 1–2 minutes and 1–49 seconds, since Next's upper bound is exclusive. If the
            // free fight is already overdue by more than that, there is no wait.
            wait = wait.Add(TimeSpan.FromMinutes(Random.Shared.Next(1, 3)));
            wait = wait.Add(TimeSpan.FromSeconds(Random.Shared.Next(1, 50)));
            if (wait > TimeSpan.Zero)
            {
                await Task.Delay(wait);
            }
            // Checked after the delay because the account may have stopped while waiting.
            if (RefAccount.IsActive)
            {
                // Sums pet levels per habitat that has not fought yet, ordered weakest first.
                var habitats = petCollection.Pets.Where((KeyValuePair<int, Tuple<PetClass, Pet>> p) => !petCollection.HabitatFightsDone[p.Value.Item1]).GroupBy((KeyValuePair<int, Tuple<PetClass, Pet>> p) => p.Value.Item1).Select((IGrouping<PetClass, KeyValuePair<int, Tuple<PetClass, Pet>>> g) => (habitat: g.Key, level: g.Sum((KeyValuePair<int, Tuple<PetClass, Pet>> p) => p.Value.Item2.Level))).OrderBy(h => h.level)
                    .ToList();
                PetClass petClass = GetHabitatToFightWith(habitats);
                // With no rule matching, the weakest unfought habitat is used.
                if (petClass == default && habitats.Count > 0)
                {
                    petClass = habitats[0].habitat;
                }
                if (petClass != default)
                {
                    RefAccount.Send(new PetPVPFightCommand(petCollection.EnemyID, petClass));
                }
                else
                {
                    RefAccount.Log.writeLog("Error while choosing habitat to fight in pet arena", LogWeight.Warn, LogSource.Pet);
                }
            }
        }

        private PetClass GetHabitatToFightWith(List<(PetClass habitat, int level)> habitats)
        {
            PetCollection collection = RefAccount.PetCollection;
            int enemyLevel = collection.EnemyLevelTotal;
            // Without any level 200 pet, the weakest habitat whose total level beats the enemy's
            // total is chosen.
            if (!collection.Pets.Any((KeyValuePair<int, Tuple<PetClass, Pet>> p) => p.Value.Item2.Level >= 200))
            {
                return habitats.FirstOrDefault((z) => z.level > enemyLevel).habitat;
            }
            var enemyPetCount = collection.EnemyPetCount;
            foreach (var foundHabitat in habitats)
            {
                var habitat = foundHabitat.habitat;
                var level = foundHabitat.level;
                var ownPetCount = collection.Pets.Count((KeyValuePair<int, Tuple<PetClass, Pet>> p) => p.Value.Item1 == habitat);
                // Otherwise, the weakest habitat that beats the enemy level and has at least as
                // many pets as the enemy is chosen.
                if (level > enemyLevel && ownPetCount >= enemyPetCount)
                {
                    return habitat;
                }
            }
            // Falls back to the weakest habitat if any habitat has no more than enemyPetCount + 2
            // pets. Otherwise a habitat must lead by at least 20 levels, or default is returned.
            if (habitats.Any((z) => enemyPetCount + 2 >= collection.Pets.Count((KeyValuePair<int, Tuple<PetClass, Pet>> p) => p.Value.Item1 == z.habitat)))
            {
                return habitats[0].habitat;
            }
            return habitats.FirstOrDefault((z) => z.level >= enemyLevel + 20).habitat;
        }

        public void startPetArenaThread()
        {
            // Refuses to start while a previous fight task is still running.
            if (PetFighterTask is not null and { IsCompleted: false }) return;
            PetFighterTask = Task.Run(DoPetArenaFight);
        }
        #endregion
    }
}
