/*
 * Part slot ids with fixed numeric values; 303 has no member here.
 */
namespace ETModel
{
    /// <summary>
    /// 机器人队伍的部件槽位：兵营、炮台、护甲
    /// </summary>
    public enum RobotSlot
    {
        Panel = 301,
        Flower = 302,
        Armor = 304,
    }
}
