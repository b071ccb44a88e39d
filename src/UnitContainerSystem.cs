/*
 * LINQ queries over a unit container. Type matching goes through IsType, which reads each unit's
 * UnitConfig: Hero matches any config flagged IsHero, other types compare UnitType exactly, and
 * units without a config never match. The sorting helpers order descending by power, level or
 * quality number, and the helpers that take ids keep only ids that still resolve to a unit.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位容器的查询
    /// </summary>
    public static class UnitContainerSystem
    {
        public static UnitEns GetUnit(this DContainer<UnitEns> self, string iid) => self.Get(iid);

        public static UnitEns GetUnit(this DContainer<UnitEns> self, long iid) => self.Get(iid);

        /// <summary>
        /// 该配置 id 的全部单位实例 id
        /// </summary>
        public static List<long> GetUnitList(this UnitContainer self, int classId)
        {
            // No match gives an empty list, not null.
            return self.Values.Where(u => u.UnitId == classId).Select(u => u.IID).ToList();
        }

        public static bool HasUnit(this UnitContainer self, int classId)
        {
            return self.Values.Any(u => u.UnitId == classId);
        }

        /// <summary>
        /// 英雄数量（占英雄背包）
        /// </summary>
        public static int GetHerosCount(this UnitContainer self)
        {
            return self.Values.Count(u => u.IsHero());
        }

        /// <summary>
        /// 某类单位（Hero 为全部英雄），由强到弱：战力、等级、品质
        /// </summary>
        public static List<UnitEns> GetSortUnitsByUnitType(this UnitContainer self, UnitType type)
        {
            // Ties in Power fall to Level, then to the quality number: at equal power 500, a level
            // 20 unit comes before a level 18 one.
            return self.Values.Where(u => IsType(u, type))
                    .OrderByDescending(u => u.Power).ThenByDescending(u => u.Level)
                    .ThenByDescending(u => QualityExtension.GetQualityNo(u.Quality)).ToList();
        }

        /// <summary>
        /// 给定单位里某类英雄的实例 id，等级高的在前
        /// </summary>
        public static List<long> GetHighLevelHeroIIDs(this UnitContainer self, UnitType type, List<long> iids)
        {
            // Ids with no unit, non-heroes and other types are dropped. OrderByDescending is
            // stable, so units with equal levels keep the input order.
            return iids.Select(iid => self.GetUnit(iid)).Where(u => u != null && u.IsHero() && IsType(u, type))
                    .OrderByDescending(u => u.Level).Select(u => u.IID).ToList();
        }

        /// <summary>
        /// 给定单位里某类组件的实例 id，品质高的在前
        /// </summary>
        public static List<long> GetPartIIDs(this UnitContainer self, UnitType type, List<long> iids)
        {
            // The same filtering as above, without the hero requirement; equal qualities keep the
            // input order.
            return iids.Select(iid => self.GetUnit(iid)).Where(u => u != null && IsType(u, type))
                    .OrderByDescending(u => QualityExtension.GetQualityNo(u.Quality)).Select(u => u.IID).ToList();
        }

        /// <summary>
        /// 每种组件品质最高的一个；Flag 为全部组件类型
        /// </summary>
        public static List<UnitEns> GetOptimalParts(this UnitContainer self, UnitType type)
        {
            // Keeps the highest quality per UnitId: three units of one UnitId with qualities 2, 5
            // and 3 yield the quality 5 one. Groups follow the order in which each UnitId first
            // appears.
            return self.Values.Where(u => type == UnitType.Flag ? IsPart(u) : IsType(u, type))
                    .GroupBy(u => u.UnitId)
                    .Select(g => g.OrderByDescending(u => QualityExtension.GetQualityNo(u.Quality)).First()).ToList();
        }

        public static bool IsPart(UnitEns unit)
        {
            // A unit without a config reads as None and so is not a part.
            UnitType type = unit.Config()?.UnitType ?? UnitType.None;
            return type == UnitType.Army || type == UnitType.Turret || type == UnitType.Armor;
        }

        private static bool IsType(UnitEns unit, UnitType type)
        {
            UnitConfig config = unit.Config();
            if (config == null)
            {
                return false;
            }
            return type == UnitType.Hero ? config.IsHero : config.UnitType == type;
        }
    }
}
