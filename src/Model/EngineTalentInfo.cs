namespace ETModel
{
    /// <summary>
    /// 引擎天赋
    /// </summary>
    public class EngineTalentInfo : DEntity
    {
        /// <summary>
        /// 各天赋的星级
        /// </summary>
        public static readonly DBits<EngineTalentInfo> StarValue = new DBits<EngineTalentInfo>("StarValue", 4);
    }
}
