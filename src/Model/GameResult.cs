/*
 * None is zero, the default value of the enum.
 */
namespace ETModel
{
    /// <summary>
    /// 一场战斗或一个关卡的结果
    /// </summary>
    public enum GameResult
    {
        None = 0,
        Victory = 1,
        Defeat = 2,
    }
}
