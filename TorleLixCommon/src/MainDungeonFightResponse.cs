/*
 * Builds the fight response through the base constructor, then looks up the called dungeon on the
 * account and writes it to the dungeon log.
 */
#nullable enable


namespace TorleLix.Common
{
  public sealed class MainDungeonFightResponse : BaseDungeonFightResponse
  {
    public MainDungeonFightResponse(
      BattleReward reward,
      FightRound[] fight,
      Account acc,
      EnterBaseDungeonCommand c) : base(reward, fight, acc, c)
    {
      var dungeon = Account.DungeonCollection[CalledDungeon];
      WriteDungeonToLog(dungeon, LogSource.Dungeon);
    }
  }
}
