namespace ETModel
{
    /// <summary>
    /// 集结冲刺一期的全服数据：各角色的竞猜（guid → [期数, 时间, 4 个竞猜格]）与 30 轮比赛的种子（Seeds）
    /// </summary>
    public class RallyRushData : ThemeModuleData
    {
        public int[] Seeds
        {
            get => this.Query("Seeds") as int[] ?? this.QueryIntArray("Seeds");
            set => this["Seeds"] = value;
        }
    }
}
