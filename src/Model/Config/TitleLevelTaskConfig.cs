/*
 * Title level task rows carry only an Id and use the base lookup.
 */
namespace ETModel
{
    /// <summary>
    /// 称号等级的任务
    /// </summary>
    public class TitleLevelTaskConfig : IConfig
    {
        public int Id { get; set; }
    }

    public class TitleLevelTaskConfigCategory : ConfigCategory<TitleLevelTaskConfigCategory, TitleLevelTaskConfig>
    {
    }
}
