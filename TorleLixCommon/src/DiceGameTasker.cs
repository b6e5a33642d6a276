/*
 * Runs the account's dice mini-game. doDiceGame keeps starting games while the settings, the pet
 * collection and an unlocked Tower allow it. Each PlayGame call asks getNextRollDiceType for a
 * free or hourglass roll. It makes a first roll with nothing kept, keeps the most frequent die
 * from the priority list and rerolls the rest through playRound. playRound logs the outcome and
 * any reward, and it resets DiceGame on every path, so the next game begins at its first round.
 */
using TorleLix.Properties;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TorleLix.Common
{
    public class DiceGameTasker : Tasker
    {
        override protected LogSource LogSource => LogSource.DiceGame;
        private Account account;

        public DiceGameTasker(Account a) : base(a) { account = a; }

        /// <summary>
        /// Caps hourglass games at the setting but keeps them below MaxGames, leaving one game for
        /// the free roll. For example, a setting of 10 with MaxGames 5 gives 4.
        /// </summary>
        public int DiceGameMaxHourglassTries => Math.Min(Settings.DiceGameMaxHourGlassTry, DiceGame.MaxGames - 1);

        public DiceGame DiceGame => account.DiceGame;

        public async Task doDiceGame()
        {
            // If baseplaying conditions are satisfied otherwise exit if game has been played for the maximum amount
            var canPlay = true;
            var gamesPlayed = 0;
            // The loop ends on failed base conditions, on a false result from PlayGame, or after
            // MaxGames attempts, even if GamesLeft is still positive.
            while (areBaseConditionsSatisfied() && canPlay && gamesPlayed < DiceGame.MaxGames)
            {
                canPlay = await PlayGame();
                gamesPlayed++;
                // Waits 300 to 1399 ms between games, because the upper bound of Next is
                // exclusive.
                await Task.Delay(Random.Shared.Next(300, 1400));
            }
        }

        private async Task<bool> PlayGame()
        {
            var rollDiceType = getNextRollDiceType();
            // None means no free roll is due and no hourglass roll can be paid for, so doDiceGame
            // stops.
            if (rollDiceType == RollDiceType.None)
            {
                return false;
            }
            var round = 1;
            DiceType[] dices;

            if (DiceGame.IsCurrentlyFirstRound)
            {
                this.LogInfo(string.Format(Resources.DiceGameRoundBegin, round));

                // Sells once to make room; if the bag is still full, the game is abandoned and the
                // loop ends.
                if (this.RefAccount.Bag.IsFull) { this.RefAccount.Bag.Sell(); }
                if (this.RefAccount.Bag.IsFull)
                {
                    this.LogWarn(Resources.inventarVollDiceGame);
                    return false;
                }

                // The empty dice array keeps nothing on the first roll; the outcome is checked
                // through DiceGame.LatestDices, not through the response body.
                var response = RefAccount.Send(new RollDiceCommand(rollDiceType, []));

                if (response.IsError || DiceGame.LatestDices == null || DiceGame.LatestDices.Count == 0)
                {
                    this.LogError($"Error occured during the first free dice game roll: {response.ErrorString}");
                    return false;
                }

                this.LogInfo($"    {string.Format(Resources.DiceGameRoundTypeResult, round, string.Join(", ", DiceGame.LatestDices.Select(x => new DiceGameDiceType(x).Name)))}");

                // When every die equals the first one, a further free round with nothing kept is
                // played; if it wins, the game ends here, otherwise the code falls through and, as
                // that round has reset the dice, the game ends at the check below.
                if (DiceGame.LatestDices.All(d => d == DiceGame.LatestDices[0]) && playRound(RollDiceType.Free, [], ++round))
                {
                    return true;
                }
            }

            await Task.Delay(Random.Shared.Next(2000, 4000));

            // Reads the priority list only up to the first None entry; later entries are ignored.
            var relevantTypesFromSetting = Settings.DiceGamePriority
                                            .TakeWhile(e => e.DiceType != DiceType.None)
                                            .Select(e => e.DiceType).ToList();

            // The extra round of equal dice has ended the game; later games may still be played.
            if (DiceGame.LatestDices == null)
            {
                return true;
            }
            var countable = DiceGame.LatestDices.Where(relevantTypesFromSetting.Contains);
            // The most frequent listed type wins, and ties go to the earlier priority entry. With
            // priority [A, B] and dice B, B, A, A, C, both groups count 2 and A has index 0, so A
            // is kept. With no listed die, FirstOrDefault returns default(DiceType).
            var highestMatchingType = countable
                                        .GroupBy(e => e)
                                        .OrderByDescending(grp => grp.Count())
                                        .ThenBy(grp => relevantTypesFromSetting.FindIndex(e => e == grp.Key))
                                        .Select(grp => grp.Key).FirstOrDefault();

            // Positions holding the kept type stay as they are, and every other position becomes
            // RollAgain.
            dices = DiceGame.LatestDices.Select(dix => dix == highestMatchingType ? dix : DiceType.RollAgain).ToArray();

            // The round's result is ignored; returning true lets doDiceGame go on to the next
            // game.
            playRound(RollDiceType.Free, dices, ++round);
            return true;
        }

        private bool areBaseConditionsSatisfied()
        {
            return
                Settings.DiceGameActive
                && this.DiceGame is not null
                && this.DiceGame.GamesLeft > 0
                && RefAccount.PetCollection is not null
                && RefAccount.DungeonCollection[DungeonType.Tower].IsUnlocked;
        }

        private RollDiceType getNextRollDiceType()
        {
            // gamesPlayed is derived from GamesLeft. The hourglass budget subtracts the games
            // after the first free one. For example, a cap of 4, MaxGames 5 and GamesLeft 3 give
            // gamesPlayed 2 and 4 - (2 - 1) = 3 tries.
            var gamesPlayed = this.DiceGame.MaxGames - this.DiceGame.GamesLeft;
            var possibleHourGlassTries = this.DiceGameMaxHourglassTries - (gamesPlayed - 1);

            // && binds tighter than ||: the roll is free for the first game, or when the free
            // timer has passed and server time is later than 00:15.
            if (gamesPlayed == 0 || this.DiceGame.NextFreeGame < DateTime.Now && this.RefAccount.Server.CurrentTime.TimeOfDay > TimeSpan.FromMinutes(15))
            {
                return RollDiceType.Free;
            }
            // Requires at least as many quicksand glasses as the remaining hourglass tries, so 3
            // tries need 3 or more glasses.
            if (gamesPlayed > 0 && possibleHourGlassTries > 0 && RefAccount.QuickSandGlassAmount >= possibleHourGlassTries)
            {
                return RollDiceType.Hourglass;
            }
            return RollDiceType.None;
        }

        private bool playRound(RollDiceType rollDiceType, DiceType[] dices, int round)
        {
            // None entries are left out of the action log; RollAgain entries are logged by name.
            this.LogInfo(string.Format(Resources.DiceGameRoundTypeActionLog, round, string.Join(", ", dices.Where(t => t != DiceType.None).Select(x => new DiceGameDiceType(x).Name))));

            var response = this.DiceGame.RollDice(rollDiceType, dices);
            if (response.IsError)
            {
                this.LogError($"Error occured during a dice game roll: {response.ErrorString}");
                this.DiceGame.ResetGame();
                return false;
            }

            this.LogInfo("    " + string.Format(Resources.DiceGameRoundTypeResult, round, string.Join(", ", this.DiceGame.LatestDices.Select(x => new DiceGameDiceType(x).Name))));

            bool ret;
            // A missing DiceReward means the roll lost.
            if (response.DiceReward is not DiceReward r)
            {
                // sadly, you did not win anything
                this.LogInfo(Resources.DiceGameLost);
                ret = false;
            }
            else
            {
                // Reports the size of the largest group of equal dice as the match count.
                var diceCount = this.DiceGame.LatestDices.GroupBy(i => i).OrderByDescending(grp => grp.Count()).First().Count();
                this.LogInfo(string.Format(Resources.DiceGameWon, new DiceGameDiceType(r.Type).Name, r.Amount.Pretty(), diceCount));
                ret = true;
            }

            // Resets after both win and loss, just as the error path does.
            this.DiceGame.ResetGame();

            return ret;

        }
    }

    public class DiceReward
    {
        public DiceType Type { get; set; }
        public double Amount { get; set; }
    }
}
