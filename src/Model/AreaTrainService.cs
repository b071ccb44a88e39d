using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 区域服上一个训练营服务的数据（只在内存中）：成员，有人训练的座位，已被打败的机器人座位，进行中的抢夺战斗。
    /// 座位为 房间*100+座位号
    /// </summary>
    public class AreaTrainService : IPlayService
    {
        public readonly Dictionary<long, AreaTrainMember> Members = new Dictionary<long, AreaTrainMember>();

        /// <summary>
        /// 座位 → 在此训练的成员 ActorId
        /// </summary>
        public readonly Dictionary<int, long> Seats = new Dictionary<int, long>();

        public readonly HashSet<int> Robots = new HashSet<int>();

        /// <summary>
        /// 战斗 id → 抢夺请求（另记被抢的座位 seat）
        /// </summary>
        public readonly Dictionary<long, DData> Battles = new Dictionary<long, DData>();
    }
}
