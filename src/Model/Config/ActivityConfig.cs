namespace ETModel
{
    /// <summary>
    /// 活动：开服第 OpenDay 天开启，第 CloseDay 天起关闭（0 为不关闭）；堡垒达到 OpenLevel 级才开放
    /// </summary>
    public class ActivityConfig : IConfig
    {
        public int Id { get; set; }

        public ActivityType Type { get; set; }

        public int OpenDay { get; set; }

        public int CloseDay { get; set; }

        public int OpenLevel { get; set; }
    }

    public class ActivityConfigCategory : ConfigCategory<ActivityConfigCategory, ActivityConfig>
    {
    }
}
