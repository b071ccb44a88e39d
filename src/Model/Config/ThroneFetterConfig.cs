/*
 * Throne fetter rows carry only an Id and use the base lookup.
 */
namespace ETModel
{
    /// <summary>
    /// 神座羁绊
    /// </summary>
    public class ThroneFetterConfig : IConfig
    {
        public int Id { get; set; }
    }

    public class ThroneFetterConfigCategory : ConfigCategory<ThroneFetterConfigCategory, ThroneFetterConfig>
    {
    }
}
