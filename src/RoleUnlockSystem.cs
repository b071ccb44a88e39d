/*
 * Stores unlock flags for features and team slots in the role's profile; setting a flag only
 * records it.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 功能与槽位的解锁标记
    /// </summary>
    public static class RoleUnlockSystem
    {
        public static bool IsUnlock(this Role self, int id)
        {
            return PlayerProfile.Unlocks.Check(self.Profile, id);
        }

        public static void SetUnlock(this Role self, int id, bool flag = true)
        {
            // Passing false stores 0, which locks the id again.
            PlayerProfile.Unlocks.Set(self.Profile, id, flag ? 1 : 0);
        }

        /// <summary>
        /// 标记所有未关闭的功能为已解锁（不执行解锁效果）
        /// </summary>
        public static void SetAllUnlock(this Role self)
        {
            foreach (UnlockConfig config in UnlockConfigCategory.Instance.Values)
            {
                // Disabled configs are skipped, and nothing already unlocked is cleared.
                if (!config.Disable)
                {
                    self.SetUnlock(config.Id);
                }
            }
        }

        public static bool IsSlotUnlock(this Role self, int slot)
        {
            // Slots use a separate flag set from features.
            return PlayerProfile.SlotUnlocks.Check(self.Profile, slot);
        }
    }
}
