/*
 * Rows keyed by quality that hold a home guard's starting attack and HP and the amount each gains
 * per level. GetConfig looks up a row by quality through the base Get.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 家园守卫按品质的起始与每级属性（Id 为品质）
    /// </summary>
    public class HomeGuardAttrConfig : IConfig
    {
        public int Id { get; set; }
        public int StartAtk;
        public int StartHp;
        public int UpAtk;
        public int UpHp;
    }

    public class HomeGuardAttrConfigCategory : ConfigCategory<HomeGuardAttrConfigCategory, HomeGuardAttrConfig>
    {
        public HomeGuardAttrConfig GetConfig(int quality)
        {
            return this.Get(quality);
        }
    }
}
