/*
 * A single shared component whose Dans map holds each role's dan under a string key.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 区服段位与杯赛：加入段位的角色与其段位
    /// </summary>
    public class CupMatchComponent : SingleComponent<CupMatchComponent>
    {
        public readonly Dictionary<string, int> Dans = new Dictionary<string, int>();
    }
}
