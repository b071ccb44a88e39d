/*
 * Sets up a role for GodFall and settles its expiring rewards. QuickTeam fills the GodFall team
 * from the role's PVP seed team, then QuickSkill and QuickCollection refill the player's skill and
 * collection slots, ranking candidates by a packed ulong key. TryDoExpireBonus gathers unclaimed
 * daily and rank rewards, marks each one as claimed, and mails them all in one message. The other
 * methods pass a join request to the area service proxy and read the stored service, join and
 * score values.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;
using MongoDB.Bson;
using Model.Log;
using Model.Module.Shop;
using static ETModel.Mail;

namespace ETHotfix
{
    public static class GodFallInfoExtension
    {
        /// <summary>
        /// Both strings are localized once when the class is initialized and reused for every
        /// expiry reward mail.
        /// </summary>
        private static readonly string Mail_GodFalExpireBonusTitle = Localize("Mail_GodFalExpireBonusTitle");
        private static readonly string Mail_GodFallExpireBonusContent = Localize("Mail_GodFallExpireBonusContent");

        public static void QuickTeam(this GodFallInfo self)
        {
            Role role = self.Domain;
            Player player = self.Domain.Player;
            // 初始化队伍
            // 玩法队伍
            role.Teams.CopyFromPvp(TeamType.JuLianNiang, useCache: true);
            // 种子队伍
            role.Teams.CopyFromPvp(TeamType.SZPVPTeamHero, useCache: true);
            // 取战队的数据
            var teamEns = role.GetTeam((int) TeamType.SZPVPTeamHero);
            var unitIds = teamEns.GetUnitIds();
            var guardHeroIds = role.UnitContainer.GetHighLevelHeroIIDs(UnitType.Guard, unitIds);
            var chargerHeroIds = role.UnitContainer.GetHighLevelHeroIIDs(UnitType.Charger, unitIds);
            var armyIds = role.UnitContainer.GetPartIIDs(UnitType.Army, unitIds);
            var turretIds = role.UnitContainer.GetPartIIDs(UnitType.Turret, unitIds);
            var armorIds = role.UnitContainer.GetPartIIDs(UnitType.Armor, unitIds);
            teamEns = role.GetTeam((int) TeamType.GodFall);
            if (teamEns == null)
            {
                teamEns = role.Teams.Create((int) TeamType.GodFall);
            }
            // Maps each slot config id to a unit id, or to 0 when no unit is available. Config ids
            // must be distinct, because Dictionary.Add throws on a repeated key.
            var dict = new Dictionary<int, long>();
            var configs = UnitSlotConfigCategory.Instance.GetAll();
            var guardIndex = 0;
            for (var i = 0; i < configs.Length; i++)
            {
                var config = configs[i] as UnitSlotConfig;
                var id = config.Id;
                // Ids 10000 and 202 get no entry. Ids 201, 301, 302 and 304 each take the first id
                // of their own list. Every other id takes the next unused guard hero in list
                // order, so guard heroes [a, b] spread over three such slots give a, b and 0.
                if (id == 10000 || id == 202)
                {
                    continue;
                }
                if (id == 201)
                {
                    dict.Add(id, chargerHeroIds.Count > 0 ? chargerHeroIds[0] : 0);
                    continue;
                }
                if (id == 301)
                {
                    dict.Add(id, armyIds.Count > 0 ? armyIds[0] : 0);
                    continue;
                }
                if (id == 302)
                {
                    dict.Add(id, turretIds.Count > 0 ? turretIds[0] : 0);
                    continue;
                }
                if (id == 304)
                {
                    dict.Add(id, armorIds.Count > 0 ? armorIds[0] : 0);
                    continue;
                }
                dict.Add(id, guardHeroIds.Count > guardIndex ? guardHeroIds[guardIndex++] : 0);
            }
            teamEns.QuickTeam(TeamType.God, dict);
            QuickSkill(player);
            QuickCollection(player);
        }


        private static void QuickSkill(Player player)
        {
            var slotNum = 0;
            // Each current skill is first written back to its own index with code 117. The
            // selection below then writes from index 0 again with code 118, replacing those
            // values.
            var oldSkills = player.GetSkillSlots(0);
            if (oldSkills != null)
            {
                for (var i = 0; i < oldSkills.Count; i++)
                {
                    player.SetSlotSkill(i, oldSkills[i], 117);
                }
            }

            slotNum = player.GetShapeUnlockSlot();
            if (slotNum > 0)
            {
                var ls = new List<ShapesConfig>();
                foreach (ShapesConfig config in ShapesConfigCategory.Instance.GetAll())
                {
                    // A shape qualifies only if its skill has a player level above 0 and is not
                    // already one of the current slot skills.
                    if (config.Skill > 0 && player.GetShapeSkillLevel(config.Skill) > 0)
                    {
                        // 重复的技能
                        if (!oldSkills.Contains(config.Skill))
                        {
                            ls.Add(config);
                        }
                    }
                }
                // The loop takes candidates from the front of the sorted list and stops early when
                // there are fewer candidates than unlocked slots.
                ls.SortQ(a => GetShapeSkillScore(a, player));
                for (var i = 0; i < slotNum; i++)
                {
                    if (i >= ls.Count)
                    {
                        break;
                    }
                    player.SetSlotSkill(i, ls[i].Skill, 118);
                }
            }
        }

        /// <summary>
        /// Packs the shape's Sort value and the player's level of its skill into one ulong through
        /// two SetSortValueBits calls with different offset and width arguments, so one key
        /// comparison ranks shapes by both values.
        /// </summary>
        private static ulong GetShapeSkillScore(ShapesConfig config, Player player)
        {
            var score = 0ul;
            score.SetSortValueBits(0, 7, config.Sort);
            score.SetSortValueBits(7, 20, player.GetShapeSkillLevel(config.Skill));
            return score;
        }

        private static void QuickCollection(Player player)
        {
            var slotNum = 0;
            var oldSkills = player.GetCollectionSkills();
            if (oldSkills != null)
            {
                for (var i = 0; i < oldSkills.Count; i++)
                {
                    player.SetCollectionSkill(i, oldSkills[i], 117);
                }
            }

            slotNum = player.GetCollectUnlockSlot();
            if (slotNum > 0)
            {
                var ls = new List<int>();
                foreach (CollectionGroupConfig config in CollectionGroupConfigCategory.Instance.Values)
                {
                    // Requires at least one group star, a skill level above 0, and a skill not
                    // already among the current collection skills.
                    if (player.GetCollectionGroupStar(config.Id) > 0)
                    {
                        if (player.GetCollectionSkillLevel(config.Skill) > 0)
                        {
                            // 重复的技能
                            if (!oldSkills.Contains(config.Skill))
                            {
                                ls.Add(config.Skill);
                            }
                        }
                    }
                }
                ls.SortQ(a => GetCollectionSkillScore(a, player));
                for (var i = 0; i < slotNum; i++)
                {
                    if (i >= ls.Count)
                    {
                        break;
                    }
                    player.SetCollectionSkill(i, ls[i], 118);
                }
            }
        }

        /// <summary>
        /// Uses the same packing as the shape key, but the first field holds the skill id itself
        /// and the level is written with an extra true flag.
        /// </summary>
        private static ulong GetCollectionSkillScore(int skill, Player player)
        {
            var score = 0ul;
            score.SetSortValueBits(0, 30, skill);
            score.SetSortValueBits(40, 20, player.GetCollectionSkillLevel(skill), true);
            return score;
        }

        public static void JoinAreaGodFall(
            Player player)
        {
            // The role-level JoinArea is handed to SendAction under the label GodFallJoin instead
            // of being called here.
            player.SendAction(r => JoinArea(r), "GodFallJoin");
        }


        internal static async ETTask JoinArea(Role role)
        {
            var handler = SingleComponent<PlayServiceComponent>.Instance.GetHandler(AreaGodFallConfig.AreaGodFallService);
            // Nothing happens when the handler is not a GodFallServiceProxy, and a null handler
            // also fails this check.
            if (handler is GodFallServiceProxy fallServiceProxy)
            {
                await fallServiceProxy.JoinArea(role);
            }
        }

        public static void TryDoExpireBonus(this GodFallInfo self)
        {
            var themeConfigs = ThemesConfigCategory.Instance.GetThemeList(ThemesConst.GodFall);
            // With several GodFall themes the method logs an error and returns before any reward
            // is marked or sent.
            if (themeConfigs.Count > 1)
            {
                Log.Error($"当前存在多个堡垒主题配置，请检查{nameof(ThemePoolConfig)}表，{nameof(ThemePoolConfig.GodFall)}={ThemesConst.GodFall}");
                return;
            }

            var battleCount = self.BattleCount;
            var winCount = self.WinCount;
            var bonusInfos = BonusInfos.Create();
            // 日常奖励
            foreach (GodFallDailyTaskConfig config in GodFallDailyTaskConfigCategory.Instance.Values)
            {
                // A continue inside the switch skips to the next task, so a battle task that needs
                // 10 stays unclaimed at a battle count of 5. Other task types are never marked.
                if (self.IsDailyReward(config.Id)) continue;

                switch (config.TaskType)
                {
                    // 决斗场
                    case GodFallDailyTaskConfig.TaskTypeBattle:
                        if (battleCount < config.NeedValue) continue;

                        bonusInfos.Add(config.GetBonusInfos());
                        self.SetDailyReward(config.Id);
                        break;
                    // 胜利场
                    case GodFallDailyTaskConfig.TaskTypeWin:
                        if (winCount < config.NeedValue) continue;
                        bonusInfos.Add(config.GetBonusInfos());
                        self.SetDailyReward(config.Id);
                        break;
                }
            }
            {
                // 排名奖励
                var maxRankRewardConfig = GodFallRankConfigCategory.Instance.GetConfig(self.MaxScore);
                var maxRank = maxRankRewardConfig.Id;
                var first = self.FirstUnRankReward(GodFallRankConfigCategory.Instance.MaxId);
                // Claims each rank from the first unclaimed one up to the rank reached by
                // MaxScore, inclusive. For example, first 3 and max rank 5 pay ranks 3, 4 and 5,
                // and nothing is paid when first exceeds the max rank.
                for (var i = first; i <= maxRank; i++)
                {
                    var rankConfig = GodFallRankConfigCategory.Instance.Get(i);
                    if (rankConfig == null)
                    {
                        continue;
                    }

                    // The rank is marked as claimed before the mail is posted.
                    self.SetRankReward(rankConfig.Id);

                    var reachIds = rankConfig.ReachIds;
                    var reachNums = rankConfig.ReachNums;
                    // ReachIds and ReachNums are read as parallel arrays, pairing each item id
                    // with the count at the same index.
                    for (int j = 0, e = reachIds.Length; j < e; j++)
                    {
                        bonusInfos.Add(ItemConfigCategory.Instance.GetItemType(reachIds[j]), reachNums[j], reachIds[j]);
                    }
                }
            }

            // No mail is sent when nothing was collected.
            if (bonusInfos.IsEmpty)
            {
                return;
            }


            // All rewards go out in one personal mail, addressed by the role's Guid and stamped
            // with the current game time.
            MailComponentSystem.Post(Personal.Create(display: Mail_GodFalExpireBonusTitle, content: Mail_GodFallExpireBonusContent)
                        .SetAttach(from: "神之陨落", bonus: bonusInfos.Export())
                        .SetSendTime(DateMgr.Game.Now),
                        self.Domain.Guid);
        }

        public static int GetService(this GodFallInfo self, GameWorld world = null)
        {
            // A stored service above 0 is returned; otherwise the default area service is used.
            var service = self.Service;
            if (service > 0)
            {
                return service;
            }

          return  AreaGodFallConfig.AreaGodFallService;
        }

        /// <summary>
        /// 是否参赛 
        /// </summary>
        public static bool IsJoin(this GodFallInfo self)
        {
            var themeConfigs = ThemesConfigCategory.Instance.GetThemeList(ThemesConst.GodFall);
            if (themeConfigs.Count > 1)
            {
                Log.Error($"当前存在多个堡垒主题配置，请检查{nameof(ThemePoolConfig)}表，{nameof(ThemePoolConfig.GodFall)}={ThemesConst.GodFall}");
            }
            // The first theme's start time is used even after the error is logged. The role counts
            // as joined only if a service is set and the join time is not before that start.
            var startTime = themeConfigs[0].StartTime;
            return self.Service > 0 && self.JoinTime >= startTime;
        }

        public static int GetScore(this GodFallInfo self)
        {
            // A stored 800 reads as 1000, while 1500 stays 1500.
            return System.Math.Max(1000, self.Score);
        }
    }
}
