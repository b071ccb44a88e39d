/*
 * One attribute entry of a feature node, with fields labelled through CustomLabel; RefreshKey
 * turns it into RealValue.
 */
using System;
using NPBehave;

namespace ETHotfix
{
    /// <summary>
    /// 添加属性节点的一条属性：键、数值（可按释放者某属性的百分比）、累计上限
    /// </summary>
    [Serializable]
    public class FeatureData
    {
        [CustomLabel("属性")]
        public string Key;

        [CustomLabel("数值")]
        public float Value;

        [CustomLabel("按释放者属性百分比")]
        public string RefKey;

        [CustomLabel("上限")]
        public float Upper;

        public Fix64 RealValue { get; private set; }

        /// <summary>
        /// 重刷数值：有参考属性时为释放者该属性的 Value%
        /// </summary>
        public void RefreshKey(SubUnit from, SubUnit to)
        {
            // Example: RefKey "Atk" with the caster's Atk at 500 and Value 20 gives 500 * 20 / 100
            // = 100; an empty RefKey uses Value unchanged.
            this.RealValue = string.IsNullOrEmpty(this.RefKey) ? (Fix64)this.Value : from.UnitData.UnitAttr.Get(this.RefKey) * (Fix64)this.Value / Fix64.hundred;
        }
    }
}
