/*
 * Three camps. Player is 0, so a default BattleCamp value means Player.
 */
namespace ETHotfix
{
    /// <summary>
    /// 战斗阵营
    /// </summary>
    public enum BattleCamp
    {
        Player = 0,
        Enemy = 1,
        Other = 2,
    }
}
