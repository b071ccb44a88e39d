/*
 * Resource box rows keyed by a fortress level threshold. GetConfig finds the tier that applies to
 * a given level.
 */
namespace ETModel
{
    /// <summary>
    /// 资源宝箱：Id 为堡垒等级，每个宝箱给的金币（商店购买的为 ShopGold）、英雄经验、堡垒经验与粉尘
    /// </summary>
    public class ResourceBoxConfig : IConfig
    {
        public int Id { get; set; }
        public int Gold { get; set; }
        public int ShopGold { get; set; }
        public int UnitExp { get; set; }
        public int Exp { get; set; }
        public int Dust { get; set; }
    }

    public class ResourceBoxConfigCategory : ConfigCategory<ResourceBoxConfigCategory, ResourceBoxConfig>
    {
        /// <summary>
        /// 不超过该等级的最高一档
        /// </summary>
        public ResourceBoxConfig GetConfig(int level)
        {
            ResourceBoxConfig result = null;
            foreach (ResourceBoxConfig config in this.Values)
            {
                // Picks the largest Id not above level. Rows 1, 10 and 20 with level 15 give row
                // 10, and a level below every Id gives null.
                if (config.Id <= level && (result == null || config.Id > result.Id))
                {
                    result = config;
                }
            }
            return result;
        }
    }
}
