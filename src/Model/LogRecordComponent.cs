using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 游戏日志（跑马灯式的全服/个人记录），按类型保存最近的若干条
    /// </summary>
    public class LogRecordComponent : SingleComponent<LogRecordComponent>
    {
        public const int MaxRecords = 50;

        /// <summary>
        /// 类型 → 记录 {guid, args, time}，旧的在前
        /// </summary>
        public readonly Dictionary<string, List<DData>> Records = new Dictionary<string, List<DData>>();
    }
}
