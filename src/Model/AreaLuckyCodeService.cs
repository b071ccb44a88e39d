using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 区域服上的幸运码：每期（活动 id/开始时间）发出的码 {code, role, index, time}，与各阶段开出的码（0 为该阶段没有可开的码）
    /// </summary>
    public class AreaLuckyCodeService : IPlayService
    {
        public readonly Dictionary<string, List<DData>> Codes = new Dictionary<string, List<DData>>();

        public readonly Dictionary<string, List<int>> Board = new Dictionary<string, List<int>>();
    }
}
