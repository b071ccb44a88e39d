namespace ETModel
{
    /// <summary>
    /// 配置的队伍（关卡敌方等）：Other 中的 SlotInfos 槽位单位、城堡单位与队伍等级
    /// </summary>
    public class TeamConfig : IConfig
    {
        public int Id { get; set; }
        public DData Other = new DData();
        public int Castle;
        public int Level;
    }

    public class TeamConfigCategory : ConfigCategory<TeamConfigCategory, TeamConfig>
    {
    }
}
