/*
 * Decides whether a player meets a feature's unlock condition. GetConfig fetches the config for a
 * kind, CheckUnlockConfig passes its type and value to CheckUnlock, and CheckUnlock tests level,
 * gold or diamond, setting error to a key only on failure; on success error keeps whatever value
 * it had.
 */
using ETModel;

namespace ETHotfix
{
    public static class UnlockHelperSystem
    {
        /// <summary>
        /// 功能的解锁配置；checkDisable 时关闭的功能返回 null
        /// </summary>
        public static UnlockConfig GetConfig(this UnlockHelper self, int unlockKind, bool checkDisable = false)
        {
            UnlockConfig config = UnlockConfigCategory.Instance.Get(unlockKind);
            // A disabled config is hidden only when checkDisable is true; a null from the lookup
            // is returned as null either way.
            return checkDisable && config != null && config.Disable ? null : config;
        }

        /// <summary>
        /// 检查解锁配置的条件：等级够，或金币/钻石够付。不满足时 error 为原因
        /// </summary>
        public static bool CheckUnlockConfig(this UnlockHelper self, Player player, UnlockConfig config, ref string error)
        {
            // config must not be null; a stored type number matching no case ends in the default
            // branch with Data_Error.
            return self.CheckUnlock(player, (UnlockType)config.UnlockType, config.UnlockValue, ref error);
        }

        public static bool CheckUnlock(this UnlockHelper self, Player player, UnlockType unlockType, int value, ref string error)
        {
            switch (unlockType)
            {
                case UnlockType.Level:
                    // Level passes at equality: level 10 against value 10 unlocks, level 9 fails.
                    if (player.Level < value)
                    {
                        error = "Unlock_Level";
                        return false;
                    }
                    return true;
                case UnlockType.Gold:
                    if (!player.CheckGold(value))
                    {
                        error = "NotEnough_Gold";
                        return false;
                    }
                    return true;
                case UnlockType.Diamond:
                    if (!player.CheckDiamond(value))
                    {
                        error = nameof(CommonErrors.NotEnough_Diamond);
                        return false;
                    }
                    return true;
                default:
                    error = "Data_Error";
                    return false;
            }
        }
    }
}
