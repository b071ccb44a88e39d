/*
 * Persisted castle record whose IID, Level and Exp properties read through m_Data and write
 * through Set under the same key names.
 */
namespace ETModel
{
    /// <summary>
    /// 堡垒：角色等级与经验
    /// </summary>
    public class CastleEns : DEntity
    {
        public long IID { get => this.m_Data.QueryLong("IID"); set => this.Set("IID", value); }

        public int Level { get => this.m_Data.QueryInt("Level"); set => this.Set("Level", value); }

        public long Exp { get => this.m_Data.QueryLong("Exp"); set => this.Set("Exp", value); }
    }
}
