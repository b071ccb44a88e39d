using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ETModel;
using Newtonsoft.Json;

#if ENABLE_TDANALYTICS
using static TDAnalyticsAPIXAPI;
#endif

namespace ETHotfix
{
    public static partial class PlayerExtension
    {
        /// <summary>
        /// 检查对应的玩家的推送类型是否可行（未禁推）
        /// NOTE: 消息推送的相关操作均由 SDK 进行，客户端只需要修改本地的二进制开关即可
        /// </summary>
        public static bool CheckPushNotificationSave(this Player self, int type)
        {
            return !BitsHelper.CheckBit(self.Profile.PushNotificationSave, type);
        }

        /// <summary>
        /// 每次账号上线后都会调用，用于修正所有可以进行自动化修正的数值的区域
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Revise(this Player self)
        {
            Revise(self.Role);
        }

        /// <summary>
        /// 每次角色上线后都会调用，用于修正所有可以进行自动化修正的数值的区域
        /// </summary>
        private static void Revise(this Role self)
        {
        }
        
        /// <summary>
        /// 玩家数据有什么问题，可以从这个方法开始排查
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Repair(this Player self)
        {
            Repair(self.Role);
        }

        public static void Repair(this Role self)
        {
            try
            {
                RepairQianQian.Execute(self);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
        
        /// <summary>
        /// 尝试解锁某个功能，如果配置为已解锁，则无变化
        /// </summary>
        public static void DoUnlock(this Role self, int unlockKind)
        {
            DoUnlock(self.Player, unlockKind).Coroutine();
        }

        /// <summary>
        /// 尝试解锁某个功能，如果配置为已解锁，则无变化
        /// </summary>
        public static async ETTask DoUnlock(this Player self, int unlockKind, bool isDebug = false)
        {
            UnlockConfig config = SingleComponent<UnlockHelper>.Instance.GetConfig(unlockKind);
            if (config == null)
            {
                Log.Error($"尝试解锁不存在配置的功能: {unlockKind}，请检查配置");
                return;
            }

            if (config.Disable)
            {
                return;
            }

            if (!self.IsUnlock(unlockKind))
            {
                self.SetUnlock(unlockKind, true);
                TA.LogUnlock(self, unlockKind, config.Name);
                switch (unlockKind)
                {
                    case 1:
                        self.Lodes.TryUnlockLode();
                        self.Profile.LodeBossType = (int)LodeBossTypeEum.Boss;
                        self.Profile.LodeBossTime = DateMgr.Game.GetDayStartTime(DateMgr.Game.Now + DateMgr.Game.SecondADay);
                        break;
                    case 5:
                        self.Role.Explore.Refresh(RoleSystem.CreateExploreDBase());
                        break;
                    case 6:
                        self.Role.ShapeContainer.AddShape(100);
                        self.Role.CultivateData.RefreshShapesAttr();
                        self.Role.CultivateData.RefreshShapeFetter();
                        self.AddExtraMessage(48);
                        break;
                    case 16:
                        self.Role.Teams.CopyFromPve(31, false);
                        await self.LoadLadder();
                        break;
                    case 13:
                        self.RewardBoard.GenerateTasks();
                        break;
                    case 23:
                        self.Role.Profile.SetTactics(TacticsType.CV_OFF);
                        self.AddExtraMessage(48);
                        break;
                    case 36:
                        self.Role.RefreshResonateLevel(false);
                        for (int i = 0; i < 2; i++)
                        {
                            self.Role.ResonanceInfo.SetUnitSlotFlag(i);
                        }
                        var lvConfig = SingleComponent<UnlockHelper>.Instance.GetConfig(75);
                        if (!lvConfig.Disable && !self.IsUnlockResonanceMax() && self.ResonanceInfo.UnitLevel >= lvConfig.UnlockValue)
                        {
                            await self.DoUnlock(75);
                        }
                        self.Role.ResonanceInfo.RefreshHolyResonance();
                        break;
                    case 75:
                        self.Role.ResonanceInfo.UnlockResonanceMax();
                        self.Role.ResonanceInfo.RefreshLevelLimit();
                        break;
                    case 38:
                        self.SetRecord(5, true);
                        break;
                    case 97:
                        self.DiamondAdventure.SetTaskValue(5, 1);
                        self.DiamondAdventure.UpdateDaily();
                        break;
                    case 103:
                        SingleComponent<CupMatchComponent>.Instance.TryJoinZoneDan(self.Role);
                        SingleComponent<CupMatchComponent>.Instance.Sync(self.Role, false);
                        break;
                    case 51:
                        self.Profile.SetRaceBattleNum();
                        break;
                    case 11:
                    case 12:
                        SingleComponent<RankComponent>.Instance.TryUnlock(self.Role, unlockKind);
                        break;
                    case 55:
                        var activityId = self.Daily.ServerDay;
                        var endTime = GlobalConstant.QuestionDay;
                        break;
                    case 117:
                        foreach (var homeGuardHeroConfig in HomeGuardHeroConfigCategory.Instance.Values)
                        {
                            if (homeGuardHeroConfig.IsStar)
                            {
                                var id = 0L;
                                self.AddSpecialUnit(ref id, homeGuardHeroConfig.Unit, "家园守卫", (int)UnitType.HomeGuard);
                                var unit = self.GetUnit(id);
                                
                                // 只有家园守卫单位才能设置等级
                                if (unit != null && unit.Type == (int)UnitType.HomeGuard)
                                {
                                    unit.Level = 1;
                                }
                            }
                        }
                        break;
                    case 119:
                        self.GiveBonus(1139, 20, "解锁", 1, 0);
                        var now = DateMgr.Game.GetDayStartTime();
                        var dayEnd = now + 12 * DateMgr.Game.Hour;
                        self.DiceMapInfo.BalanceTime = DateMgr.Game.Now < dayEnd ? now : dayEnd;
                        self.DiceMapNodeContainer.ResetLevelUp(self.DiceMapInfo.Level);
                        Api.Zone.PostDefaultZone(16002, new DData("player", self.Guid, "score", self.DiceMapInfo.Level));
                        break;
                    case 116:
                        if (self.IsUnlock(1))
                        {
                            self.Lodes.TryUnlockLode();
                        }
                        break;
                    case 120:
                        self.TrialTowerInfo.AllLevel = 100;
                        self.TrialTowerInfo.SingleLevel = 100;
                        if (!self.Role.ExistTeam(39))
                        {   
                            self.Role.Teams.Create(39, false);
                        }
                        break;
                    case 43:
                        await SingleComponent<ChargeComponent>.Instance.RebateAsync(self.Role);
                        break;
                    case 52:
                        GiveReservationBonus(self.Role);
                        break;
                    case 132:
                        var upgradeActivity = self.Role.GetActivity(37);
                        if (upgradeActivity != null)
                        {
                            upgradeActivity.BalanceTime = DateMgr.Game.GetDayStartTime();
                        }

                        self.GloryJourneyInfo.ResetTimes = 1;
                        break;
                    
                    case 68:
                        self.Role.Teams.Create(41);
                        break;
                    
                    case 73:
                        self.GiveBonus(1043, 1, "解锁", 1, 0);
                        break;
                    case 160:
                        self.JobTrialInfo.BattleCount = 0;
                        self.JobTrialInfo.RefreshTime = 0;
                        self.JobTrialInfo.QuickTeam();
                        self.JobTrialInfo.UpdateDaily();
                        break;
                    case 134:
                        self.Profile.OnlineRewardStartTime = DateMgr.Game.Now;
                        break;
                    case 144:
                        RefreshReinforcementsSlotUnlock(self);
                        break;
                    case 146:
                        self.FishingInfo.BalanceTime = DateMgr.Game.Now;
                        self.GiveBonus(1282, 10, "解锁", 1, 0);
                        UpdateFishingPush(self);
                        break;
                    case 150:
                        self.Role.Teams.CopyFromPve(45, true);
                        self.Role.HolyVaultInfo.UnlockTime = DateMgr.Game.GetDayStartTime();
                        break;
                    case 147:
                        self.Role.GiveBonus(1180, 200, "解锁", 1, 0);
                        self.Role.GiveBonus(1181, 50, "解锁", 1, 0);
                        self.Role.GiveBonus(1182, 5, "解锁", 1, 0);
                        break;
                    case 157:
                        if (self.Role.GetShop(26) != null)
                        {
                            SingleComponent<ShopComponent>.Instance.SHOP_REFRESH(self.Role, new DData("id", 26), true);
                        }
                        break;
                    case 159:
                        var activity = self.Role.GetActivity(50);
                        if (activity != null)
                        {
                            activity.BalanceTime = DateMgr.Game.GetDayStartTime();
                        }
                        break;
                    case 155:
                        var shop = self.Shops.Get(25);
                        if (shop != null)
                        {
                            shop.RefreshShopGood();
                        }
                        break;
                }

                ShopsConfigCategory.Instance.TryUnlock(self.Role, unlockKind);
                
                // 判断是否自动解锁子建筑
                var autoUnlock = SubBuildingConfigCategory.Instance.GetMainPlace(unlockKind);
                if (autoUnlock > 0)
                {
                    await self.DoUnlock(autoUnlock, isDebug);
                }
            }
        }

        //预约礼包
        private static void GiveReservationBonus(Role role)
        {
            Mail.Personal.Create(Mail_Welcome_Title, Mail_Welcome_Content).
                SetAttach(s_ReservationBonus,"预约礼包").
                Post(role.Guid);
        }

        public static void GiveAppStoreBonus(Role role)
        {
            if (role.CreateTime >= 1752854400L || 
                role.CreateTime <= 1751613600L)
            {
                return;
            }
            //AppStore登顶
            Mail.Personal.Create("庆祝苹果AppStore免费榜登顶！",
                                     "在这个激动人心的时刻，我们满怀喜悦地向大家宣布，经过团队不懈的努力" +
                                     "与大家的殷切期待，《进击的堡垒》于今日正式上线AppStore，并一举夺得了" +
                                     "免费榜Top1的成绩！真心感谢所有玩家们的陪伴和喜爱！是你们的热情参与、" +
                                     "宝贵建议与不离不弃，让《进击的堡垒》得以不断成长，绽放出更加璀璨的光芒，" +
                                     "在此向全体指挥官们致谢！我们也在快马加鞭的开发新的内容和玩法，敬请期待！\n<color=#00000000>空格</color>" +
                                     "同时，为了庆祝这历史性的时刻，我们决定给全体指挥官发放【招募令*10、钻石*888】福利！" +
                                     "这是我们对大家支持与陪伴的一份小小心意，希望能为你们的冒险之旅增添一份助力，让游戏" +
                                     "体验更加丰富多彩。祝大家玩得开心，耍得尽兴！"
                                )
                .SetAttach(s_AppStoreBonus, "创角")
                .SetImportant()
                .SetSendTime(1751613586L)
                .Post(role.Guid);
        }

        /// <summary>
        /// 获取随机数（使用稳定的 Player 的相关数据生成，每次获取都不会变化）
        /// </summary>
        public static RandomX GetRandom(this Player self, long seed)
        {
            return self.Role.GetRandom(seed);
        }

        /// <summary>
        /// 获取随机数（使用较为稳定的 Player 相关数据生成，每天变化一次）
        /// </summary>
        public static RandomX GetDailyRandom(this Player self, long seed = 0)
        {
            return self.Role.GetDailyRandom(seed);
        }


        /// <summary>
        /// 检查是否不够，不够会出现提示，并返回 False
        /// </summary>
        public static bool CheckCost(this Player self, int itemId, int value)
        {
            return self.Role.CheckCost(itemId, value);
        }

        /// <summary>
        /// 检查金币是否不够，不够会出现提示，并返回 False
        /// </summary>
        public static bool CheckGold(this Player self, int value)
        {
            return self.Role.CheckGold(value);
        }

        /// <summary>
        /// 检查英雄经验是否不够，不够会出现提示，并返回 False
        /// </summary>
        public static bool CheckUnitExp(this Player self, int value)
        {
            return self.Role.CheckUnitExp(value);
        }

        /// <summary>
        /// 检查钻石是否不够，不够会出现提示，并返回 False
        /// </summary>
        public static bool CheckDiamond(this Player self, int value)
        {
            return self.Role.CheckDiamond(value);
        }

        /// <summary>
        /// 检查功能是否解锁 Player扩展（如 SoulStoneDrawUnlock 不要用作红点）
        /// </summary>
        public static bool IsUnlock(this Player self, int id)
        {
            return self.Role.IsUnlock(id);
        }

        /// <summary>
        /// 检查槽位是否解锁
        /// </summary>
        public static bool IsSlotUnlock(this Player self, int slot)
        {
            return self.Role.IsSlotUnlock(slot);
        }

        /// <summary>
        /// 已解锁英雄槽位数量
        /// </summary>
        public static int GetHeroSlotCount(this Player self)
        {
            int count = 0;
            for (int i = 101; i <= 106; i++)
            {
                if (self.IsSlotUnlock(i))
                {
                    count++;
                }
            }

            for (int i = 201; i <= 202; i++)
            {
                if (self.IsSlotUnlock(i))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// 检查任务是否完成（只要有进度完成就算）
        /// </summary>
        public static bool IsExercise(this Player self, int id)
        {
            return self.Role.IsExercise(id);
        }

        /// <summary>
        /// 获取任务的进度
        /// </summary>
        public static void GetExerciseReceive(this Player self, ExerciseRewardConfig config, ref int prog, ref int need)
        {
            self.Role.GetExerciseRecive(config, ref prog, ref need);
        }

        /// <summary>
        /// 领主成就/黎明公会成就
        /// </summary>
        public static bool IsExerciseReward(this Player self, int id)
        {
            return self.Role.IsExerciseReward(id);
        }

        /// <summary>
        /// 是否解锁共鸣
        /// </summary>
        public static bool IsUnlockResonance(this Player self)
        {
            return self.IsUnlock(36);
        }

        /// <summary>
        /// 是否解锁共鸣突破
        /// </summary>
        public static bool IsUnlockResonanceMax(this Player self)
        {
            return self.IsUnlock(75);
        }
        
        /// <summary>
        /// 是否解锁神圣共鸣
        /// </summary>
        public static bool IsUnlockResonanceHoly(this Player self)
        {
            return self.IsUnlock(156);
        }

        /// <summary>
        /// 是否是月卡
        /// </summary>
        public static bool IsInMonthCard(this Player self, long time = 0)
        {
            return self.Role.IsInMonthCard(time);
        }

        /// <summary>
        /// 是否是季度月卡
        /// </summary>
        public static bool IsInSeasonCard(this Player self, long time = 0)
        {
            return self.Role.IsInSeasonCard(time);
        }

        /// <summary>
        /// 计算升级需要消耗的经验
        /// </summary>
        public static void RefreshNextExp(this Player self, int level = -1)
        {
            if (level < 0) level = self.Castle.Level;
            self.NextExp = SingleComponent<PlayerHelper>.Instance.GetPlayerExp(level);
        }

        /// <summary>
        /// 召唤次数
        /// </summary>
        public static int GetTotalDrawNum(this Role self)
        {
            return self.GetRecord(1004) + 10 * self.GetRecord(1005);
        }


        /// <summary>
        /// 获取指定品质的玩家召唤池 卡牌id
        /// </summary>
        public static List<int> GetDrawPool(bool isUnlockLeader, int quality, UnitRace race = UnitRace.None)
        {
            var pool = GetDrawPool(isUnlockLeader, race);
            if (pool != null &&pool.TryGetValue(quality, out var ret))
            {
                return ret;
            }

            return null;
        }

        /// <summary>
        /// 获取玩家召唤池  卡牌id
        /// 根据种族 获取指定品质
        /// Key: 召唤品质
        /// </summary>
        public static Dictionary<int, List<int>> GetDrawPool(bool isUnlockLeader, UnitRace race = UnitRace.None)
        {
            if (race == UnitRace.None)
            {
                if (!isUnlockLeader)
                    return SingleComponent<DrawHelper>.Instance.GuardConfigs;

                return SingleComponent<DrawHelper>.Instance.Configs;
            }

            var pool = new Dictionary<int, List<int>>();
            var ret =isUnlockLeader?SingleComponent<DrawHelper>.Instance.RaceConfigs: SingleComponent<DrawHelper>.Instance.RaceGuardConfigs;
                
            AddRaceDrawPool(pool,ret[(int)race]);
            return pool;
        }

        public static Dictionary<int, List<int>> GetDimmingDrawPool(bool isUnlockLeader)
        {
            var pool = new Dictionary<int, List<int>>();
            var ret =isUnlockLeader?SingleComponent<DrawHelper>.Instance.RaceConfigs: SingleComponent<DrawHelper>.Instance.RaceGuardConfigs;
            AddRaceDrawPool(pool,ret[(int)UnitRace.SG]);
            AddRaceDrawPool(pool,ret[(int)UnitRace.DF]);
            return pool;
        }

        private static void AddRaceDrawPool(Dictionary<int, List<int>> pool, Dictionary<int, List<int>> targetPool)
        {
            foreach (var kv in targetPool)
            {
                if (!pool.ContainsKey(kv.Key))
                {
                    pool[kv.Key] = new List<int>();
                }

                pool[kv.Key].AddRange(kv.Value);
            }
        }
        
        public static List<int> GetSoulStonePool(bool unlockLeader,int quality, int childType, ExDrawType exDrawType = ExDrawType.None,Player player = null)
        {
            List<int> rawPool = null;
            var result = new List<int>();
            if (childType == 0)
            {
                if ((unlockLeader ? SingleComponent<DrawHelper>.Instance.Configs : SingleComponent<DrawHelper>.Instance.GuardConfigs)
                    .TryGetValue(quality, out var ret))
                {
                    rawPool = ret;
                }
                unlockLeader = true;
            }
            else
            {
                rawPool = UnitConfigCategory.Instance.GetUnitList((UnitRace)childType, (Quality)quality);
            }

            if (rawPool != null)
            {
                var exclude = DrawUnitPropConfigCategory.Instance.GetExclude();
                for (var i = 0; i < rawPool.Count; i++)
                {
                    var id = rawPool[i];
                    var config = UnitConfigCategory.Instance.Get(id);
                    if (config == null || !config.IsHero) continue;
                    if (exclude != null&&exclude.Contains(id)) continue;
                    if (config.IsLimitDraw) continue;
                    if(UnitConfigCategory.Instance.IsUnitDisable(id, player)) continue;
                    if (!unlockLeader && config.UnitType == UnitType.Charger) continue;
                    if (!config.IsMatchExDrawType(exDrawType)) continue;
                    result.Add(id);
                }
            }

            return result;
        }

        /// <summary>
        /// 根据种族 获取指定品质的玩家召唤池 卡牌id
        /// </summary>
        public static Dictionary<int, List<int>> GetDrawPool(this Role self,int race)
        {
            return GetDrawPool(self.IsSlotUnlock(201), (UnitRace)race);
        }




        /// <summary>
        /// 获取玩家的默认队伍的数据
        /// NOTE: 由于数据可能发生浅拷贝，请 CloneData 之后再使用
        /// </summary>
        public static DData GetTeamDb(this Player self, int teamNo)
        {
            return self.GetTeamDb(TeamConfig.GetTeamType(teamNo));
        }

        /// <summary>
        /// 获取玩家的默认队伍的数据
        /// NOTE: 由于数据可能发生浅拷贝，请 CloneData 之后再使用
        /// </summary>
        public static DData GetTeamDb(this Role self, int teamNo)
        {
            return self.Player.GetTeamDb(TeamConfig.GetTeamType(teamNo));
        }

        /// <summary>
        /// 获取玩家的默认队伍的数据
        /// NOTE: 由于数据可能发生浅拷贝，请 CloneData 之后再使用
        /// </summary>
        public static DData GetTeamDb(this Role self, TeamType teamType = TeamType.MainPVE)
        {
            return self.Player.GetTeamDb(teamType);
        }

        /// <summary>
        /// 获取玩家的默认队伍的数据
        /// NOTE: 由于数据可能发生浅拷贝，请 CloneData 之后再使用
        /// NOTE: 建议尽量不要用，因为信息过多
        /// </summary>
        public static DData GetTeamDb(this Player self, TeamType teamType = TeamType.MainPVE)
        {
            DData data = new DData
            {
                { "ActorId", self.ActorId }
            };
            self.BuildTeamData(data, teamType);
            self.BuildCommonData(data, teamType);
            return data;
        }

        /// <summary>
        /// 获取玩家的默认队伍的数据
        /// NOTE: 由于数据可能发生浅拷贝，请 CloneData 之后再使用
        /// NOTE: （类似竞技场之类，给外部挑战获取数据的使用）
        /// </summary>
        public static DData GetSimpleTeamDb(this Player self, TeamType teamType = TeamType.MainPVE)
        {
            DData data = new DData
            {
                { "ActorId", self.ActorId }
            };
            self.BuildSimpleTeamData(data, teamType);
            return data;
        }

        public static DData GetCompareTeamDb(this Player self, TeamType teamType = TeamType.MainPVE)
        {
            var data = self.GetTeamDb(teamType);
            if (self.IsUnlock(155))
            {
                var key = "HeroSpirit";
                var plan = self.HeroSpiritInfo.Plan;
                data.SetInt($"{key}_{0}", self.HeroSpiritContainer.GetTotalAchieve(plan));
                foreach (var kv in self.HeroSpiritContainer.GetChapterAchieveDict(plan))
                {
                    if (kv.Value > 0)
                        data.SetInt($"{key}_{kv.Key}",kv.Value);
                }
            }

            return data;
        }
        /// <summary>
        /// 构建：队伍数据
        /// </summary>
        private static void BuildTeamData(this Player self, DData data, TeamType teamType)
        {
            var team = self.GetTeam(teamType);
            if (team.LinkTeam > 0)
            {
                team = self.GetTeam(team.LinkTeam);
            }
            //作为主队的信息
            var teamData = team.ExportInfos();
            teamData.SetInt("TeamType", (int)teamType);

            //解锁的槽位列表
            var slots = new List<int>();
            foreach (var slotConfig in UnitSlotConfigCategory.Instance.Values)
            {
                if (self.IsSlotUnlock(slotConfig.Id))
                {
                    slots.Add(slotConfig.Id);
                }
            }

            teamData.Set("slots", slots);
            teamData.Set("AppointKeys", new List<int>(team.IID2Appoint.Keys));
            teamData.Set("AppointValues", new List<long>(team.IID2Appoint.Values));
            DData reinforcementsSetData = team.ExportReinforcementsSet();
            if (reinforcementsSetData.Count > 0)
            {
                teamData.Set("ReinforcementsSet", reinforcementsSetData);
            }

            if (teamType == TeamType.Trial)
            {
                var dataList = teamData.QueryDataList("SlotInfos");
                var dictData = new DData();
                foreach (var slotData in dataList)
                {
                    var loginData = self.Trial.PlayerData.QueryData(slotData.QueryLong("IID").ToString());
                    if (loginData != null)
                    {
                        dictData.Set(slotData.QueryLong("IID").ToString(), new DData
                        {
                            { "HpP", loginData.QueryInt("HpP") },
                            { "SkillP", loginData.QueryInt("SkillP") },
                            { "HolyP", loginData.QueryInt("HolyP") }
                        });
                    }
                    else
                    {
                        dictData.Set(slotData.QueryLong("IID").ToString(), new DData
                        {
                            { "HpP", 100 },
                            { "SkillP", -1 },
                            { "HolyP", -1 }
                        });
                    }
                }

                teamData.Set("TrialData", dictData);
                
                var buildEquipData = new DData();
                foreach (var slotData in dataList)
                {
                    var nodeConfig =self.TrialNodeContainer.GetPubNodeEns(slotData.QueryLong("IID"));
                    if (nodeConfig != null)
                    {
                        var trialIndex = 1;
                        var equipData = new int[4];
                        foreach (var quality in self.Trial.EquipQulity)
                        {
                            var equipId = ItemConfigCategory.Instance.GetHeroEquip(trialIndex, (Quality)quality);
                            equipData[trialIndex - 1] = equipId;
                            trialIndex++;
                        }

                        buildEquipData.Set(slotData.QueryLong("IID").ToString(), new DData
                        {
                            { "Eq", equipData },
                            { "El", self.Trial.EquipLevel },
                            { "Hl", self.Trial.HolyItemLv }
                        });
                    }
                }
                teamData.Set("BuildEquipHoly", buildEquipData);
                teamData.Set("Remains", self.Trial.Remains);
                teamData.Set("RemainsWin", self.Trial.RemainsWinData);
            }
            else if (teamType == TeamType.ThemeTower)
            {
                
                var add =self.Role.GetThemeByType(ThemeType.ThemeTower)?.GetThemeHeroHolyItemLv() ?? 0;
                
                // 有额外加成等级就记录
                if (add > 0)
                {
                    teamData.Set("ThemeHeroHolyItemLv",add);
                }
            }
            else if (teamType == TeamType.BossRise)
            {
                self.BuildBossRiseSlotInfos(teamData);  
                self.BuildBossRiseEquipData(teamData);
            }else if (teamType == TeamType.GodFall || teamType == TeamType.GodFall2 || teamType == TeamType.GodFall3)
            {
                self.BuildGodFallSlotInfos(teamData);  
                self.BuildGodFallEquipData(teamData);
            }
            else if (teamType == TeamType.MazeBattle) 
            { 
                self.BuildMazeBattleData(teamData);
            }
            data.Set("team", teamData);
            data.Set("Power", teamData.QueryLong("Power"));

            //提取装备信息
            DData equips = new DData();
            DData emblems = new DData();
            var keys = new List<long>(team.IID2Slot.Keys);
            keys.Sort();
            for (var index = 0; index < keys.Count; index++)
            {
                var iid = keys[index];
                var unit = self.GetUnit(iid);
                if (unit == null) continue;
                var eqIIDs = unit.GetEquipIIDs();
                if (eqIIDs != null && eqIIDs.Count > 0)
                {
                    for (var i = 0; i < eqIIDs.Count; i++)
                    {
                        var eqIID = eqIIDs[i];
                        if (eqIID <= 0) continue;
                        var eqEns = self.GetHeroEquip(eqIID);
                        if (eqEns == null)
                        {
                            Log.Error($"[{SingleComponent<UnitHelper>.Instance.GetUnitTopName(unit.UnitId)}]尝试获取未拥有的装备：{eqIID}");
                            continue;
                        }
                        equips.Add(eqEns.Index, eqEns.GetReadOnlyData().CopyData());
                    }
                }

                //提取钻石信息
                for (int slot = 0; slot < 4; slot++)
                {
                    var emblemEns = unit.GetEmblemEns(slot);
                    if (emblemEns == null) continue;
                    emblems.Add(emblemEns.Index, emblemEns.GetReadOnlyData().CopyData());
                }

                if (teamType == TeamType.MazeBattle)
                {
                    if (unit.Type == (int)UnitType.MazeBattle)
                    {
                        foreach (DData mazeUnit in self.MazeInfo.UnitData.Values)
                        {
                            if (mazeUnit.QueryInt("id", 0) == unit.UnitId)
                            {
                                for (int slot = 0; slot < 4; slot++)
                                {
                                    var emblemData = mazeUnit.QueryData($"s{slot}");
                                    if (emblemData != null)
                                    {
                                        var dataCopy = emblemData.CopyData();
                                        dataCopy.Set("er", iid);
                                        emblems.Add(emblemData.QueryString("uid"), dataCopy);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            data.Set("Equips", equips);
            data.Set("Emblems", emblems);
        }
    }
}
