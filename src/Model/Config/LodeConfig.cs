namespace ETModel
{
    /// <summary>
    /// 矿场：功能 UnlockKind 已解锁且堡垒达到 Level 级时开放
    /// </summary>
    public class LodeConfig : IConfig
    {
        public int Id { get; set; }

        public int UnlockKind { get; set; }

        public int Level { get; set; }
    }

    public class LodeConfigCategory : ConfigCategory<LodeConfigCategory, LodeConfig>
    {
    }
}
