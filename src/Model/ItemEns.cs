/*
 * Base bag entry. IID, ClassId and Amount are virtual, so subclasses such as EquipEns read them
 * from other keys or derive them.
 */
namespace ETModel
{
    /// <summary>
    /// 背包道具：同一道具叠放在一条里
    /// </summary>
    public class ItemEns : DEntity
    {
        public virtual long IID { get => this.m_Data.QueryLong("IID"); set => this.Set("IID", value); }

        public virtual int ClassId { get => this.m_Data.QueryInt("ClassId"); set => this.Set("ClassId", value); }

        public virtual int Amount { get => this.m_Data.QueryInt("Amount"); set => this.Set("Amount", value); }

        /// <summary>
        /// Lock is not virtual, so every subclass keeps it under "Lock".
        /// </summary>
        public bool Lock { get => this.m_Data.QueryBoolean("Lock"); set => this.Set("Lock", value); }
    }
}
