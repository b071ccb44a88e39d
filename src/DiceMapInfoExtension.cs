/*
 * Holds a settable map lookup delegate, which is null until assigned, and exposes the map chapter
 * as the stored Level.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public static class DiceMapInfoExtension
    {
        /// <summary>
        /// 按地图键取地图（DiceMapHelper 加载后设置）
        /// </summary>
        public static Func<int, DiceMapLvInfo> GetLvInfo;

        /// <summary>
        /// 角色当前所在的地图章节
        /// </summary>
        public static int GetMapLevel(this DiceMapInfo self)
        {
            return self.Level;
        }
    }
}
