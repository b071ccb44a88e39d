/*
 * Tutorial rows pair an Id with the key the client uses; there are no extra lookups.
 */
namespace ETModel
{
    /// <summary>
    /// 引导：Key 为客户端使用的名字
    /// </summary>
    public class TutorialConfig : IConfig
    {
        public int Id { get; set; }

        public string Key { get; set; }
    }

    public class TutorialConfigCategory : ConfigCategory<TutorialConfigCategory, TutorialConfig>
    {
    }
}
