/*
 * Looks up units in the special unit container by IID, by shared config unit id, or by type
 * compared as its int value. The lists are built fresh and are empty when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 特殊单位的查询
    /// </summary>
    public static class SpecialUnitContainerSystem
    {
        public static UnitEns GetSpecialUnit(this SpecialUnitContainer self, long iid) => self.Get(iid);

        public static List<long> GetSpecialUnitList(this SpecialUnitContainer self, int classId)
        {
            // This returns IIDs rather than units, in container order.
            return self.Values.Where(u => u.UnitId == classId).Select(u => u.IID).ToList();
        }

        public static List<UnitEns> GetUnitEnsList(this SpecialUnitContainer self, UnitEnsType type)
        {
            return self.Values.Where(u => u.Type == (int)type).ToList();
        }
    }
}
