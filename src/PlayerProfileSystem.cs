/*
 * Extension methods that read and write per-role flags and levels on a PlayerProfile through
 * static keyed stores on PlayerProfile, where each boolean setter stores 1 or 0. Slot unlocking
 * goes through the Role so that an unlock can also refresh the player's first-slot unit.
 * CheckSlotUnlock walks the slot configs and opens Front-gated slots whose Id - 1 slot is open.
 * Dress and world-tree arrears live in string-keyed DData maps: a missing map reads as 0 or as an
 * empty DData, and AddWorldTreeUnitArrears creates its map on first write.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 角色档案：槽位、引导、战术、时装、收藏品组等级与世界树欠账
    /// </summary>
    public static class PlayerProfileSystem
    {
        public static bool IsSlotUnlock(this PlayerProfile self, int slot)
        {
            return PlayerProfile.SlotUnlocks.Check(self, slot);
        }

        /// <summary>
        /// 设置槽位解锁；解锁第一格上阵槽位时发放它的单位
        /// </summary>
        public static void SetSlotUnlock(this Role self, UnitSlotConfig config, bool flag)
        {
            // A null config is ignored. When the stored state already matches, the method returns
            // early, so repeat calls neither rewrite the store nor call RefreshFirstSlotUnit
            // again.
            if (config == null || self.Profile.IsSlotUnlock(config.Id) == flag)
            {
                return;
            }
            PlayerProfile.SlotUnlocks.Set(self.Profile, config.Id, flag ? 1 : 0);
            // Only an unlock refreshes, and only when the role has a Player; a role without one
            // keeps the new flag but gets no refresh here.
            if (flag && self.Player != null)
            {
                self.Player.RefreshFirstSlotUnit();
            }
        }

        /// <summary>
        /// 解锁前一格已解锁的“前置”槽位（按 Id 顺序，一次可连开多格）
        /// </summary>
        public static void CheckSlotUnlock(PlayerProfile profile)
        {
            foreach (UnitSlotConfig config in UnitSlotConfigCategory.Instance.GetSortConfigs())
            {
                // The predecessor is found purely by Id - 1, not by list position. Example: slot 3
                // is Front-gated and locked while slot 2 is open, so slot 3 opens. If slot 4 comes
                // later in the same pass, it then sees slot 3 open and opens too, but only when
                // configs arrive in ascending Id order.
                if (config.SlotUnlockType == SlotUnlockType.Front && !profile.IsSlotUnlock(config.Id) && profile.IsSlotUnlock(config.Id - 1))
                {
                    // Goes through the profile's Domain role so the flag change and the first-slot
                    // refresh run the same way as a direct unlock.
                    profile.Domain.SetSlotUnlock(config, true);
                }
            }
        }

        public static bool GetTutorialFinish(this PlayerProfile self, int typeKey)
        {
            return PlayerProfile.Tutorials.Check(self, typeKey);
        }

        public static bool GetTutorialFinish(this PlayerProfile self, string key)
        {
            // The string key is mapped to its integer type key by TutorialMgr before the flag
            // lookup.
            return self.GetTutorialFinish(TutorialMgr.Instance.GetTypeKey(key));
        }

        public static void SetTutorials(this PlayerProfile self, int typeKey, bool finish)
        {
            PlayerProfile.Tutorials.Set(self, typeKey, finish ? 1 : 0);
        }

        public static bool GetTactics(this PlayerProfile self, int tactics)
        {
            return PlayerProfile.Tactics.Check(self, tactics);
        }

        public static void SetTactics(this PlayerProfile self, TacticsType tactics, bool flag = true)
        {
            PlayerProfile.Tactics.Set(self, (int)tactics, flag ? 1 : 0);
        }

        /// <summary>
        /// 势力塔每天的挑战次数
        /// </summary>
        public static void SetRaceBattleNum(this PlayerProfile self)
        {
            // Assigns the configured full count rather than adding to it, so calling it twice
            // leaves the same value.
            self.RaceBattleNum = CommonConfig.RaceTowerBattleNum;
        }

        /// <summary>
        /// 回退高品质单位后，世界树记下欠账（按势力与品质计数）
        /// </summary>
        public static void AddWorldTreeUnitArrears(this PlayerProfile self, UnitConfig config, int quality)
        {
            // Writes the map back after incrementing, so a null WorldTreeArrears becomes
            // populated. Key example: race value 2 and quality 4 give "2_4", which rises by 1 per
            // call.
            DData arrears = self.WorldTreeArrears ?? new DData();
            arrears.AddInt($"{(int)config.UnitRace}_{quality}", 1);
            self.WorldTreeArrears = arrears;
        }

        /// <summary>
        /// 单位当前的时装，没有为 0
        /// </summary>
        public static int GetDress(this PlayerProfile self, int unitId)
        {
            // A null Dress map yields 0 through the null-conditional.
            return self.Dress?.QueryInt(unitId.ToString()) ?? 0;
        }

        /// <summary>
        /// 所有单位当前的时装：{单位 id: 时装 id}
        /// </summary>
        public static DData GetAllUnitDress(this PlayerProfile self)
        {
            // With no Dress map the caller still gets an empty DData rather than null.
            return self.Dress?.CopyData() ?? new DData();
        }

        public static int GetCollectionGroupLevel(this PlayerProfile self, int group)
        {
            return PlayerProfile.CollectionGroups.Get(self, group);
        }

        public static void SetCollectionGroupLevel(this PlayerProfile self, int group, int level)
        {
            PlayerProfile.CollectionGroups.Set(self, group, level);
        }

        public static void SetShapeFetterLevel(this PlayerProfile self, int id, int level)
        {
            PlayerProfile.ShapeFetters.Set(self, id, level);
        }

        public static void SetGotHeadIcon(this PlayerProfile self, int icon)
        {
            // Marks the icon as owned with value 1; nothing here sets it back.
            PlayerProfile.GotFigures.Set(self, icon, 1);
        }

        /// <summary>
        /// 卸下引擎 1..maxId 级镶嵌的晶体
        /// </summary>
        public static void ResetEngineCrystal(this PlayerProfile self, int maxId)
        {
            // Ids start at 1, so a maxId below 1 clears nothing. Example: maxId 3 writes 0 for ids
            // 1, 2 and 3.
            for (int id = 1; id <= maxId; id++)
            {
                PlayerProfile.EngineCrystals.Set(self, id, 0);
            }
        }

        public static void SetExercise(this PlayerProfile self, int id, bool flag)
        {
            PlayerProfile.Exercises.Set(self, id, flag ? 1 : 0);
        }

        public static void SetExerciseReward(this PlayerProfile self, int id, bool flag)
        {
            PlayerProfile.ExerciseRewards.Set(self, id, flag ? 1 : 0);
        }

        public static void SetTitleTaskBonused(this PlayerProfile self, int id, bool flag)
        {
            PlayerProfile.TitleTaskBonus.Set(self, id, flag ? 1 : 0);
        }

        /// <summary>
        /// 收藏值属性（CollectValueAttrConfig）回到未激活
        /// </summary>
        public static void ResetCollectAttrBonus(this PlayerProfile self, int id)
        {
            PlayerProfile.CollectAttrFlagValue.Set(self, id, 0);
        }
    }
}
