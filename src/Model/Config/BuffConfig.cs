/*
 * Holds one buff definition per row as plain fields; MaxCount is 1 when the table omits it, and
 * the category adds nothing beyond the base id lookup.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Buff 配置：类型、效果分类、加的属性与数值、持续时间、叠加上限、移除时机
    /// </summary>
    public class BuffConfig : IConfig
    {
        public int Id { get; set; }
        public BuffType BuffType;
        public EffectType EffectType;
        public string Attr;
        public Fix64 Value;
        public Fix64 LastTime;
        public int MaxCount = 1;
        public string Effect;
        public bool SpecialShieldBuff;
        public bool UnableRelive;
        public MethodTriggerType RemoveTrigger;
    }

    public class BuffConfigCategory : ConfigCategory<BuffConfigCategory, BuffConfig>
    {
    }
}
