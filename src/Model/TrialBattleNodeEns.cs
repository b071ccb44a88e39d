/*
 * Stores a trial battle node's enemy actor and config id, plus the leftover percentage arrays for
 * HP, cooldown and holy items. These sit beside the recruited unit the node inherits, and each is
 * a single stored key.
 */
namespace ETModel
{
    /// <summary>
    /// 试炼战斗节点：敌人与各槽位剩余的血量、技能与圣物百分比
    /// </summary>
    public class TrialBattleNodeEns : TrialNodeEns
    {
        public int[] HpP { get => this.m_Data.Query<int[]>("HpP"); set => this.Set("HpP", value); }

        public int[] CdP { get => this.m_Data.Query<int[]>("CdP"); set => this.Set("CdP", value); }

        public int[] HolyP { get => this.m_Data.Query<int[]>("HolyP"); set => this.Set("HolyP", value); }

        /// <summary>
        /// 敌人
        /// </summary>
        public long ActorId { get => this.m_Data.QueryLong("ActorId"); set => this.Set("ActorId", value); }

        /// <summary>
        /// 敌人配置
        /// </summary>
        public int ConfigId { get => this.m_Data.QueryInt("ConfigId"); set => this.Set("ConfigId", value); }
    }
}
