/*
 * A shared singleton that hands out cached counter key strings and exposes the configured
 * shock-type buff list.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 战斗计数的键与感电类 Buff
    /// </summary>
    public class BattleValueComponent : SingleComponent<BattleValueComponent>
    {
        private readonly Dictionary<int, string> m_Keys = new Dictionary<int, string>();

        public List<BuffType> GanDianList => CommonConfig.GanDianBuffs;

        public string Int2Str(int id)
        {
            // Each key is built once per id and then reused. For example, id 3 yields the same
            // Value3 string on every call after the first.
            if (!this.m_Keys.TryGetValue(id, out string key))
            {
                this.m_Keys[id] = key = $"Value{id}";
            }
            return key;
        }
    }
}
