using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 红包活动发出的红包（本进程保存）：id → {id, sender, name, dist, theme, type, clan, range, msg, time, item, left, count, grabs{guid: {name, num}}}
    /// </summary>
    public class RedPacketComponent : SingleComponent<RedPacketComponent>
    {
        public readonly Dictionary<string, DData> Packets = new Dictionary<string, DData>();
    }
}
