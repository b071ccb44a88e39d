/*
 * Writes attributes into a battle data's groups, keyed by source, and answers config questions
 * about attribute keys.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 属性写入：按来源组把属性加到单位或队伍的属性组
    /// </summary>
    public class GlobalAttrHelper : SingleComponent<GlobalAttrHelper>
    {
        /// <summary>
        /// 数值属性（否则为百分比），没有定义的按数值
        /// </summary>
        public bool GetAttrIsInt(string key)
        {
            return AttrConfigCategory.Instance.GetConfig(key)?.IsValue ?? true;
        }

        public bool ExistKey(string key)
        {
            return AttrConfigCategory.Instance.GetFullConfig(key).Item1 != null;
        }

        public void Invoke(BattleData battleData, AttribCfg attrib)
        {
            // With a positive sub key the group key becomes KeyStr#SubKey, so "Key" with SubKey 3
            // gives "Key#3"; a sub key of 0 or less uses KeyStr alone.
            string key = attrib.SubKey > 0 ? $"{attrib.KeyStr}#{attrib.SubKey}" : attrib.KeyStr;
            // AttribType serves as the source group.
            battleData.Groups.Refresh(attrib.AttribType, key, attrib.Value);
        }

        public void Invoke(BattleData battleData, string key, Fix64 value, int source)
        {
            battleData.Groups.Refresh(source, key, value);
        }
    }
}
