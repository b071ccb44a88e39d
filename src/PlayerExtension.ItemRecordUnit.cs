/*
 * Extension methods on Player and Role that answer gameplay queries and apply changes for team
 * collection skills, the reward board, the diamond adventure event, items and equipment, bonus
 * values, persistent and daily records, and unit cards and slots. Most Player methods forward to
 * the Role method of the same name. Role holds the item, record and unit containers, and the
 * Player side adds checks driven by config on top. Collection skills live in the profile's DData,
 * keyed by team type as a string, and team types that are not mutex share key "0". Unit gains and
 * quality changes write records through AddGlobalAttrRecord and SetRecord, which then refresh the
 * collected attributes.
 */
using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public static partial class PlayerExtension
    {
        /// <summary>
        /// 获取收集技能
        /// </summary>
        /// <param name="self"></param>
        public static List<int> GetCollectionSkills(this Player self, int teamType = 0)
        {
            // The skill store is created on first read, so callers never see a null container,
            // even before any skill was saved.
            if (self.Profile.CollectionSkillsData == null)
            {
                self.Profile.CollectionSkillsData = new DData();
            }
            
            //如果配置不是互斥的 则默认使用0队伍技能
            if (!TeamConfig.IsMultiSkillMutex((TeamType) teamType)) {
                // A team type that is not mutex has no list of its own and reads the shared key
                // "0". For example, with a non-mutex team type 2, the lookup becomes key "0".
                teamType = 0;
            }
            
            if (self.Profile.CollectionSkillsData.ContainsKey(teamType.ToString()))
            {
                // A key that exists but holds no list still gives an empty list, so callers can
                // call Contains without a null check.
                var skills = self.Profile.CollectionSkillsData.QueryIntList(teamType.ToString());
                if (skills == null) {
                    skills = new List<int>();
                }
                return skills;
            }
            else
            {
                return new List<int>();
            }
        }
        
        /// <summary>
        /// 清除队伍对应的技能
        /// </summary>
        public static void DelCollectionsSkills(this Role self, int teamNo)
        {
            // Only mutex team types have their own key in the store, so for any other team nothing
            // is removed and the shared "0" list stays intact.
            var team = TeamConfig.GetTeamType(teamNo);
            if (TeamConfig.IsMultiSkillMutex(team)) {
                var data = self.Profile.CollectionSkillsData;
                if (data != null) {
                    // The key is the team type's integer value as a string, matching the keys that
                    // GetCollectionSkills reads.
                    data.Remove(((int)team).ToString());
                    self.Profile.CollectionSkillsData = data;
                }
            }
        }

        /// <summary>
        /// 检测技能是否墩住
        /// </summary>
        public static bool CheckCollectionSkillSlotsMutex(this Player self, int teamType, int skillId)
        {
            // Returns true only when the skill already sits in another team of the same config
            // group. The team's own list is skipped, so re-slotting a skill within one team is not
            // reported. A missing config, a team that is not mutex, or a missing group list all
            // give false.
            var id = TeamConfig.GetTeam((TeamType)teamType);
            var config = RoleTeamConfigCategory.Instance.GetConfig(id);
            if (config != null && config.SkillMutex) {
                var configs = RoleTeamConfigCategory.Instance.GetConfigs(config.Group);
                if (configs != null) {
                    foreach (var conf in configs) {
                        // The team itself is excluded by comparing config ids, so only sibling
                        // teams in the group can block the skill.
                        if (conf.Id != id) {
                            var skills = self.GetCollectionSkills((int) conf.TeamType);
                            if (skills.Contains(skillId)) {
                                return true;
                            }
                        }
                    }

                    return false;
                }
            }
            
            return false;
        }

        public static bool CheckCollectionSkillIsConfig(this Player self, int teamType, int skillId)
        {
            // Unlike CheckCollectionSkillSlotsMutex, this check includes the team's own list, so
            // it answers whether the skill is configured anywhere in the mutex group.
            var id = TeamConfig.GetTeam((TeamType)teamType);
            var config = RoleTeamConfigCategory.Instance.GetConfig(id);
            if (config != null && config.SkillMutex) {
                var configs = RoleTeamConfigCategory.Instance.GetConfigs(config.Group);
                if (configs != null) {
                    foreach (var conf in configs) {
                        var skills = self.GetCollectionSkills((int) conf.TeamType);
                        if (skills.Contains(skillId)) {
                            return true;
                        }
                    }

                    return false;
                }
            }
            
            // When the team is not mutex, or its group list is missing, only this team's list is
            // checked. For a team that is not mutex, GetCollectionSkills maps that to the shared
            // key "0".
            var skill = self.GetCollectionSkills(teamType);
            return skill?.Contains(skillId) ?? false;
        }

        public static int GetMaxRewardBoardPoints(this Player self)
        {
            // The cap is a fixed base plus a flat bonus read from ProfitData under
            // "RewardBoardMaxPoints", so a bonus of 5000 gives a cap of 25000.
            return 20000 + self.GetProfitInt("RewardBoardMaxPoints");
        }

        /// <summary>
        /// 领奖券积分百分比
        /// </summary>
        public static float GetRewardBoardPointsPercent(this Player self)
        {
            long curr = self.GetItemNum((int)CurrencyType.RewardBoardPoint);
            int max = self.GetMaxRewardBoardPoints();
            // The ratio is clamped to the range 0 to 1, so holding more points than the cap still
            // shows as full. For example, 10000 points against a 25000 cap gives 0.4.
            return Mathf.Clamp01(curr * 1f / max);
        }

        public static int GetRewardBoardTaskCount(this Player self)
        {
            return 6;
        }

        public static int GetRewardBoardRefreshCount(this Player self)
        {
            return 1;
        }

        /// <summary>
        /// 钻石大冒险活动是否开启
        /// </summary>
        public static bool IsOpenDiamondAdventure(this Player self, bool checkHour = true)
        {
            // The system unlock is checked first, so a locked player gets false whatever the time
            // or day.
            if (!self.IsUnlock((int) Constant.SystemOpen.DiamondAdventure))
            {
                return false;
            }
            
            int hour = DateMgr.Game.GetHourOfDay();
            // Passing checkHour as false skips the time-of-day gate and leaves only the unlock and
            // weekday checks.
            if (checkHour && hour < 12)
            {
                return false;
            }

            int dow = DateMgr.Game.GetDayOfWeek();
            // The event is open only when the current game weekday appears in
            // CommonConfig.DiamondAdventureStartDay.
            foreach (var day in CommonConfig.DiamondAdventureStartDay)
            {
                if (dow == day)
                {
                    return true;
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// 钻石大冒险是否能执行事件
        /// </summary>
        public static string CanDiamondAdvEvent(this Player self, int eventId)
        {
            // Returns null when the event may run, otherwise a localization-style error key.
            // Callers must treat null as success.
            if (!self.IsOpenDiamondAdventure())
            {
                return "Activity_NoOpen";
            }
            
            int curLv = self.DiamondAdventure.Level;
            int curNode = self.DiamondAdventure.InNode;
            // The event data is looked up for the level after the stored one, at the current node,
            // so the stored Level is the last level completed.
            var curConfig = DiamondAdventureDataConfigCategory.Instance.GetConfig(curLv + 1, curNode);
            if (curConfig == null)
            {
                return "Unknow_Error";
            }

            //已通关
            if (self.DiamondAdventure.State == (int) GameResult.Victory)
            {
                return "Unknow_Error";
            }

            //不是当前事件
            if (curConfig.EventType != eventId)
            {
                return "Unknow_Error";
            }

            return null;
        }
        
        public static ItemEns GetItemOrEquip(this Player self, long iid)
        {
            return self.Role.GetItemOrEquip(iid);
        }
        
        public static ItemEns GetItem(this Player self, long iid)
        {
            return self.Role.GetItem(iid);
        }

        public static EquipEns GetEquip(this Player self, long iid)
        {
            // Bag equipment is searched first, then hero equipment. GetBagEquip skips the hero
            // fallback.
            return self.Role.GetEquip(iid) ?? self.Role.GetHeroEquip(iid); 
        }
        
        public static EquipEns GetBagEquip(this Player self, long iid)
        {
            return self.Role.GetEquip(iid);
        }

        public static HeroEquipEns GetHeroEquip(this Player self, long iid)
        {
            return self.Role.GetHeroEquip(iid);
        }

        public static HeroEquipEns GetUnitResonanceEquip(this Player self, long unitIID,EquipType eType)
        {
            // The resonance equipment is built fresh on each call from the shared resonance slot
            // for this equip type. Null is returned when the slot's quality reaches neither
            // threshold.
            HeroEquipEns resEquip = null;
            var equip = self.ResonanceInfo.GetEquipInfo(eType);
            // Gold is tested before Red, so equipment that passes both checks takes the
            // group-skill path.
            if (equip.Quality.IsQualityGreaterOrEqual(Quality.Gold)) {
                var group = self.ResonanceInfo.GetEquipGroup(eType, unitIID);
                // From the group's skill items, the first item whose equip type matches the
                // requested slot is chosen.
                var cfgId = EquipGroupSkillConfigCategory.Instance.Get(group).GetItems().Find((x) => {
                    var type = ItemConfigCategory.Instance.GetEquipType(x);
                    return type.Is(eType);
                });
                resEquip = EquipEnsExtension.GenerateResonanceEquip(unitIID, cfgId);
            }else if (equip.Quality.IsQualityGreaterOrEqual(Quality.Red)) {
                // The equip type is treated as a single bit flag, and its base-2 log gives the
                // index passed to GetHeroEquip. For example, a type value of 8 gives index 3.
                var type = (int)Math.Log((int)eType, 2);
                var itemId = ItemConfigCategory.Instance.GetHeroEquip(type, (Quality)equip.Quality);
                resEquip = EquipEnsExtension.GenerateResonanceEquip(unitIID, itemId);
            }

            if (resEquip != null) {
                // The generated equipment takes on the shared slot's level, star, awake and SLevel
                // progress, so every unit resonating this slot gets the same stats.
                resEquip.Level = equip.Level;
                resEquip.Star = equip.Star;
                resEquip.Awake = equip.Awake;
                resEquip.SLevel = equip.SLevel;
            }
            return resEquip;
        }
        public static HolyItemEns GetHolyItem(this Player self, int id)
        {
            return self.Role.GetHolyItem(id.ToString());
        }
        
        public static HolyItemEns GetHolyItem(this Player self, string iid)
        {
            return self.Role.GetHolyItem(iid);
        }

        public static int GetItemNumByIID(this Player self, long iid)
        {
            return self.Role.GetItemNumByIID(iid);
        }

        public static int GetItemOrEquipNumByIID(this Player self, long iid)
        {
            return self.Role.GetItemOrEquipNumByIID(iid);
        }

        public static long GetItemNum(this Player self, int classId)
        {
            // Gold, diamonds and unit experience are plain profile fields. Every other class id is
            // counted through the role's item store.
            switch ((CurrencyType) classId)
            {
                case CurrencyType.Gold: return self.Profile.Gold;
                case CurrencyType.Diamond: return self.Profile.Diamond;
                case CurrencyType.UnitExp: return self.Profile.UnitExp;
            }
            return self.Role.GetItemNum(classId);
        }

        public static long GetItemNumByType(this Player self, ItemType itemType, int itemId = 0)
        {
            switch (itemType)
            {
                case ItemType.Diamond: return self.Profile.Diamond;
                case ItemType.Gold: return self.Profile.Gold;
                case ItemType.UnitExp: return self.Profile.UnitExp;
            }
            // Currency types read from the profile. For any other ItemType, the count comes from
            // itemId, which defaults to 0 when the caller omits it.
            return self.Role.GetItemNum(itemId);
        }

        /// <summary>
        /// 判断背包是否足够容纳一个道具
        /// </summary>
        public static bool CheckBagAmount(this Player self, int itemId, int amount)
        {
            // CheckBonus returns null when the item and amount fit, so a non-null result means the
            // bag would overflow.
            return self.Role.CheckBonus(itemId, amount) == null;
        }

        public static bool CheckBoxAvailable(this Player self)
        {
            // Returns true as soon as any box group has enough chips for at least one box. A
            // missing or empty box list gives false.
            List<BoxGroupConfig> list = BoxConfigCategory.Instance?.GolinBoxList;
            if (list == null || list.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < list.Count; i++)
            {
                var groupConfig = list[i];
                if (groupConfig == null)
                {
                    continue;
                }
                // Integer division of the chip count by ChipNum is positive only when the player
                // holds at least ChipNum chips. For example, 7 chips with ChipNum 5 gives 1.
                if (self.GetItemNum(groupConfig.ChipId) / groupConfig.ChipNum > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public static int GetQuickCompleteDiamond(this Player self, long finishTime, int newTime)
        {
            // A finish time already reached costs nothing.
            if (newTime >= finishTime) {
                return 0;
            }
            // The remaining time is divided by 60 and truncated, so any seconds left under a full
            // 60 are dropped before pricing.
            int delta = (int) (finishTime - newTime) / 60;
            int min = CommonConfig.QuickCompleteDiamond[0];
            int price = CommonConfig.QuickCompleteDiamond[1];
            // Each started block of min units costs one price, so partial blocks round up. For
            // example, with 650 remaining, delta is 10; with min 3 and price 5, that gives 3 × 5 =
            // 15 plus 5 for the remainder of 1, so 20.
            return ((delta / min) * price) + (delta % min != 0 ? price : 0);
        }

        public static bool CheckQuickCompleteDiamond(this Player self, long finishTime, int newTime)
        {
            long diamondCost = self.GetQuickCompleteDiamond(finishTime, newTime);
            // A cost of zero reports false, so nothing counts as affordable once time is up or
            // less than 60 remains.
            if (diamondCost == 0) {
                return false;
            }
            return self.Profile.Diamond >= diamondCost;
        }

        public static int GetHolyItemLevel(this Player self, int unitId)
        {
	        // A holy item held in the resonance info takes precedence and uses the shared
	        // resonance level. Otherwise the unit's own holy item is used, and -1 means the unit
	        // has none.
	        if (self.ResonanceInfo.CheckHolyItem(unitId)) {
		        return self.ResonanceInfo.GetHolyLevel();
	        }
	        else {
		        var item = self.GetHolyItem(unitId.ToString());
		        return item?.Level ?? -1;
	        }
        }
        
        /// <summary>
        /// The Player overloads below pass straight to the Role implementations further down in
        /// this class.
        /// </summary>
        public static long GetProfit(this Player self, long value, bool up, string attr)
        {
            return self.Role.GetProfit(value, up, attr);
        }

        public static int GetProfit(this Player self, int value, bool up, string attr)
        {
            return self.Role.GetProfit(value, up, attr);
        }

        /// <summary>
        /// 获取加成的值 且判断是否发生改变
        /// </summary>
        public static bool GetProfit(this Player self, ref int value, bool up, string attr)
        {
            return self.Role.GetProfit(ref value, up, attr);
        }

        //两种属性相加
        public static int GetProfit(this Player self, int value, bool up, string attr, string attr2)
        {
            return self.Role.GetProfit(value, up, attr, attr2);
        }

        public static bool GetProfit(this Player self, ref int value, bool up, string attr, string attr2)
        {
            return self.Role.GetProfit(ref value, up, attr, attr2);
        }

        //获取属性
        public static Fix64 GetProfit(this Player self, string attr)
        {
            return self.Role.GetProfit(attr);
        }

        public static Fix64 GetProfit(this Player self, string attr, string attr2)
        {
            return self.Role.GetProfit(attr, attr2);
        }

        public static int GetProfitInt(this Player self, string attr)
        {
            return self.Role.GetProfitInt(attr);
        }

        public static int GetProfitInt(this Player self, int value, bool up, string attr)
        {
            return self.Role.GetProfitInt(value, up, attr);
        }

        public static bool HasProfit(this Player self, string attr)
        {
            return self.Role.HasProfit(attr);
        }

        public static long GetProfit(this Role self, long value, bool up, string attr)
        {
            // Multiplicative bonus: "up" applies value × (1 + coefficient) and "down" applies
            // value × (1 − coefficient). For example, a coefficient of 0.2 on 100 gives 120 up and
            // 80 down.
            Fix64 chg = self.ProfitData.GetAttr(attr);
            if (chg != Fix64.zero)
            {
                // This long overload uses the float value of the coefficient and truncates the
                // product when casting to long.
                return (long)(up ? (1 + chg.flt_value) * value : (1 - chg.flt_value) * value);
            }
            // A zero coefficient returns the input unchanged, with no conversion.
            return value;
        }

        public static int GetProfit(this Role self, int value, bool up, string attr)
        {
            Fix64 chg = self.ProfitData.GetAttr(attr);
            if (chg != Fix64.zero)
            {
                // The int overload keeps the arithmetic in Fix64 and converts only the result
                // through int_value.
                return (up ? (1 + chg) * value : (1 - chg) * value).int_value;
            }
            return value;
        }

        /// <summary>
        /// Changes the value in place and returns whether a nonzero coefficient applied, so callers
        /// can tell if the value changed.
        /// </summary>
        public static bool GetProfit(this Role self, ref int value, bool up, string attr)
        {
            Fix64 coe = self.ProfitData.GetAttr(attr);
            if (coe != Fix64.zero)
            {
                value = (up ? (1 + coe) * value : (1 - coe) * value).int_value;
                return true;
            }
            return false;
        }

        public static int GetProfit(this Role self, int value, string attr)
        {
            Fix64 coe = self.ProfitData.GetAttr(attr);
            // Returns only the bonus part, coefficient × value, not the adjusted total. For
            // example, 0.25 on 200 gives 50, and no bonus gives 0 rather than the value.
            return coe != Fix64.zero ? (coe * value).int_value : 0;
        }

        //两种属性相加
        public static int GetProfit(this Role self, int value, bool up, string attr, string attr2)
        {
            // The two coefficients are added before use, so attributes of 0.1 and 0.15 act as a
            // single 0.25 bonus.
            Fix64 chg = self.ProfitData.GetAttr(attr) + self.ProfitData.GetAttr(attr2);
            if (chg != Fix64.zero)
            {
                return (up ? (1 + chg) * value : (1 - chg) * value).int_value;
            }
            return value;
        }

        public static bool GetProfit(this Role self, ref int value, bool up, string attr, string attr2)
        {
            Fix64 coe = self.ProfitData.GetAttr(attr) + self.ProfitData.GetAttr(attr2);
            if (coe != Fix64.zero)
            {
                value = (up ? (1 + coe) * value : (1 - coe) * value).int_value;
                return true;
            }
            return false;
        }

        //获取属性
        public static Fix64 GetProfit(this Role self, string attr)
        {
            return self.ProfitData.GetAttr(attr);
        }

        public static Fix64 GetProfit(this Role self, string attr, string attr2)
        {
            return self.ProfitData.GetAttr(attr) + self.ProfitData.GetAttr(attr2);
        }

        public static int GetProfitInt(this Role self, string attr)
        {
            return self.ProfitData.GetIntAttr(attr);
        }

        public static int GetProfitInt(this Role self, int value, bool up, string attr)
        {
            // Flat bonus: the integer amount is added for "up" and subtracted for "down".
            var amount = self.ProfitData.GetIntAttr(attr);
            if (amount != 0)
            {
                value = up ? value + amount : value - amount;
            }
            // The result is floored at zero. For example, 5 down by 8 gives -3, which is returned
            // as 0.
            return value < 0 ? 0 : value;
        }

        public static bool HasProfit(this Role self, string attr)
        {
            // Only a positive integer attribute counts as present. A zero or negative value reads
            // as having no bonus.
            return self.ProfitData.GetIntAttr(attr) > 0;
        }

        /// <summary>
        /// 增加紀錄並刷新轉職關聯數據
        /// </summary>
        public static void AddGlobalAttrRecord(this Player self, GlobalAttrRequire subType, int value, Action callback = null)
        {
            // The record is changed first, so the relative refresh and the collected-attribute
            // refresh that follow run after the new value is stored.
            self.AddRecord((int)TimelessType.GlobalAttr, (int)subType, value, callback);
            self.RefreshRecordRelative(subType);
            self.Role.CultivateData.RefreshCollectAttr(subType);
        }

        /// <summary>
        /// 设值紀錄並刷新轉職關聯數據
        /// </summary>
        public static void SetGlobalAttrRecord(this Player self, GlobalAttrRequire subType, int value, Action callback = null)
        {
            self.SetRecord((int)TimelessType.GlobalAttr, (int)subType, value, callback);
            self.RefreshRecordRelative(subType);
            // The collected attributes are refreshed only after the cultivation groups have been
            // set up. Before that, only the record and its relatives are updated.
            if (self.Role.CultivateData.Groups != null) //校验过组信息 没校验过不刷新
            {
                self.Role.CultivateData.RefreshCollectAttr(subType);
            }
        }

        /// <summary>
        /// 移除紀錄並刷新轉職關聯數據
        /// </summary>
        public static void RemoveGlobalAttrRecord(this Player self, GlobalAttrRequire subType, Action callback = null)
        {
            // Removal updates the collected attributes under the same groups condition as setting
            // a value.
            self.RemoveRecord((int)TimelessType.GlobalAttr, (int)subType, callback);
            if (self.Role.CultivateData.Groups != null)
            {
                self.Role.CultivateData.RefreshCollectAttr(subType);
            }
        }

        /// <summary>
        /// These record overloads forward to Role. A subType selects an entry under the record
        /// type, and the optional callback is passed through unchanged.
        /// </summary>
        public static bool SetRecord(this Player self, int type, bool flag, Action callback = null)
        {
            return self.Role.SetRecord(type, flag, callback);
        }

        public static bool SetRecord(this Player self, int type, int subType, bool flag, Action callback = null)
        {
            return self.Role.SetRecord(type, subType,  flag, callback);
        }

        public static void SetRecord(this Player self, int type, int value, Action callback = null)
        {
            self.Role.SetRecord(type, value, callback);
        }

        public static void SetRecord(this Player self, int type, int subType, int value, Action callback = null)
        {
            self.Role.SetRecord(type, subType, value, callback);
        }

        public static bool SetMaxRecord(this Player self, int type, int value, Action callback = null)
        {
            return self.Role.SetMaxRecord(type, value, callback);
        }

        public static bool SetMaxRecord(this Player self, int type, int subType, int value, Action callback = null)
        {
            return self.Role.SetMaxRecord(type, subType, value, callback);
        }

        public static void AddRecord(this Player self, int type, int value, Action callback = null)
        {
            self.Role.AddRecord(type, value, callback);
        }

        public static void AddRecord(this Player self, int type, int subType, int value, Action callback = null)
        {
            self.Role.AddRecord(type, subType, value, callback);
        }

        public static void RemoveRecord(this Player self, int type, Action callback = null)
        {
            self.Role.RemoveRecord(type, callback);
        }

        public static void RemoveRecord(this Player self, int type, int subType, Action callback = null)
        {
            self.Role.RemoveRecord(type, subType, callback);
        }

        public static int GetRecord(this Player self, int type)
        {
            return self.Role.GetRecord(type);
        }

        public static int GetRecord(this Player self, int type, int subType)
        {
            return self.Role.GetRecord(type, subType);
        }

        public static bool HasRecord(this Player self, int type)
        {
            return self.Role.HasRecord(type);
        }

        public static bool HasRecord(this Player self, int type, int subType)
        {
            return self.Role.HasRecord(type, subType);
        }

        /// <summary>
        /// The daily variants mirror the persistent record methods and forward to the Role's daily
        /// record methods.
        /// </summary>
        public static bool SetDailyRecord(this Player self, int type, bool flag, Action callback = null)
        {
            return self.Role.SetDailyRecord(type, flag, callback);
        }

        public static bool SetDailyRecord(this Player self, int type, int subType, bool flag, Action callback = null)
        {
            return self.Role.SetDailyRecord(type, subType, flag, callback);
        }

        public static void SetDailyRecord(this Player self, int type, int value, Action callback = null)
        {
            self.Role.SetDailyRecord(type, value, callback);
        }

        public static void SetDailyRecord(this Player self, int type, int subType, int value, Action callback = null)
        {
            self.Role.SetDailyRecord(type, subType, value, callback);
        }

        public static void AddDailyRecord(this Player self, int type, int value, Action callback = null)
        {
            self.Role.AddDailyRecord(type, value, callback);
        }

        public static void AddDailyRecord(this Player self, int type, int subType, int value, Action callback = null)
        {
            self.Role.AddDailyRecord(type, subType, value, callback);
        }

        public static void RemoveDailyRecord(this Player self, int type, Action callback = null)
        {
            self.Role.RemoveDailyRecord(type, callback);
        }

        public static void RemoveDailyRecord(this Player self, int type, int subType, Action callback = null)
        {
            self.Role.RemoveDailyRecord(type, subType, callback);
        }

        public static int GetDailyRecord(this Player self, int type)
        {
            return self.Role.GetDailyRecord(type);
        }

        public static int GetDailyRecord(this Player self, int type, int subType)
        {
            return self.Role.GetDailyRecord(type, subType);
        }

        public static bool HasDailyRecord(this Player self, int type)
        {
            return self.Role.HasDailyRecord(type);
        }

        public static bool HasDailyRecord(this Player self, int type, int subType)
        {
            return self.Role.HasDailyRecord(type, subType);
        }

        public static UnitEns GetUnit(this Player self, string iid)
        {
            return self.Role.UnitContainer.GetUnit(iid);
        }

        public static UnitEns GetUnit(this Player self, long iid)
        {
            // Regular units are searched first. When none matches, the special unit store is
            // searched with the same id.
            var normal = self.Role.UnitContainer.GetUnit(iid);
            if (normal != null) {
                return normal;
            }
            return self.Role.SpecialUnit.GetSpecialUnit(iid);
        }

        public static List<long> GetUnitList(this Player self, int classId)
        {
            return self.Role.UnitContainer.GetUnitList(classId);
        }

        public static List<long> GetSpecialUnitList(this Player self, int classId)
        {
            return self.Role.SpecialUnit.GetSpecialUnitList(classId);
        }

        public static bool HasUnit(this Player self, int classId)
        {
            return self.Role.UnitContainer.HasUnit(classId);
        }

        public static bool ContainsUnit(this Player self, long iid)
        {
            // The id is converted with UID before lookup, unlike GetUnit(long), which passes the
            // raw id.
            return self.Role.UnitContainer.Contains(iid.UID());
        }

        /// <summary>
        /// 获取職位卡片的分數
        /// </summary>
        public static int GetUnitJobScore(this Player self, UnitJob job)
        {
            // Sums collection scores over all units of the job. Each unit adds the picture score
            // for every quality step from 1 up to its recorded collected quality. For example, a
            // record of 3 adds the scores for steps 1, 2 and 3, and a record of 0 adds nothing.
            int sum = 0;
            var list = UnitConfigCategory.Instance.GetUnitList(job);
            foreach (var uid in list)
            {
                int quality = self.GetRecord((int)TimelessType.CollectedUnitQuality, uid);
                for (int i = 1; i <= quality; ++i) {
                    var config = UnitConfigCategory.Instance.Get(uid);
                    // Scores are looked up by the unit's base config quality together with the
                    // step, so two units with different base quality can score differently at the
                    // same step.
                    var qConfig = UnitPictureConfigCategory.Instance.GetNewConfig(config.Quality, i);
                    sum += qConfig.Score;
                }
            }
            return sum;
        }

        /// <summary>
        /// 获得新卡
        /// </summary>
        public static void GainNewUnit(this Player self, UnitConfig unitConfig)
        {
            if (unitConfig == null) {
                return;
            }

            // A unit already marked in the GainedUnitKey record adds nothing. The record is only
            // read here.
            var has = self.HasRecord((int)TimelessType.GainedUnitKey, unitConfig.Id);

            if (has) {
                return;
            }
            // Each of the job, race and type switches adds at most one counter, and values not
            // listed add nothing. A new unit can therefore raise up to four global-attribute
            // records, counting the element check below.
            switch (unitConfig.UnitJob) {
                case UnitJob.Summoner: self.AddGlobalAttrRecord(GlobalAttrRequire.GainSummoner, 1); break;
                case UnitJob.Mage: self.AddGlobalAttrRecord(GlobalAttrRequire.GainMage, 1); break;
                case UnitJob.Archer: self.AddGlobalAttrRecord(GlobalAttrRequire.GainArcher, 1); break;
                case UnitJob.Guardian: self.AddGlobalAttrRecord(GlobalAttrRequire.GainGuardian, 1); break;
                case UnitJob.Vanguard: self.AddGlobalAttrRecord(GlobalAttrRequire.GainCharge, 1); break;
            }

            switch (unitConfig.UnitRace) {
                case UnitRace.Demigod: self.AddGlobalAttrRecord(GlobalAttrRequire.GainDemigod, 1); break;
                case UnitRace.Human: self.AddGlobalAttrRecord(GlobalAttrRequire.GainHuman, 1); break;
                case UnitRace.Demon: self.AddGlobalAttrRecord(GlobalAttrRequire.GainDemon, 1); break;
                case UnitRace.Elf: self.AddGlobalAttrRecord(GlobalAttrRequire.GainElf, 1); break;
                case UnitRace.Darkin: self.AddGlobalAttrRecord(GlobalAttrRequire.GainDarkin, 1); break;
                case UnitRace.Machinery: self.AddGlobalAttrRecord(GlobalAttrRequire.GainMachinery, 1); break;
                case UnitRace.OtherWorld: self.AddGlobalAttrRecord(GlobalAttrRequire.GainOtherWorld, 1); break;
            }

            switch (unitConfig.UnitType) {
                case UnitType.Turret: self.AddGlobalAttrRecord(GlobalAttrRequire.GainTurret, 1); break;
                case UnitType.Armor: self.AddGlobalAttrRecord(GlobalAttrRequire.GainArmor, 1); break;
                case UnitType.Amplifier: self.AddGlobalAttrRecord(GlobalAttrRequire.GainAmplifier, 1); break;
            }

            if (unitConfig.UnitAttr != UnitAttrType.None)
            {
                self.AddGlobalAttrRecord(GlobalAttrRequire.ElementHero, 1);
            }
        }

        public static void AfterRefreshUnitQuality(this Player self, UnitConfig unitConfig, int quality, bool noRecord = false)
        {
            //主题关卡
            if (!noRecord) {
                // Only Charger and Guard units record the quality count, add J2 theme progress and
                // publish the level-up event. Other types except Castle add K1 progress instead,
                // and noRecord skips all of this.
                if (unitConfig.UnitType == UnitType.Charger || unitConfig.UnitType == UnitType.Guard) {
                    // The quality is the record's subType and 1 is the increment, so the record
                    // counts how many times each quality was reached.
                    self.AddRecord((int)TimelessType.UnitQualityNum, quality, 1);
                    self.Role.AddThemeProg(ThemeType.J2, 1, quality);

                    Game.EventSystem.Publish(EventIdType.OnUnitQualityLevelUp, self.Role, unitConfig.Id, quality);
                }
                else if (unitConfig.UnitType != UnitType.Castle)
                {
                    self.Role.AddThemeProg(ThemeType.K1, 1, quality);
                }
            }

            // A stored collection quality below the unit's base quality is treated as the base
            // quality. This keeps a missing or stale record from counting as progress.
            int collectQuality = self.GetRecord((int) TimelessType.CollectedUnitQuality, unitConfig.Id);
            bool smaller = collectQuality.IsQualitySmaller(unitConfig.Quality);
            if (smaller) {
                collectQuality = unitConfig.Quality;
            }
            // A positive delta from the new quality to the collected quality means a new best,
            // which is saved and may trigger a gift pack for Armor, Army and Turret units.
            if (quality.GetQualityDelta(collectQuality) > 0) {
                //判断是否新解锁卡牌品質 若是刷新其他品質組合條件
                self.SetRecord((int) TimelessType.CollectedUnitQuality, unitConfig.Id, quality);

                if (unitConfig.UnitType == UnitType.Armor || unitConfig.UnitType == UnitType.Army || unitConfig.UnitType == UnitType.Turret) {
                    var comp = SingleComponent<GiftPackComponent>.Instance;
                    comp.TryPushPartQuality(self.Role, quality);
                }
            } else  {
                // With no new best, the record is rewritten only when it was below the base
                // quality. This corrects a bad history without writing on every refresh.
                if (smaller) {
                    //防止多次刷新歷史記錄 此處限定只有當歷史記錄出錯時才更新
                    self.SetRecord((int) TimelessType.CollectedUnitQuality, unitConfig.Id, quality);
                }
            }
        }
        
        public static void RefreshSlotUnlock(this Player self, int beforeLevel, int level)
        {
            // Looks up the slot configs that SlotHelper returns between the two levels and applies
            // the shared unlock rules to them.
            var cfgs = SingleComponent<SlotHelper>.Instance.GetLevelConfigs(beforeLevel, level);
            RefreshSlotUnlock(self, cfgs);
        }

        public static void RefreshReinforcementsSlotUnlock(this Player self)
        {
            var cfgs = UnitSlotConfigCategory.Instance.GetSortConfigs();
            var result = new List<UnitSlotConfig>();
            for (var i = 0; i < cfgs.Count; i++) {
                var cfg = cfgs[i];
                // Only Reinforcements slots are considered. An entry is kept when its unlock
                // system is open or the player level reaches its value, and entries of other
                // unlock types are left out of this pass.
                if (cfg.UnitType == UnitType.Reinforcements)
                {
                    if (cfg.SlotUnlockType == SlotUnlockType.Unlock && self.IsUnlock(cfg.SlotUnlockValue))
                    {
                        result.Add(cfg);
                    }
                    else if (cfg.SlotUnlockType == SlotUnlockType.Level && self.Level >= cfg.SlotUnlockValue)
                    {
                        result.Add(cfg);
                    }
                }
            }
            RefreshSlotUnlock(self, result);
        }

        public static void RefreshSlotUnlock(this Player self, List<UnitSlotConfig> cfgs)
        {
            if (cfgs == null) {
                return;
            }

            foreach (var cfg in cfgs) {
                // Slots that are already unlocked are skipped, so running this again makes no
                // change.
                if (self.Profile.IsSlotUnlock(cfg.Id)) {
                    continue;
                }
                // Level-type entries are not checked again here. The caller's choice of configs
                // stands as the level check.
                if (cfg.SlotUnlockType == SlotUnlockType.Unlock && self.IsUnlock(cfg.SlotUnlockValue) == false) {
                    continue;
                }
                // A Front slot needs the slot whose id is one lower to be unlocked. Because the
                // list is walked in order, a chain of Front slots listed by ascending id can all
                // unlock in one pass.
                if (cfg.SlotUnlockType == SlotUnlockType.Front && self.Profile.IsSlotUnlock(cfg.Id - 1) == false) {
                    continue;
                }
                self.Role.SetSlotUnlock(cfg, true);
            }
        }

		//上陣卡槽第一格解鎖後增加蜜莉克雅卡片
        public static void RefreshFirstSlotUnit(this Player self, int magicType = 0)
        {
			// The FlagCount record works as a packed flag. Its last two digits below 10 mean the
			// first-slot unit has not been granted yet. For example, 3 grants the unit and becomes
			// 13, and 13 makes later calls do nothing.
			var flag = self.GetRecord((int) TimelessType.FlagCount);
			var oldFlag = flag;
			var firstSlotID = 401;
			var firstSlotMilicia = 94004;
			if (self.IsSlotUnlock(firstSlotID) && flag % 100 < 10) {
				self.AddUnit(firstSlotMilicia, "解锁", magicType);
				flag += 10;
			}
			// The record is written only when the flag changed, so calls that grant nothing store
			// nothing.
			if (oldFlag != flag)
			{
				self.SetRecord((int)TimelessType.FlagCount, flag);
			}
        }

        public static void ResonateUnitDown(this Player self, long iid)
        {
	        var unit = self.GetUnit(iid);
	        if (unit != null) {
		        self.Role.GetUnitMaxSlot();
		        var count = self.Role.ResonanceInfo.GetUnitSlotCount();
		        // The resonance slots are scanned for the unit. The first matching slot is emptied
		        // and given a cooldown, then the method returns, so only one slot is cleared.
		        for (var i = 0; i < count; ++i) {
			        var _iid = self.Role.ResonanceInfo.GetUnit(i);
			        if (_iid == iid) {
				        self.Role.ResonanceInfo.SetUnitSlot(i, 0);
				        self.Role.ResonanceInfo.SetSlotCool(1, i, DateMgr.Game.Now + 86400);
				        return;
			        }
		        }
	        }
        }
        
        //增加卡片
        public static bool AddUnit(this Player self, int id, string logFrom, int magicType = 0, int quality = 0,
            int ensType = 0)
        {
            // Always adds one unit. The quality, magic type and ensType defaults are passed to
            // Role as they are.
            return self.Role.AddUnit(id, 1, logFrom, magicType, quality, ensType);
        }

        public static long AddPart(this Player self, int id, string logFrom, int quality, int amount,
            int magicType = 0, int ensType = 0)
        {
            return self.Role.AddPart(id, logFrom, quality, amount, magicType, ensType);
        }

        public static bool AddSpecialUnit(this Player self,  ref long iid, int id, string logFrom, int ensType, int magicType = 0, int quality = 0)
        {
            // The id is passed by ref so the Role can return the new special unit's instance id to
            // the caller.
            return self.Role.AddSpecialUnit(ref iid, id, 1, logFrom, ensType, magicType, quality);
        }

        public static void RemoveUnit(this Player self, long iid, string logFrom)
        {
            self.Role.RemoveUnit(iid, logFrom);
        }

        public static void RemoveSpecialUnit(this Player self, long iid, string logFrom)
        {
            self.Role.RemoveSpecialUnit(iid, logFrom);
        }

        public static void ClearSpecialUnits(this Player self, UnitEnsType type)
        {
            // Every special unit of the given type is removed, each logged with the same fixed
            // source string. A missing list does nothing.
            var list = self.SpecialUnit.GetUnitEnsList(type);
            if (list != null) {
                foreach (var unit in list) {
                    self.RemoveSpecialUnit(unit.IID, "试炼山谷");
                }
            }
        }
    }
}
