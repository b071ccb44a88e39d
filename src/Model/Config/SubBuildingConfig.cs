/*
 * Maps each main building to the sub-building that unlocks with it. EndInit indexes the loaded
 * rows by MainPlace, and GetMainPlace looks a main building up in that index.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 子建筑（Id 为其功能）：主建筑 MainPlace 解锁时一起解锁
    /// </summary>
    public class SubBuildingConfig : IConfig
    {
        public int Id { get; set; }

        public int MainPlace { get; set; }
    }

    public class SubBuildingConfigCategory : ConfigCategory<SubBuildingConfigCategory, SubBuildingConfig>
    {
        private readonly Dictionary<int, int> m_SubByMain = new Dictionary<int, int>();

        protected override void EndInit()
        {
            this.m_SubByMain.Clear();
            foreach (SubBuildingConfig config in this.Values)
            {
                // If two rows share a MainPlace, the later one in Values order wins.
                this.m_SubByMain[config.MainPlace] = config.Id;
            }
        }

        /// <summary>
        /// 主建筑 unlockKind 解锁时要一起解锁的子建筑，没有为 0
        /// </summary>
        public int GetMainPlace(int unlockKind)
        {
            return this.m_SubByMain.TryGetValue(unlockKind, out int sub) ? sub : 0;
        }
    }
}
