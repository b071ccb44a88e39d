/*
 * Home guard level rows carry only an Id, and the category adds no lookups beyond its base
 * ConfigCategory.
 */
namespace ETModel
{
    /// <summary>
    /// 家园守卫的关卡
    /// </summary>
    public class HomeGuardLevelConfig : IConfig
    {
        public int Id { get; set; }
    }

    public class HomeGuardLevelConfigCategory : ConfigCategory<HomeGuardLevelConfigCategory, HomeGuardLevelConfig>
    {
    }
}
