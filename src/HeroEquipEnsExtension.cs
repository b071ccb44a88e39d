/*
 * Returns a hero equipment entry's bag data as a copy of its read-only data with num set to 1.
 */
using Model.Battle;
using ETModel;
using Model;

namespace ETHotfix
{
    public static class HeroEquipEnsExtension
    {
        /// <summary>
        /// 获取战利品数据
        /// </summary>
        public static DData GetBagData(this HeroEquipEns self)
        {
            var reward = new DData(self.GetReadOnlyData());
            reward.SetInt(DKey.num, 1);
            return reward;
        }
    }
}
