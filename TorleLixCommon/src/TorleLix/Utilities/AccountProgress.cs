using System;

namespace TorleLix.Utilities;

public class AccountProgress
{
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public long Xp { get; set; }
    public int AccountLevelGained { get; set; }
    public int PetLevelGained { get; set; }
    public int DungeonLevelFinished { get; set; }
    public long AttributeLevelBought { get; set; }
    public long HonorGained { get; set; }
    public int FortressHonorGained { get; set; }
}
