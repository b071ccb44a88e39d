namespace ETModel
{
    /// <summary>
    /// Boss 崛起：ProgValue 为最高得分，ProgValue2 为历史最高得分，ProgValue3 为本次选的负重（按位）
    /// </summary>
    public class BossRiseBattle : Theme
    {
        public BossRiseBattle(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        /// <summary>
        /// 第 stage 阶段的 Boss 与等级（配置第 stage 档的 Boss、Level 列）
        /// </summary>
        public (int boss, int level) GetBossRiseBattleData(int stage)
        {
            ThemeConfig config = this.GetConfig(stage);
            return config == null ? (0, 0) : (config.QueryInt("Boss"), config.QueryInt("Level"));
        }
    }
}
