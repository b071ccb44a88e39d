/*
 * Implements player-side game rules as extension methods on Player, Role and a few entity types.
 * These cover handbook rewards, unlock mails, opponent-team selection, the race tower, trial
 * enemies, collections and collection groups, equipment, emblems, holy items, broadcast horns,
 * client dialogs and system unlocks. Related steps call each other: CheckRaceTower validates a
 * fight against record 1516, which BalanceRaceTower later advances. UpgradeCollection adds
 * attributes and then re-scores the item's collection group. TakeOnEquip goes through TakeOffEquip
 * and ReturnEquipToBag before equipping. FinishHandBook ends in UnlockSystem. Most horn methods
 * send a filtered server-wide announcement and fall back to a personal one for the sender.
 */
using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;
using Object = System.Object;

namespace ETHotfix
{
    public static partial class PlayerExtension
    {
        /// <summary>
        /// Applies the reward of handbook entry id. An unknown id changes nothing. Otherwise it
        /// stores id as HandBookLevel, logs it, and grants the slot unlock, unit, bonus and system
        /// unlock that the config defines. A zero value in any of those fields skips that reward.
        /// </summary>
        public static async ETTask FinishHandBook(this Player player, int id)
        {
            HandBookDataConfig config = HandBookDataConfigCategory.Instance.Get(id);
            if (config == null)
            {
                return;
            }
            player.Profile.HandBookLevel = id;

            TA.LogHandBook2(player, id);

            int animId = config.AnimId;
            int addUnit = config.AddUnit;
            int unlockKind = config.UnlockKind;

            // The slot is unlocked only once. CheckSlotUnlock runs right after SetSlotUnlock so
            // that the profile re-evaluates slot state with the new unlock included.
            if (animId != 0 && !player.Profile.IsSlotUnlock(animId))
            {
                PlayerProfileSystem.SetSlotUnlock(player.Role, UnitSlotConfigCategory.Instance.Get(animId), true);
                PlayerProfileSystem.CheckSlotUnlock(player.Profile);
            }

            if (addUnit != 0)
            {
                AddUnit(player, addUnit, "指挥官手册");
            }

            // A second reward type of 1 means a bonus whose item and amount are read from the
            // first two entries of Value2, so Value2 must hold at least two elements in that case.
            if (config.RewordType2 == 1)
            {
                GiveBonus(player, config.Value2[0], config.Value2[1], "指挥官手册");
            }

            // The error string returned by UnlockSystem is not used here. This is the only awaited
            // step, so every reward above is already applied before it runs.
            if (unlockKind != 0)
            {
                await UnlockSystem(player, unlockKind);
            }
        }

        /// <summary>
        /// Posts the configured mails tied to unlockType, visiting them in the order the config
        /// category returns them. A null list means there are no mails for this type.
        /// </summary>
        public static void CheckMails(this Player self, UnlockType unlockType)
        {
            List<MailConfig> mailConfigList = MailConfigCategory.Instance.GetUnlockMails((int)unlockType);

            if (mailConfigList == null)
            {
                return;
            }

            string errorText = null;
            for (int i = 0; i < mailConfigList.Count; i++)
            {
                MailConfig config = mailConfigList[i];

                // The loop stops at the first mail whose unlock condition is not met. Mails after
                // it are not checked in this call, even if their own conditions would pass.
                if (!SingleComponent<UnlockHelper>.Instance.CheckUnlock(self, unlockType, config.UnlockValue, ref errorText))
                {
                    break;
                }

                // A mail is posted only when SetRecord on record 510 for its id returns true. A
                // false result skips just that mail and the loop carries on.
                if (!SetRecord(self, 510, config.Id, true))
                {
                    continue;
                }

                MailComponentSystem.Post(Mail.Personal.Import(config.Export()), self.Guid);
            }
        }

        /// <summary>
        /// Picks an opponent team near the given power (the player's MaxPower when 0). It tries the
        /// player's own Battle and SplitBattle teams first, then a random zone player's Battle
        /// team, and finally the player's own Battle team scaled by TeamPlus.
        /// </summary>
        public static async ETTask<DData> GetPlayerBattleTeam(this Player player, long power = 0)
        {
            if (power == 0)
            {
                power = player.MaxPower;
            }
            // The tolerance is 10% of power, clamped to 10,000–300,000. For example, 50,000 gives
            // 5,000, which becomes 10,000; 1,000,000 gives 100,000; and 5,000,000 gives 500,000,
            // which becomes 300,000.
            long offset = Math.Clamp((long)(power * 0.1f), 10000, 300000);
            DData teamDb = null;
            //战力合适    队伍平衡度不能过高
            if (Mathf.Abs(player.MaxPower - power) <= offset)
            {
                // The player's own teams are considered only when their MaxPower lies within the
                // tolerance of the requested power. Each team then also has to pass the team-power
                // check on its own.
                teamDb = GetTeamDb(player, TeamType.Battle);
                if (CheckBattleTeamPower(teamDb, power, offset))
                    return teamDb;

                DData splitTeamdb = GetTeamDb(player, TeamType.SplitBattle);//无缝衔接
                if (CheckBattleTeamPower(splitTeamdb, power, offset))
                    return splitTeamdb;
            }

            //根据战力查询玩家                   
            DData playerTeam = null;
            // The search window is power ± offset. For power 1,000,000 the zone query covers
            // 900,000 to 1,100,000.
            long minPower = power - offset;
            long maxPower = power + offset;
            List<RankRecord> playerList = await SingleComponent<PlayerComponent>.Instance.QueryZonePlayersByPower(minPower, maxPower, player.Guid);
            if (playerList != null)
            {
                // Shuffling the list means repeated calls can pick different opponents. Players
                // are then tried one by one, and each try awaits a team fetch, until a Battle team
                // falls within the tolerance.
                playerList.SortRandom();
                for (int i = 0; i < playerList.Count; i++)
                {
                    RankRecord p = playerList[i];
                    // The player's own Guid is passed to the query and is also skipped here, so
                    // the player is never matched against themselves.
                    if (p.Guid == player.Guid)
                        continue;

                    DData nextTeam = await Api.Player.GetTeamAsync(p.Guid, TeamType.Battle);
                    if (CheckBattleTeamPower(nextTeam, power, offset))
                    {
                        playerTeam = nextTeam;
                        break;
                    }
                }
            }

            if (playerTeam != null)
                return playerTeam;

            //还没取到队伍的话就用自己的主战队伍
            if (teamDb == null)
                teamDb = GetTeamDb(player, TeamType.Battle);

            // Fallback: the TeamPlus factor applied is target power divided by the team's own
            // power. For target 120,000 and team power 100,000 the factor is 1.2. This writes into
            // the DData that GetTeamDb returned.
            long oriPower = teamDb.GetTempTeamPower();
            Fix64 addPlus = (Fix64)(power * 1f / oriPower);
            teamDb.PlusFix64("TeamPlus", addPlus);
            return teamDb;
        }

