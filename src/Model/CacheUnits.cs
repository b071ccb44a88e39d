/*
 * Looks up a role's heroes by unit config id, scanning the whole unit container on every call.
 */
using System.Collections.Generic;
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 按单位配置 id 查英雄：从角色的单位容器读出
    /// </summary>
    public class CacheUnits
    {
        private readonly Role m_Role;

        public CacheUnits(Role role)
        {
            this.m_Role = role;
        }

        public List<CacheUnit> GetHeroes(int unitId)
        {
            List<CacheUnit> list = new List<CacheUnit>();
            foreach (UnitEns unit in this.m_Role.UnitContainer.Values)
            {
                // Only saved units whose Type is Hero count; special units with the same config id
                // are left out.
                if (unit.UnitId == unitId && unit.Type == (int)UnitType.Hero)
                {
                    // Each match is wrapped in a new CacheUnit; when nothing matches the result is
                    // an empty list.
                    list.Add(new CacheUnit { Unit = unit });
                }
            }
            return list;
        }
    }
}
