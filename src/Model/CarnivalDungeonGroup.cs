/*
 * Holds the config rows of one difficulty's damage reward tiers; Configs stays null until
 * assigned.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 嘉年华地下城一个难度的伤害奖励档
    /// </summary>
    public class CarnivalDungeonGroup
    {
        public List<CarnivalDungeonConfig> Configs { get; set; }
    }
}