        /// <summary>
        /// Returns true when the team exists and its temp team power is within offset of power,
        /// both ends included. For power 100,000 and offset 10,000, teams from 90,000 to 110,000
        /// pass.
        /// </summary>
        public static bool CheckBattleTeamPower(DData teamDb, long power, long offset = 10000)
        {
            if (teamDb == null)
                return false;

            if (Math.Abs(teamDb.GetTempTeamPower() - power) <= offset)
                return true;

            return false;
        }

        /// <summary>
        /// Validates a race tower fight before it starts. It returns null when allowed, or the
        /// first matching error in this order: feature locked, race not open, not an open weekday,
        /// wrong floor, floor already finished, no attempts left, no DefenceAssult team.
        /// </summary>
        public static DData CheckRaceTower(Player player, int level, int race)
        {
            if (!player.IsUnlock(51))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }
            if (!CommonConfig.RaceTowerOpenRaces.Contains(race))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int day = DateMgr.Game.GetDayOfWeek();
            if (!CommonHelper.Instance.GetRaceTowerOpenDay(race).Contains(day))
            {
                return ResponseUtil.CommonError("RaceTower_Over");
            }
            // Record 1516 keyed by race holds the last cleared floor, which BalanceRaceTower
            // writes. Only the next floor is accepted: a stored 4 allows only level 5.
            int currentLevel = player.GetRecord(1516, race) + 1;
            if (level != currentLevel)
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }
            // Each race has its own level type, 56000 + 1000 × (race − 1). Race 1 maps to 56000
            // and race 3 to 58000. BalanceRaceTower uses the same formula for its bonus lookup.
            if (SingleComponent<LevelHelper>.Instance.IsFinishLv(56000 + 1000 * (race - 1), level))
            {
                return ResponseUtil.CommonError("RaceTower_Finish");
            }
            int times = player.Role.GetRaceTowerLeftTimes(race);
            if (times <= 0)
            {
                return ResponseUtil.CommonError("RaceTower_Floor");
            }
            TeamType teamType = TeamType.DefenceAssult;
            TeamEns ens = player.Role.GetTeam(teamType);
            if (ens == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            return null;
        }

        /// <summary>
        /// 处理势力塔结算
        /// </summary>
        /// <param name="player"></param>
        /// <param name="isWin">是否胜利</param>
        /// <param name="race">势力</param>
        /// <param name="level">层级</param>
        /// <returns></returns>
        public static async ETTask<DData> BalanceRaceTower(Player player, bool isWin, int race, int level)
        {
            // Settles a race tower fight. A win updates the rank, grants the floor bonus and
            // advances record 1516. Every settlement, won or lost, counts toward the daily record,
            // resets RaceTowerTime and adds an attempt. The returned DData is empty.
            Role role = player.Role;
            DData response = new DData();

            if (isWin)
            {
                bool isSameDay = role.SerProfile.RaceTowerTime == DateMgr.Game.GetDayStartTime();
                // The rank id is 12 + race − 1, so race 1 posts to rank 12 and race 2 to rank 13.
                // The floor level is submitted as the score.
                await Api.Rank.TryInsertAsync(role, 12 + race - 1, level);
                LevelBonusConfig config = SingleComponent<LevelHelper>.Instance.GetLevelBouns((LevelType)(56000 + 1000 * (race - 1)), level);
                if (config != null)
                {
                    player.AddGold(config.Gold, "势力塔");
                    player.AddDiamond(config.Diamond, "势力塔");
                    player.AddUnitExp(config.UnitExp, "势力塔");
                    var bonusInfos = config.GetBonusInfos();
                    player.GiveBonus(bonusInfos, "势力塔");
                }
                // Record 1601 for this race is decremented only on a win whose RaceTowerTime
                // matched today's start.
                if (isSameDay)
                {
                    player.AddRecord(1601, race, -1);
                }

                player.SetRecord(1516, race, level);
            }
            // Checking the daily record before incrementing it means the weekly task gets progress
            // only on the first settlement of the day.
            if (player.GetDailyRecord(1602) == 0)
            {
                role.AddWeeklyTaskProg(2009, 1);
            }
            player.AddDailyRecord(1602, 1);
            role.SerProfile.RaceTowerTime = 0;
            role.SerProfile.AddRaceTowerTimes(race);
            if (isWin)
            {
                role.SerProfile.SetLastRaceTowerTime(race, DateMgr.Game.Now);
            }
            return response;
        }

