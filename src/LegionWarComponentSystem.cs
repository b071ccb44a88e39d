/*
 * Tests whether the legion war season runs at now plus offset seconds; a null component gives
 * false.
 */
using ETModel;

namespace ETHotfix
{
    public static class LegionWarComponentSystem
    {
        /// <summary>
        /// 再过 offset 秒时军团战赛季是否进行中
        /// </summary>
        public static bool IsValid(LegionWarComponent self, int offset)
        {
            int time = DateMgr.Game.Now + offset;
            // The end time itself counts as outside: with end 200 and now 150, offset 49 passes
            // and offset 50 fails.
            return self != null && self.StartTime <= time && time < self.EndTime;
        }
    }
}
