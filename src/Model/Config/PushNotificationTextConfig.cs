namespace ETModel
{
    /// <summary>
    /// 推送文案：每小时检查（Hour）或每天定时（Hours 中的各小时，或 OtherTime 秒），可限星期几
    /// </summary>
    public class PushNotificationTextConfig : IConfig
    {
        public int Id { get; set; }

        public bool Hour;

        public int[] Hours;

        /// <summary>
        /// 一天中的推送时间（秒），大于 0 时代替 Hours
        /// </summary>
        public int OtherTime;

        /// <summary>
        /// 推送的星期几（周一为 1），空为每天
        /// </summary>
        public int[] DaysOfWeek;

        public string Title;

        public string Content;
    }

    public class PushNotificationTextConfigCategory : ConfigCategory<PushNotificationTextConfigCategory, PushNotificationTextConfig>
    {
    }
}