        /// <summary>
        /// Builds the enemy team for trial node nodeId from a random robot team. Per-slot HP, skill
        /// and holy ratios come from the node's battle data. With reject set, slot positions are
        /// kept only for slots that still have HP, plus the fixed castle, panel, turret and armor
        /// slots.
        /// </summary>
        public static DData GetTrialEnemy(Player player, int nodeId, int type, bool reject = true)
        {
            TrialEventType eventType = (TrialEventType)type;
            TrialNodeEns trials = player.Trial.CheckFirstExecution(player, nodeId, type);
            DData enemyTeam = new DData();
            DData team = player.Trial.GetRandomRobote(nodeId, eventType);
            // The node returned by CheckFirstExecution is read as a battle node. Its HpP, CdP and
            // HolyP arrays are indexed in parallel with GlobalConstant.AllTrialSlot.
            TrialBattleNodeEns battleNode = trials as TrialBattleNodeEns;
            enemyTeam.Add("ActorId", battleNode.ActorId);
            enemyTeam.Add("NodeId", nodeId);

            List<DData> slotsData = new List<DData>();
            List<DData> keptSlots = new List<DData>();
            var slotInfo = team.QueryDataList("SlotInfos");
            for (int i = 0; i < GlobalConstant.AllTrialSlot.Length; i++)
            {
                // Each trial slot gets an entry even when its HP ratio is 0. The "SkillP" key
                // carries the CdP value.
                slotsData.Add(new DData("SlotId", GlobalConstant.AllTrialSlot[i], "HpP", battleNode.HpP[i], "SkillP", battleNode.CdP[i], "HolyP", battleNode.HolyP[i]));

                // Only slots with a positive HP ratio keep their placement entry. The inner loop
                // takes the first SlotInfos element whose Slot matches and then stops.
                if (battleNode.HpP[i] > 0 & reject)
                {
                    //没有队伍血量去掉站位信息
                    foreach (DData slot in slotInfo)
                    {
                        if (slot.QueryInt("Slot") == GlobalConstant.AllTrialSlot[i])
                        {
                            keptSlots.Add(slot);
                            break;
                        }
                    }
                }
            }

            // Slots matching any of these four special ids are added after the HP-filtered ones,
            // whatever their HP. Without reject, the robot's SlotInfos list is passed through
            // unchanged.
            if (reject)
            {
                //从两半自爆  神殿  机械师位置去掉
                foreach (DData slot in slotInfo)
                {
                    if (slot.QueryInt("Slot") == TeamData.CastleSlot || slot.QueryInt("Slot") == (int)RobotSlot.Panel
                        || slot.QueryInt("Slot") == GlobalConstant.TurretRoboteSlot || slot.QueryInt("Slot") == (int)RobotSlot.Armor)
                    {
                        keptSlots.Add(slot);
                    }
                }
                enemyTeam.Add("SlotInfos", keptSlots);
            }
            else
            {
                enemyTeam.Add("SlotInfos", team.QueryDataList("SlotInfos"));
            }

            enemyTeam.Add("SlotsData", slotsData);
            enemyTeam.Add("Shape", team.QueryInt("Shape"));
            enemyTeam.Add("TeamType", team.QueryInt("TeamType"));
            enemyTeam.Add("TrialEventType", type);
            enemyTeam.Add("ConfigId", team.QueryInt("ConfigId"));
            enemyTeam.Add("Icon", team.QueryInt("Icon"));
            return new DData("team", enemyTeam);
        }

        #region 图鉴

        /// <summary>
        /// 添加某个图鉴
        /// </summary>
        /// <param name="self"></param>
        /// <param name="classId"></param>
        /// <param name="logFrom"></param>
        /// <param name="magicType"></param>
        public static bool AddCollection(this Player self, int classId, string logFrom, int magicType)
        {
            // Adds one copy of collection classId to the role and returns the Role.AddCollection
            // result.
            return self.Role.AddCollection(classId, 1, logFrom, magicType);
        }

        /// <summary>
        /// 记录关联更新
        /// </summary>
        /// <param name="self"></param>
        /// <param name="gaRequire"></param>
        public static void RefreshRecordRelative(this Player self, GlobalAttrRequire gaRequire)
        {
            // Re-evaluates conditional collection attributes after the value behind gaRequire
            // changes. Only keys of the map are used. Collections the role does not own, or that
            // are inactive, are skipped.
            Dictionary<int, bool> map = CollectionConfigCategory.Instance.GetAttrCollections((int)gaRequire);
            if (map != null)
            {
                Role role = self.Role;
                foreach (int id in map.Keys)
                {
                    CollectionEns collection = role.Collections.Get(id);
                    if (collection != null && collection.IsActive)
                    {
                        role.UpdateConditionAttr(collection, gaRequire);
                    }
                }
            }
        }

        /// <summary>
        /// 收藏品升级
        /// </summary>
        /// <param name="player"></param>
        /// <param name="collection"></param>
        /// <param name="type"></param>
        public static void UpgradeCollection(this Player player, CollectionEns collection, CollectionUpgrade type)
        {
            // Nothing happens when CheckCollection fails. Activation applies attributes without
            // the star step. A star-up applies them with the star step, and only for an already
            // active collection that is not of the Special type. Both paths then re-score the
            // collection's group.
            if (!collection.CheckCollection(out CollectionConfig config))
            {
                return;
            }
            switch (type)
            {
                case CollectionUpgrade.Active:
                    collection.AdditionCollectionAttr(config, false);
                    player.Role.RefreshCollectionGroup(collection.ID);
                    break;
                case CollectionUpgrade.StarUp:
                    if (!collection.IsActive) return;
                    if (config.Type == CollectType.Special) return;

                    collection.AdditionCollectionAttr(config, true);
                    player.Role.RefreshCollectionGroup(collection.ID);
                    break;
            }
        }


