/*
 * Names the item-flow log sources for the challenge dungeon: the run itself, helper assists and
 * sweeps.
 */
namespace ETModel
{
    /// <summary>
    /// 道具流水的来源名
    /// </summary>
    public static class LogEventName
    {
        public const string ChallengeDungeon = "挑战副本";
        public const string ChallengeDungeonHelper = "挑战副本助战";
        public const string ChallengeDungeonsweep = "挑战副本扫荡";
    }
}
