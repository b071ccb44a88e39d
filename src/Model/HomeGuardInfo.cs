/*
 * Home guard progress stored as keyed values in the backing data. Reward claims are kept
 * separately as flags in one DBits field, one flag per stage and tier pair.
 */
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 家园守卫：通关的关卡、无尽关卡与其奖励、今天可战斗的次数、上阵槽位、各关各档奖励的领取标记
    /// </summary>
    public class HomeGuardInfo : DEntity
    {
        /// <summary>
        /// A single bit field stored under "Rewards", shared by all stages.
        /// </summary>
        private static readonly DBits<HomeGuardInfo> s_Rewards = new DBits<HomeGuardInfo>("Rewards");

        public int Level { get => this.m_Data.QueryInt("Level"); set => this.Set("Level", value); }

        public int EndlessLevel { get => this.m_Data.QueryInt("EndlessLevel"); set => this.Set("EndlessLevel", value); }

        public int BattleNum { get => this.m_Data.QueryInt("BattleNum"); set => this.Set("BattleNum", value); }

        public DData Slots { get => this.m_Data.QueryData("Slots"); set => this.Set("Slots", value); }

        public int EndlessReward { get => this.m_Data.QueryInt("EndlessReward"); set => this.Set("EndlessReward", value); }

        /// <summary>
        /// 关卡 id 的第 index 档奖励（CommonConfig.HomeGuardReward）已领
        /// </summary>
        public bool CheckReward(int id, int index) => s_Rewards.Check(this, id * CommonConfig.HomeGuardReward.Length + index);

        /// <summary>
        /// If HomeGuardReward has 3 entries, stage 5 tier 2 maps to bit 5*3+2 = 17; index must stay
        /// below that length, or it lands on the next stage's bits.
        /// </summary>
        public void SetReward(int id, int index, bool flag) => s_Rewards.Set(this, id * CommonConfig.HomeGuardReward.Length + index, flag ? 1 : 0);
    }
}