        /// <summary>
        /// 附加收藏品属性到角色属性
        /// </summary>
        /// <param name="self"></param> 收藏品实体
        /// <param name="config"></param> 收藏品配置实体
        /// <param name="isUp"></param> 是否升星
        private static void AdditionCollectionAttr(this CollectionEns self, CollectionConfig config, bool isUp)
        {
            // isUp becomes the step passed to RefreshNormalAttr: 0 on activation, 1 on star-up.
            // Base attributes are refreshed first, then fixed attributes.
            int upValue = isUp ? 1 : 0;
            self.RefreshNormalAttr(config.BaseAttr, upValue, false);
            self.RefreshNormalAttr(config.FixedAttr, upValue, false);
        }

        /// <summary>
        /// 更新条件属性
        /// </summary>
        /// <param name="role"></param>
        /// <param name="collection"></param>
        private static void UpdateConditionAttr(this Role role, CollectionEns collection, GlobalAttrRequire gaRequire)
        {
            // For each fixed attribute of Condition type whose condition maps to gaRequire, this
            // computes how many times the requirement is met, capped by the limit for the current
            // star. It applies only the increase over the stored level.
            CollectionConfig config = CollectionConfigCategory.Instance.Get(collection.ID);

            int[] fixedArr = config.FixedAttr;
            for (int i = 0, len = fixedArr.Length; i < len; i++)
            {
                CollectionAttrConfig data = CollectionAttrConfigCategory.Instance.Get(fixedArr[i]);
                if (data.Type == ArtifactAttrType.Condition)
                {
                    GlobalAttrRequire attrRequire = CollectionConditionConfigCategory.Instance.GetCollectionCondition(data.Cond);
                    if (attrRequire == gaRequire)
                    {
                        //总条件满足倍数
                        int multiply = SingleComponent<GlobalAttrHelper>.Instance.GetMultiply(role, attrRequire, data.Require, data.GetLimit(collection.Star));

                        //已经达到的倍数
                        int oldMultiply = collection.GetConditionLevel((int)attrRequire);
                        // Multipliers only rise here. If Value is 50, the stored level is 2 and
                        // the new multiplier is 5, the attribute grows by 50 × 3 = 150. A lower
                        // multiplier leaves both the stored level and the attribute unchanged.
                        if (multiply > oldMultiply)
                        {
                            collection.SetConditionLevel((int)attrRequire, multiply);
                            role.AddArtifactMsg(data.Cond);
                            // The condition level and artifact message are updated even when the
                            // attribute is not a player attribute. Only the attribute change
                            // itself is gated by this check.
                            if (PlayerAttrConfigCategory.Instance.IsPlayerAttr(data.Attr))
                            {
                                RefreshAttr(role.ProfitData, data.Attr, data.Value * (multiply - oldMultiply), data.Item, "收藏品属性", 3, false);
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// 增加收藏值
        /// </summary>
        /// <param name="role"></param>
        /// <param name="value"></param>
        public static async ETTask AddCollectValue(this Role role, int value)
        {
            // Adds value to the stored collect value, then pushes the new total to extra message
            // 49, to the CollectDegree global record and to rank 10, in that order.
            role.Profile.CollectValue += value;
            role.Player.AddExtraMessage(49);
            int collectValue = role.Profile.CollectValue;
            role.Player.SetGlobalAttrRecord(GlobalAttrRequire.CollectDegree, collectValue);
            await Api.Rank.TryInsertAsync(role, 10, collectValue);
        }

        #endregion

        #region 收藏组
        /// <summary>
        /// 收藏组 刷新收藏品阶组等级
        /// </summary>
        /// <param name="role"></param>
        public static void RefreshCollectionGroup(this Role role, int collection)
        {
            // Sets a group's level to one above the lowest star among its members, capped so it
            // cannot exceed the group's MaxLevel plus one. A collection with no group, group id 0
            // or less, returns here.
            int collectionGroup = CollectionGroupConfigCategory.Instance.GetGroupByCollection(collection);
            if (collectionGroup <= 0)
            {
                return;
            }
            List<int> collections = CollectionGroupConfigCategory.Instance.GetCollectionsById(collection);
            int maxLevel = CollectionGroupConfigCategory.Instance.Get(collectionGroup).MaxLevel;
            foreach (int id in collections)
            {
                CollectionEns collectionEns = role.Collections.Get(id);
                // A missing or inactive member makes maxLevel −1, so newLevel becomes 0 and
                // nothing is stored.
                if (collectionEns == null || !collectionEns.IsActive)
                {
                    maxLevel = -1;
                    break;
                }
                if (collectionEns.Star < maxLevel)
                {
                    maxLevel = collectionEns.Star;
                }
            }

            // Example: MaxLevel 5 and member stars 3, 4 and 6 give a minimum of 3, so level 4. The
            // stored level only rises: a newLevel at or below the previous one is ignored.
            int newLevel = maxLevel + 1;
            int preLevel = role.Profile.GetCollectionGroupLevel(collectionGroup);
            if (newLevel > 0 && newLevel > preLevel)
            {
                role.Profile.SetCollectionGroupLevel(collectionGroup, newLevel);
            }
        }
        #endregion

        #region 装备相关
        /// <summary>
        /// 装备穿戴
        /// </summary>
        /// <param name="self"></param>
        /// <param name="unit"></param>
        /// <param name="equip"></param>
        public static void TakeOnEquip(this Player self, UnitEns unit, EquipEns equip)
        {
            // Equips a copy of the bag equipment onto unit. A new hero-equipment record gets a
            // fresh id, the unit and record point at each other, and the bag copy is consumed.
            EquipType equipType = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            long oldEquipIId = unit.GetEquip(equipType);
            // The old piece of the same type must come off first. TakeOffEquip sets the unit's
            // slot for that type to 0, so running it after SetEquip would clear the new piece.
            if (oldEquipIId > 0)
            {
                //已有同类型装备，卸下旧装备
                self.TakeOffEquip(oldEquipIId);
            }
            long heroEquipIId = IdGenerater.GenerateId();
            HeroEquipEns heroEquip = self.HeroEquips.New(heroEquipIId.UID(), equip.GetBagData()) as HeroEquipEns;
            heroEquip.Equiper = unit.IID;
            unit.SetEquip(equipType, heroEquip.IID);

            //扣除装备
            self.Equips.CostEquip(equip.IID, 1, "装备穿戴");

            //通知客户端物品改变
            self.AddExtraMessage(36, equip.IID);

            TA.LogEquipUp(self, unit, equip, equipType);
        }

        /// <summary>
        /// 卸下装备
        /// </summary>
        /// <param name="self"></param>
        /// <param name="equipIId"></param>
        public static void TakeOffEquip(this Player self, long equipIId, bool showBonus = false)
        {
            // Unequips hero equipment equipIId. An unknown id does nothing. A missing owner unit
            // is tolerated, and the slot clear is then skipped. The record is returned to the bag
            // and then deleted.
            HeroEquipEns equip = self.GetHeroEquip(equipIId);
            if (equip == null)
                return;

            EquipType equipType = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            UnitEns unit = self.GetUnit(equip.Equiper);
            unit?.SetEquip(equipType, 0);
            equip.Equiper = 0;

            //检查并返回装备到背包
            self.ReturnEquipToBag(equip, showBonus);

            //删除该装备
            self.HeroEquips.Remove(equip.Index);

            //通知客户端物品改变
            self.AddExtraMessage(36, equip.IID);

            TA.LogEquipOff(self, unit, equip, equipType);
        }

        /// <summary>
        /// 返回装备到背包
        /// </summary>
        /// <param name="player"></param>
        /// <param name="equip"></param>
        /// <param name="showBonus"></param>
        public static void ReturnEquipToBag(this Player player, HeroEquipEns equip, bool showBonus)
        {
            // Self-obtained items (IsUnaided) and Gold-or-better items go back as full copies that
            // keep star and level. Anything else is re-added by class id and lock state only. With
            // showBonus set, the result is also listed in the role's rewards.
            if (equip.IsUnaided || equip.GetQuality().IsQualityGreaterOrEqual(Quality.Gold))
            {
                long iid = IdGenerater.GenerateId();
                player.Role.Equips.New(iid.UID(), equip.GetBagData());
                if (showBonus)
                {
                    player.Role.Rewards.Add(RewardInfo.CreateEquip(iid, equip.ClassId, equip.Star, equip.Level));
                }
            }
            else
            {
                EquipEns newEquip = player.Role.AddBagEquip(equip.ClassId, equip.Lock);
                if (showBonus)
                {
                    player.Role.Rewards.Add(newEquip.IID, equip.ClassId, 1);
                }
            }
        }

        /// <summary>
        /// Builds a compact equipment summary keyed by each equip type name. Types absent from data
        /// are left out.
        /// </summary>
        public static DData ExportCustomEquip(this Player player, DData data)
        {
            DData equipData = new DData();
            EquipType[] allEquipTypes = GlobalConstant.EquipTypes;
            for (int i = 0; i < allEquipTypes.Length; i++)
            {
                string key = allEquipTypes[i].ToString();
                DData typeData = ExportCustomEquipEx(data, key);
                if (typeData != null) equipData.SetData(key, typeData);
            }
            return equipData;
        }

        /// <summary>
        /// Returns null when key is missing. Otherwise it copies ClassId and renames Level and Race
        /// to the short keys "lv" and "rc".
        /// </summary>
        public static DData ExportCustomEquipEx(DData data, string key)
        {
            if (!data.ContainsKey(key)) return null;

            DData stored = data.QueryData(key);
            DData equipData = new DData();
            equipData.SetInt("ClassId", stored.QueryInt("ClassId"));
            equipData.SetInt("lv", stored.QueryInt("Level"));
            equipData.SetInt("rc", stored.QueryInt("Race"));
            return equipData;
        }
        #endregion

        #region 纹章模块
        /// <summary>
        /// 单位相关纹章装备信息全部卸下
        /// </summary>
        /// <param name="self"></param>
        /// <param name="unitIID"></param>
        /// <param name="showBonus"></param>
        public static void TakeOffAllEmblems(this Player self, long unitIID, bool showBonus = false)
        {
            // Takes off every emblem on unit unitIID. A missing unit does nothing. Slots holding 0
            // are skipped.
            UnitEns unit = self.GetUnit(unitIID);
            if (unit == null)
                return;

            //这里减少一次数据库操作
            if (unit.EmblemSlot1 > 0)
                self.TakeOffEmblem(unit.EmblemSlot1, unit.IID, showBonus);

            if (unit.EmblemSlot2 > 0)
                self.TakeOffEmblem(unit.EmblemSlot2, unit.IID, showBonus);

            if (unit.EmblemSlot3 > 0)
            {
                EmblemEns emblem = self.Emblems.Get(unit.EmblemSlot3);
                // For slots 3 and 4 the unit is first removed from the emblem's Equipers list. The
                // list is then assigned back to the property so that the Equipers setter runs
                // after the in-place removal.
                emblem.Equipers.Remove(unit.IID);
                emblem.Equipers = emblem.Equipers;
                self.TakeOffEmblem(unit.EmblemSlot3, unit.IID, showBonus);
            }

            if (unit.EmblemSlot4 > 0)
            {
                EmblemEns emblem = self.Emblems.Get(unit.EmblemSlot4);
                emblem.Equipers.Remove(unit.IID);
                emblem.Equipers = emblem.Equipers;
                self.TakeOffEmblem(unit.EmblemSlot4, unit.IID, showBonus);
            }
        }

        /// <summary>
        /// 单个纹章信息全部卸下
        /// </summary>
        /// <param name="self"></param>
        /// <param name="emblemIId"></param>
        /// <param name="unitIID"></param>
        /// <param name="showBonus"></param>
        public static void TakeOffEmblem(this Player self, long emblemIId, long unitIID, bool showBonus = false)
        {
            //是否有当前部位
            EmblemEns emblem = self.Emblems.Get(emblemIId);
            // An unknown emblem returns before anything changes. A missing unit is tolerated, and
            // only the unit-side replace is skipped.
            if (emblem == null)
            {
                return;
            }

            UnitEns unit = self.GetUnit(unitIID);
            if (unit != null)
            {
                unit.ReplaceEmblem(emblem.IID, 0);
            }

            if (showBonus)
            {
                // The reward item id is ClassId plus ExtQuality, so ClassId 3000 with ExtQuality 2
                // lists item 3002.
                self.Role.Rewards.Add(emblem.IID, emblem.ClassId + emblem.ExtQuality, 1);
            }
            emblem.Equiper = 0;
        }
        #endregion

        #region 圣物相关
        /// <summary>
        /// Raises the unit's holy item from its current level to level. It returns false with an
        /// error key if level is not higher, the item is at max, or cumulative item costs exceed
        /// what the role holds. Items are spent only after every level's cost has passed the check.
        /// </summary>
        public static (bool, string) HolyItemUpgrade(this Player player, int unitId, int level)
        {
            HolyItemEns ens = player.GetHolyItem(unitId.ToString());
            if (level <= ens.Level)
            {
                return (false, "HolyItem_UnLock");
            }

            if (ens.Level == HolyItemConfigCategory.Instance.GetHolyItemMaxLevelForUnit(ens.ID))
            {
                return (false, "HolyItem_MaxLevel");
            }

            Dictionary<int, int> stack = new Dictionary<int, int>();
            Dictionary<int, int> cost = new Dictionary<int, int>();

            // Costs add up across levels before each check. With the current level at 2 and a
            // target of 4, where level 3 costs 10 of item A and level 4 costs 15, the role needs
            // at least 10 A and then at least 25 A. It spends 25.
            for (int i = ens.Level + 1; i <= level; i++)
            {
                (int[] itemIds, int[] itemCounts) = HolyItemConfigCategory.Instance.GetUpgradeItemAndCountForLevel(unitId, i);
                for (int j = 0; j < itemIds.Length; j++)
                {
                    int itemId = itemIds[j];
                    int itemCount = itemCounts[j];
                    stack.TryGetValue(itemId, out int stackedCount);
                    if (player.Role.GetItemNum(itemId) < stackedCount + itemCount)
                    {
                        return (false, "HolyItem_UpgradeItem_Deficiency");

                    }

                    if (stack.ContainsKey(itemId))
                    {
                        cost[itemId] -= itemCount;
                        stack[itemId] += itemCount;
                    }
                    else
                    {
                        cost.Add(itemId, itemCount);
                        stack.Add(itemId, itemCount);
                    }
                }
            }


            // The new level is written before the items are spent. The spend loop uses the stacked
            // totals, once per item id.
            player.Role.HolyItems.SetHolyItemLevel(unitId, level);
            foreach (KeyValuePair<int, int> pair in stack)
            {
                player.Role.CostItem(pair.Key, pair.Value, "圣物升级", true);
            }
            return (true, null);
        }

        /// <summary>
        /// Resets the unit's holy item, refunds the rewards configured for its current level,
        /// refreshes holy data on every cached hero of that unit, logs the change and refreshes
        /// resonance when it is involved. It returns null on success or an error key.
        /// </summary>
        public static string RollbackHolyItem(this Player player, int unitId, string logFrom = "单位回退")
        {
            HolyItemEns ens = player.GetHolyItem(unitId.ToString());
            // A missing item and a level of −1 give the same "not unlocked" result.
            if ((ens?.Level ?? -1) == -1)
            {
                return "HolyItem_UnLock";
            }
            Dictionary<int, int> rewards = HolyItemConfigCategory.Instance.GetRollbackHolyReward(ens.Level, unitId);
            player.Role.HolyItems.RemoveHolyItem(unitId);
            foreach (KeyValuePair<int, int> pair in rewards)
            {
                player.Role.GiveBonus(pair.Key, pair.Value, logFrom);
            }
            player.Role.CacheUnits.GetHeroes(unitId)?.ForEach(v =>
            {
                UnitEns unit = v?.Unit;
                if (unit == null)
                    return;
                unit.RefreshHoly();
            });

            TA.LogHolyItemRollback(player, unitId, ens.Level);

            if (player.IsUnlockResonanceHoly() && player.ResonanceInfo.CheckResonanceHolyItem(unitId))
            {
                player.ResonanceInfo.RefreshHolyResonance();
            }
            return null;
        }
        #endregion

        #region 跑马灯相关

        /// <summary>
        /// 抽卡
        /// </summary>
        /// <param name="self"></param>
        /// <param name="hornType"></param>
        /// <param name="name"></param>
        /// <param name="drawType"></param>
        /// <param name="card"></param>
        /// <param name="quality"></param>
        /// <param name="forceSelf"></param>
        public static void HornDraw(this Player self, HornType hornType, string name, int drawType, int card, int quality, bool forceSelf = false)
        {
            // forceSelf bypasses the target lookup. Self sends a personal DrawSelfPurple horn
            // whatever hornType was passed. Dist broadcasts hornType to players matching the unit
            // quality. Other target types send nothing.
            HornTargetType drawType2 = forceSelf ? HornTargetType.Self : HornHelper.GetDrawHornObjectType(card, quality);
            switch (drawType2)
            {
                case HornTargetType.Self:
                    self.Horn(HornType.DrawSelfPurple, name, card, drawType);
                    break;
                case HornTargetType.Dist:
                    UnitQuality unitQuality = UnitConfigCategory.Instance.Get(card).GetUnitQuality();
                    self.ServerHorn(hornType, (player) => HornHelper.MatchHeroDrawHorn(player, unitQuality), name, card, drawType);
                    // When the drawer is not among the matched players, they get a personal horn
                    // so they still see their own draw.
                    if (!HornHelper.MatchHeroDrawHorn(self, unitQuality))
                    {
                        self.Horn(HornType.DrawSelfPurple, name, card, drawType);
                    }
                    break;
            }
        }

        /// <summary>
        /// 发送系统跑马灯
        /// </summary>
        /// <param name="self"></param>
        public static void HornHeroGrow(this Player self, UnitEns unit, int quality)
        {
            // Broadcasts a hero growth horn to players matching quality when the quality
            // qualifies. A drawer who is not matched gets the same horn personally.
            if (HornHelper.CheckHeroGrowHorn(quality))
            {
                self.ServerHorn(HornType.HeroGrow, (player) => HornHelper.MatchHeroGrowHorn(player, quality), self.Name, unit.UnitId, quality);
                if (!HornHelper.MatchHeroGrowHorn(self, quality))
                {
                    self.Horn(HornType.HeroGrow, self.Name, unit.UnitId, quality);
                }
            }
        }

        /// <summary>
        /// 图纸抽取
        /// </summary>
        /// <param name="self"></param>
        /// <param name="item"></param>
        /// <param name="amount"></param>
        public static void HornShapeDraw(this Player self, int item, int amount)
        {
            // Announces the piece item for this item when amount completes a full shape for its
            // quality. The announcement goes through the single-argument overload.
            Quality quality = ItemConfigCategory.Instance.GetItemQuality(item);
            if (ShapeChipConfigCategory.CheckFullShape(amount, quality))
            {
                int pieceItemId = ItemHelper.GetPieceItemId(item);
                self.HornShapeDraw(pieceItemId);
            }
        }

        /// <summary>
        /// 图纸抽取
        /// </summary>
        /// <param name="self"></param>
        /// <param name="shape"></param>
        public static void HornShapeDraw(this Player self, int shape)
        {
            // Same pattern as the hero growth horn: a quality-filtered server broadcast, plus a
            // personal copy when the sender does not match.
            int quality = (int)ItemConfigCategory.Instance.GetItemQuality(shape);
            if (HornHelper.CheckShapeDrawHorn(quality))
            {
                self.ServerHorn(HornType.ShapeDraw, (player) => HornHelper.MatchShapeDrawHorn(player, quality), self.Name, shape);
                if (!HornHelper.MatchShapeDrawHorn(self, quality))
                {
                    self.Horn(HornType.ShapeDraw, self.Name, shape);
                }
            }
        }

        /// <summary>
        /// 召唤物召唤
        /// </summary>
        /// <param name="self"></param>
        /// <param name="artifact"></param>
        public static void HornRemnantDraw(this Player self, int artifact)
        {
            // Same pattern for summon draws, keyed on the artifact's item quality.
            int quality = (int)ItemConfigCategory.Instance.GetItemQuality(artifact);
            if (HornHelper.CheckRemnantDrawHorn(quality))
            {
                self.ServerHorn(HornType.RemnantDraw, (player) => HornHelper.MatchRemnantDrawHorn(player, quality), self.Name, artifact);
                if (!HornHelper.MatchRemnantDrawHorn(self, quality))
                {
                    self.Horn(HornType.RemnantDraw, self.Name, artifact);
                }
            }
        }

        /// <summary>
        /// 通关托诺地牢
        /// </summary>
        /// <param name="self"></param>
        /// <param name="chapter"></param>
        public static void HornPassTohno(this Player self, int chapter)
        {
            // Announces only the first player on this game world to reach max stars in the
            // chapter. The world flag is set before the broadcast, so later calls for that chapter
            // skip it.
            if (self.TohnoInfo.ChecktMaxStar(chapter) && !ETModel.GameWorld.I.CheckPassTohne(chapter))
            {
                ETModel.GameWorld.I.SetPassTohne(chapter);
                self.ServerHorn(HornType.TohnePass, self.Name, chapter);
            }
        }

        /// <summary>
        /// 通关势力塔
        /// </summary>
        /// <param name="self"></param>
        /// <param name="race"></param>
        /// <param name="level"></param>
        public static void HornPassRaceTower(this Player self, int race, int level)
        {
            int diff = level % 10;
            if (diff != 0)
            {
                return;
            }
        }

        /// <summary>
        /// 英雄融魂
        /// </summary>
        /// <param name="self"></param>
        /// <param name="id"></param>
        public static void HornSoulStone(this Player self, int id)
        {
            // Only Darkin and Demigod units are announced. Once the server has been open at least
            // 7 days and the player has unlock 12, the horn goes through SendZone; otherwise it
            // goes through SendDist.
            UnitRace race = UnitConfigCategory.Instance.GetUnitRace(id);
            if (race == UnitRace.Darkin || race == UnitRace.Demigod)
            {
                if (App.GetOpenDays() >= 7 && IsUnlock(self, 12))
                {
                    Api.Horn.SendZone(HornType.SoulStone, self.Name, id);
                }
                else
                {
                    Api.Horn.SendDist(HornType.SoulStone, self.Name, id);
                }
            }
        }

        /// <summary>
        /// 非系统公告跑马灯
        /// </summary>
        /// <param name="self"></param>
        public static void ServerHorn(this Player self, HornType type, params Object[] args)
        {
            // Passes a null filter to PlayerComponent.ServerHorn; how null is handled is up to
            // that method.
            SingleComponent<PlayerComponent>.Instance.ServerHorn(type, null, args);
        }

        /// <summary>
        /// 非系统公告跑马灯
        /// </summary>
        /// <param name="self"></param>
        public static void ServerHorn(this Player self, HornType type, Func<Player, bool> matchFunc, params Object[] args)
        {
            // matchFunc is called by PlayerComponent.ServerHorn with candidate players to decide
            // who receives the horn.
            SingleComponent<PlayerComponent>.Instance.ServerHorn(type, matchFunc, args);
        }

        /// <summary>
        /// 系统跑马灯
        /// </summary>
        /// <param name="self"></param>
        public static void Horn(this Player self, HornType type, params Object[] args)
        {
            // Sends the horn to this player only, converting the HornType to its int id for the
            // int overload.
            self.Horn((int)type, args);
        }

        /// <summary>
        /// 确认框
        /// </summary>
        /// <param name="self"></param>
        /// <param name="content"></param>
        /// <param name="msgArgs"></param>
        public static void Confirm(this Player self, string content, params Object[] msgArgs)
        {
            // Sends client message 501 with content and its format arguments.
            DData d = new DData(2);
            d.Set("content", content);
            d.Set("args", msgArgs);
            self.SendMessage(501, d);
        }

        /// <summary>
        /// 确认框
        /// </summary>
        /// <param name="self"></param>
        /// <param name="id"></param>
        /// <param name="args"></param>
        /// <param name="content"></param>
        /// <param name="msgArgs"></param>
        public static void Confirm(this Player self, int id, DData args, string content, params Object[] msgArgs)
        {
            // Sends message 501 with an id and data payload added, for a confirmation that carries
            // context back.
            DData d = new DData(4);
            d.Set("id", id);
            d.Set("data", args);
            d.Set("content", content);
            d.Set("args", msgArgs);
            self.SendMessage(501, d);
        }

        /// <summary>
        /// 选择框
        /// </summary>
        /// <param name="self"></param>
        /// <param name="id"></param>
        /// <param name="args"></param>
        /// <param name="content"></param>
        /// <param name="msgArgs"></param>
        public static void Option(this Player self, int id, DData args, string content, params Object[] msgArgs)
        {
            // Same payload shape as the four-field Confirm, but sent as message 502.
            DData d = new DData(4);
            d.Set("id", id);
            d.Set("data", args);
            d.Set("content", content);
            d.Set("args", msgArgs);
            self.SendMessage(502, d);
        }

        /// <summary>
        /// 多行文本公告
        /// </summary>
        /// <param name="self"></param>
        /// <param name="content"></param>
        /// <param name="msgArgs"></param>
        public static void Notice(this Player self, string content, params Object[] msgArgs)
        {
            // Sends message 503 with content and its format arguments.
            DData d = new DData(2);
            d.Set("content", content);
            d.Set("args", msgArgs);
            self.SendMessage(503, d);
        }

        #endregion

        /// <summary>
        /// 添加角色行为
        /// </summary>
        /// <param name="self"></param>
        /// <param name="action"></param>
        /// <param name="actionName"></param>
        public static void SendAction(this Player self, Action<Role> action, string actionName)
        {
            // Queues action on the player's RoleActionComponent. Without that component the action
            // is dropped silently.
            self.GetComponent<RoleActionComponent>()?.Add(action, actionName);
        }

        /// <summary>
        /// Async form: the queued action returns an ETTask.
        /// </summary>
        public static void SendAction(this Player self, Func<Role, ETTask> action, string actionName)
        {
            self.GetComponent<RoleActionComponent>()?.Add(action, actionName);
        }

        /// <summary>
        /// 解锁系统
        /// </summary>
        /// <param name="self"></param>
        /// <param name="unlockKind"></param>
        /// <param name="isDebug"></param>
        /// <returns></returns>
        public static async ETTask<string> UnlockSystem(this Player self, int unlockKind, bool isDebug = false)
        {
            // Runs the unlock of unlockKind. Outside debug mode, a config's conditions are checked
            // first and a Gold or Diamond unlock cost is charged on success. It returns the error
            // text, or null after DoUnlock completes.
            UnlockConfig config = SingleComponent<UnlockHelper>.Instance.GetConfig(unlockKind, true);
            if (config != null && !isDebug)
            {
                string error = null;
                if (SingleComponent<UnlockHelper>.Instance.CheckUnlockConfig(self, config, ref error))
                {
                    switch ((UnlockType)config.UnlockType)
                    {
                        case UnlockType.Gold:
                            self.UseGold(config.UnlockValue, "解锁");
                            break;
                        case UnlockType.Diamond:
                            self.UseDiamond(config.UnlockValue, "解锁");
                            break;
                    }
                }
                // When the check reports an error, the method returns before DoUnlock and no cost
                // has been charged. With isDebug set, or no config found, checks and costs are
                // skipped.
                if (error != null)
                {
                    return error;
                }
            }
            await DoUnlock(self, unlockKind, isDebug);
            return null;
        }

        /// <summary>
        /// 打zdebug包时物品有效性检查（非严格的删除逻辑）
        /// </summary>
        /// <param name="self"></param>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void OrganizeItem(this Player self)
        {
            // Because of the Conditional("DEBUG") attribute, calls to this method are compiled out
            // of builds without DEBUG. It removes items and equipment whose ClassId has no item
            // config.
            if (self.Role.Items.Count > 0)
            {
                // The keys are copied into a list first, so removals don't change the collection
                // being iterated.
                List<string> keys = new List<string>(self.Role.Items.Keys);
                foreach (string key in keys)
                {
                    ItemEns item = self.Role.Items.GetItem(key);
                    if (ItemConfigCategory.Instance.Get(item.ClassId) == null)
                    {
                        self.Role.Items.Remove(key);
                    }
                }
            }

            if (self.Role.Equips.Count > 0)
            {
                List<string> keys = new List<string>(self.Role.Equips.Keys);
                foreach (string key in keys)
                {
                    EquipEns item = self.Role.Equips.Query<EquipEns>(key);
                    if (ItemConfigCategory.Instance.Get(item.ClassId) == null)
                    {
                        // Equipment is removed by its Index, not by the key it was found under.
                        self.Role.Equips.Remove(item.Index);
                    }
                }
            }
        }
    }
}
