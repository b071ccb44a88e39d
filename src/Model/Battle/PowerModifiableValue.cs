/*
 * Computes power as a weighted sum over BaseAttr references registered with RefreshPower. The
 * references are kept, not their values, so each read of Power uses the attributes' current values
 * without registering again.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 战力：各属性值乘以其战力系数之和
    /// </summary>
    public class PowerModifiableValue
    {
        /// <summary>
        /// 角色的队伍战力变了（PowerComponent 设置）
        /// </summary>
        public static Action<Role> s_ChangeAction;

        /// <summary>
        /// 角色的某个单位（实例 id）战力变了（PowerComponent 设置）
        /// </summary>
        public static Action<Role, long> s_ChangeUnitAction;

        private readonly List<(BaseAttr, Fix64)> m_Attrs = new List<(BaseAttr, Fix64)>();

        public bool IsUnit { get; private set; }

        public static PowerModifiableValue Create(bool isUnit)
        {
            return new PowerModifiableValue { IsUnit = isUnit };
        }

        /// <summary>
        /// Null attributes are skipped; the same attribute added twice is counted twice.
        /// </summary>
        public void RefreshPower(BaseAttr attr, Fix64 mult)
        {
            if (attr != null)
            {
                this.m_Attrs.Add((attr, mult));
            }
        }

        public long Power
        {
            get
            {
                Fix64 power = Fix64.zero;
                foreach ((BaseAttr attr, Fix64 mult) in this.m_Attrs)
                {
                    power += attr.Value * mult;
                }
                // Example: Atk 100 with weight 2 plus Def 50 with weight 1 gives 250.
                return power.long_value;
            }
        }

        public void Clear()
        {
            this.m_Attrs.Clear();
        }

        public void Dispose()
        {
            this.Clear();
        }
    }
}
