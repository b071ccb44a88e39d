/*
 * Keeps this server's legions that take part in legion war, keyed by legion guid, each with its
 * data as a DData.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 本区参加军团战的军团：{军团 guid: 军团数据}
    /// </summary>
    public class LegionComponent : SingleComponent<LegionComponent>
    {
        public readonly Dictionary<string, DData> Legions = new Dictionary<string, DData>();
    }
}
