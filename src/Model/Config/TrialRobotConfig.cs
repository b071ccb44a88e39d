/*
 * Enemy team rows for the trial valley; the category returns all rows of one event type, ordered
 * by Id.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 试炼山谷的敌人队伍（按事件类型分组）
    /// </summary>
    public class TrialRobotConfig : IConfig
    {
        public int Id { get; set; }

        public int EventType { get; set; }

        public int Shape { get; set; }

        public int Icon { get; set; }

        /// <summary>
        /// 站位：[{Slot, UnitId, Level, Quality}]
        /// </summary>
        public List<DData> SlotInfos { get; set; }
    }

    public class TrialRobotConfigCategory : ConfigCategory<TrialRobotConfigCategory, TrialRobotConfig>
    {
        /// <summary>
        /// Builds a new list on each call; an event type with no rows gives an empty list.
        /// </summary>
        public List<TrialRobotConfig> GetConfigs(int eventType) => this.Values.Where(c => c.EventType == eventType).OrderBy(c => c.Id).ToList();
    }
}
