/*
 * Starts a new god-region period by removing every entry from the component's Regions.
 */
using ETModel;

namespace ETHotfix
{
    public static class ZoneGodRegionComponentSystem
    {
        /// <summary>
        /// 神域重开一期
        /// </summary>
        public static void Reset(ZoneGodRegionComponent self)
        {
            self.Regions.Clear();
        }
    }
}
