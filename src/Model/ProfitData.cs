/*
 * Accumulates attribute totals. AddAttr reads the current value, adds to it and writes the sum
 * back through Set; GetIntAttr returns that value's int_value.
 */
namespace ETModel
{
    /// <summary>
    /// 角色的加成属性（收藏品、冒险家、芯片等累加）：属性名 → 数值
    /// </summary>
    public class ProfitData : DEntity
    {
        public Fix64 GetAttr(string attr) => this.m_Data.QueryFix64(attr);

        public int GetIntAttr(string attr) => this.GetAttr(attr).int_value;

        public void AddAttr(string attr, Fix64 value)
        {
            // Repeated calls stack up: adding 5 and then 3 leaves the attribute 8 above where it
            // started.
            this.Set(attr, this.GetAttr(attr) + value);
        }

        public void Reset()
        {
            this.m_Data.Clear();
            this.SetDirty();
        }
    }
}
