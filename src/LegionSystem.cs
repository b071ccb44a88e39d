/*
 * Looks up a legion's zone war data by guid, giving null for a null guid or an unknown legion.
 */
using ETModel;

namespace ETHotfix
{
    public static class LegionSystem
    {
        /// <summary>
        /// 军团在本区军团战中的数据，未参加为 null
        /// </summary>
        public static async ETTask<DData> GetZoneLegionAsync(LegionComponent self, string guid)
        {
            return guid != null && self.Legions.TryGetValue(guid, out DData legion) ? legion : null;
        }
    }
}
