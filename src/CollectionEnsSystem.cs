/*
 * Manages a role's collectibles. On the first gain, AddCollection creates and activates the
 * collectible, adds its collect value and refreshes the global records for purple, orange and red
 * counts. It then spends the remaining copies on stars. GetQualityCount supplies those counts by
 * matching each active entry's config quality.
 */
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 收藏品：获得、计数与条件通知
    /// </summary>
    public static class CollectionEnsSystem
    {
        public static bool CheckCollection(this CollectionEns self, out CollectionConfig config)
        {
            config = CollectionConfigCategory.Instance.Get(self.ID);
            return config != null;
        }

        /// <summary>
        /// 已激活的该品质收藏品数
        /// </summary>
        public static int GetQualityCount(this DContainer<CollectionEns> self, int quality)
        {
            // An entry with no config compares null with the quality and is not counted.
            return self.Values.Count(c => c.IsActive && CollectionConfigCategory.Instance.Get(c.ID)?.Quality == quality);
        }

        /// <summary>
        /// 获得收藏品：第一次获得即激活并加收藏值，之后每份升一星（到 MaxStar 为止）
        /// </summary>
        public static bool AddCollection(this Role self, int classId, int count, string logFrom, int magicType)
        {
            CollectionConfig config = CollectionConfigCategory.Instance.Get(classId);
            if (config == null || count <= 0)
            {
                Log.Error($"[{logFrom}]添加收藏品失败：{classId} x {count}");
                return false;
            }
            Player player = self.Player;
            CollectionEns ens = self.Collections.Get(classId);
            if (ens == null)
            {
                ens = (CollectionEns)self.Collections.New(classId.ToString(), new DData());
                ens.IsActive = true;
                player.UpgradeCollection(ens, CollectionUpgrade.Active);
                // Coroutine starts the collect-value update without waiting for it to finish.
                self.AddCollectValue(config.CollectValue).Coroutine();
                // The counts are recomputed after activation, so the new item is included.
                player.SetGlobalAttrRecord(GlobalAttrRequire.PurpleCollect, self.Collections.GetQualityCount((int)Quality.Purple));
                player.SetGlobalAttrRecord(GlobalAttrRequire.OrangeCollect, self.Collections.GetQualityCount((int)Quality.Orange));
                player.SetGlobalAttrRecord(GlobalAttrRequire.RedCollect, self.Collections.GetQualityCount((int)Quality.Red));
                // Activation uses up one copy. Example: a new item with count 3, a star of 0 and
                // MaxStar 5 activates with one copy and rises to star 2 with the other two.
                count--;
            }
            // Copies beyond MaxStar are dropped, and the method still returns true.
            for (; count > 0 && ens.Star < config.MaxStar; count--)
            {
                ens.Star++;
                player.UpgradeCollection(ens, CollectionUpgrade.StarUp);
            }
            return true;
        }

        /// <summary>
        /// 收藏品条件倍数提高了：通知客户端刷新收藏品
        /// </summary>
        public static void AddArtifactMsg(this Role self, int cond)
        {
            self.Player?.AddExtraMessage(49, cond);
        }
    }
}
