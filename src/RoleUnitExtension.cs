/*
 * Creates, finds and removes a role's units in two containers: UnitContainer for regular units and
 * SpecialUnit for special ones, both keyed by the UID of the instance id. Heroes get one instance
 * per copy, while other units stack as one entry per unit id and quality with a Num count. Both
 * paths go through NewUnit, which fills in defaults, and AfterGainUnit, which updates the
 * collection and the gained-unit record. Removal first takes the unit out of every team, then
 * deletes it.
 */
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 角色的单位：获得、移除与查找
    /// </summary>
    public static class RoleUnitExtension
    {
        /// <summary>
        /// 普通单位或特殊单位
        /// </summary>
        public static UnitEns GetUnit(this Role self, long iid)
        {
            // Regular units are looked up first.
            return self.UnitContainer.Get(iid) ?? self.SpecialUnit.Get(iid);
        }

        /// <summary>
        /// 获得单位：英雄每份一个实例，组件按品质叠放；quality 为 0 取配置的初始品质
        /// </summary>
        public static bool AddUnit(this Role self, int id, int count, string logFrom, int magicType = 0, int quality = 0, int ensType = 0, int recordRace = 0)
        {
            UnitConfig config = UnitConfigCategory.Instance.Get(id);
            // Unknown ids and non-positive counts are logged and rejected before anything changes.
            if (config == null || count <= 0)
            {
                Log.Error($"[{logFrom}]添加单位失败：{id} x {count}");
                return false;
            }
            if (!config.IsHero)
            {
                // Non-heroes stack: count becomes the stack amount, and success means AddPart
                // returned a non-zero instance id.
                return self.AddPart(id, logFrom, quality, count, magicType, ensType) > 0;
            }
            for (int i = 0; i < count; i++)
            {
                // Each copy is a separate instance tagged with recordRace.
                UnitEns unit = self.NewUnit(self.UnitContainer, config, quality, ensType);
                unit.RollbackRecord = recordRace;
            }
            // The collection update runs once for the whole batch, with a quality of 0 resolved to
            // the configured one.
            self.AfterGainUnit(config, quality == 0 ? config.Quality : quality);
            return true;
        }

        /// <summary>
        /// 获得组件：同配置同品质的叠在一起，返回那一叠的实例 id
        /// </summary>
        public static long AddPart(this Role self, int id, string logFrom, int quality, int amount, int magicType = 0, int ensType = 0)
        {
            UnitConfig config = UnitConfigCategory.Instance.Get(id);
            if (config == null || amount <= 0)
            {
                Log.Error($"[{logFrom}]添加组件失败：{id} x {amount}");
                return 0;
            }
            // Quality is resolved before the search so that 0 stacks with units created at the
            // default quality.
            quality = quality == 0 ? config.Quality : quality;
            // The first entry with the same id and quality takes the amount. Example: holding 2 of
            // id 50 at quality 3, adding 4 gives Num 6 on that entry.
            UnitEns part = self.UnitContainer.Values.FirstOrDefault(u => u.UnitId == id && u.Quality == quality);
            if (part != null)
            {
                part.Num += amount;
            }
            else
            {
                part = self.NewUnit(self.UnitContainer, config, quality, ensType);
                part.Num = amount;
            }
            self.AfterGainUnit(config, quality);
            return part.IID;
        }

        /// <summary>
        /// 获得特殊单位（类型为 ensType）；iid 为最后一个的实例 id
        /// </summary>
        public static bool AddSpecialUnit(this Role self, ref long iid, int id, int count, string logFrom, int ensType, int magicType = 0, int quality = 0)
        {
            UnitConfig config = UnitConfigCategory.Instance.Get(id);
            if (config == null || count <= 0)
            {
                Log.Error($"[{logFrom}]添加特殊单位失败：{id} x {count}");
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                // Each pass overwrites iid, leaving the last instance's id; no collection update
                // runs for special units.
                iid = self.NewUnit(self.SpecialUnit, config, quality, ensType).IID;
            }
            return true;
        }

        public static void RemoveUnit(this Role self, long iid, string logFrom)
        {
            // This runs before the removal because it looks the unit up and does nothing once the
            // unit is gone.
            self.UnitDownAll(iid);
            self.UnitContainer.Remove(iid.UID());
        }

        public static void RemoveSpecialUnit(this Role self, long iid, string logFrom)
        {
            self.UnitDownAll(iid);
            self.SpecialUnit.Remove(iid.UID());
        }

        /// <summary>
        /// 已解锁的上阵槽位数
        /// </summary>
        public static int GetUnitMaxSlot(this Role self)
        {
            // Counts the slot configs whose id is unlocked, not the highest unlocked slot.
            return UnitSlotConfigCategory.Instance.Values.Count(c => self.IsSlotUnlock(c.Id));
        }

        /// <summary>
        /// 单位派去了秘境
        /// </summary>
        public static bool IsUnitAssign(this Role self, long iid)
        {
            // A linear scan of the assignments.
            return self.SecretMapAssignContainer.Values.Any(a => a.IID == iid);
        }

        private static UnitEns NewUnit(this Role self, DContainer<UnitEns> container, UnitConfig config, int quality, int ensType)
        {
            long iid = IdGenerater.GenerateId();
            // The container key is the UID of the iid; RemoveUnit uses the same key.
            UnitEns unit = (UnitEns)container.New(iid.UID(), new DData("IID", iid));
            unit.UnitId = config.Id;
            unit.Quality = quality == 0 ? config.Quality : quality;
            unit.Level = 1;
            // An explicit ensType wins; otherwise heroes get the hero type and other units their
            // configured type.
            unit.Type = ensType != 0 ? ensType : config.IsHero ? (int)UnitType.Hero : (int)config.UnitType;
            // Power is computed after id, quality, level and type are set.
            unit.RefreshPower();
            return unit;
        }

        /// <summary>
        /// 新获得的单位记入图鉴（首次获得时计入收集条件）与收集品质
        /// </summary>
        private static void AfterGainUnit(this Role self, UnitConfig config, int quality)
        {
            Player player = self.Player;
            // When the role has no Player, only the gained-unit record is set.
            if (player != null)
            {
                player.GainNewUnit(config);
                player.AfterRefreshUnitQuality(config, quality, true);
            }
            // A flag record per unit, with the unit id as the sub-type.
            self.SetRecord((int)TimelessType.GainedUnitKey, config.Id, true);
        }

        /// <summary>
        /// 从所有队伍下阵
        /// </summary>
        private static void UnitDownAll(this Role self, long iid)
        {
            UnitEns unit = self.GetUnit(iid);
            if (unit == null)
            {
                return;
            }
            foreach (TeamEns team in self.Teams.Values)
            {
                // Every team holding the unit drops it.
                if (team.HasUnit(iid))
                {
                    team.UnitDown(unit);
                }
            }
        }
    }
}
