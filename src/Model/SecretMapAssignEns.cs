/*
 * Stores one secret map dispatch record; its only field is an instance id.
 */
namespace ETModel
{
    /// <summary>
    /// 秘境派遣
    /// </summary>
    public class SecretMapAssignEns : DEntity
    {
        public long IID { get => this.m_Data.QueryLong("IID"); set => this.Set("IID", value); }
    }
}
