namespace ETModel
{
    /// <summary>
    /// Boss 崛起的负重：选中（burdensBit 的第 Id 位）时得分加成 Score（比例）
    /// </summary>
    public class BossRiseBattleBurdenConfig : IConfig
    {
        public int Id { get; set; }

        public float Score { get; set; }
    }

    public class BossRiseBattleBurdenConfigCategory : ConfigCategory<BossRiseBattleBurdenConfigCategory, BossRiseBattleBurdenConfig>
    {
    }
}
