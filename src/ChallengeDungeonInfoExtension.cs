/*
 * Runs a staged challenge dungeon for one player. Progress is a chapter and level pair; each level
 * is won first alone (Single) and then with a team (Multi), and only the Multi win moves progress
 * on. Command handlers check requests with GetLevelState and CanChallenge. START records a battle
 * seed that JUMP compares against, and BALANCE checks the battle result before it advances
 * progress, counts repeat attempts and gives rewards. Daily counters for stay days, passes and
 * bless live in the info's keyed storage, and UpdateDaily folds them together once per day.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class ChallengeDungeonInfoExtension
    {
        /// <summary>
        /// Number of layers in each level's Single stage, used only to number levels in
        /// GetTotalSingleLevel.
        /// </summary>
        public const int MaxSingleLayer = 3;
        
        /// <summary>
        /// Levels per chapter: progress wraps to level 1 of the next chapter after this one.
        /// </summary>
        public const int MaxLevel = 4;

        /// <summary>
        /// Team config group whose configs define the challenge teams that QuickTeam fills and
        /// START registers.
        /// </summary>
        private const int ChallengeTeamConfigType = 42;

        private const string StayDayKey = "p5";

        private const string DailyPassKey = "p6";

        private const string BlessKey = "p7";

        /// <summary>
        /// Passed as the scale argument to GetFix64/SetFix64 when the bless value is stored.
        /// </summary>
        private const int BlessDecimals = 10000;

        /// <summary>
        /// Role level below which CanQuick refuses the quick command.
        /// </summary>
        private const int AssistOpenLevel = 110;
        
        /// <summary>
        /// Fills every challenge team from the hero list in sort order. Slot 201 takes one leader
        /// and other heroes take 101, 102 and up. A leader found while 201 is already filled is set
        /// aside and takes slot 201 of a later team. For example, with HeroNum 5 and units [L1, A,
        /// L2, B, C, D], team one gets L1 in 201 and A, B, C, D in 101–104. Team two then starts
        /// with L2 in 201. useUnit holds UnitIds, so two units with the same UnitId never both go
        /// into teams.
        /// </summary>
        private static void QuickTeam(this ChallengeDungeonInfo self)
        {
            var sortedUnits = self.Domain.UnitContainer.GetSortUnitsByUnitType(UnitType.Hero);
            List<UnitEns> leaderUnits = null;
            var slots = new Dictionary<int, long>();
            for (var i = 0; i < GlobalConstant.AllHeroSlot.Count; i++)
            {
                slots[GlobalConstant.AllHeroSlot[i]] = 0;
            }

            var role = self.Domain;
            var useUnit = new HashSet<int>();
            foreach (var cfg in RoleTeamConfigCategory.Instance.GetConfigs(ChallengeTeamConfigType))
            {
                var team = role.GetTeam(cfg.Id);
                if (team == null)
                {
                    team = role.Teams.Create(cfg.Id);
                }

                var heroNum = cfg.HeroNum;
                var nextSlot = 101;
                for (var i = 0; i < heroNum; i++)
                {
                    // A set-aside leader fills slot 201 ahead of the sorted list, and it counts as
                    // one of this team's heroes.
                    if (leaderUnits != null && leaderUnits.Count > 0 && slots[201] == 0)
                    {
                        // Drops set-aside leaders whose UnitId has since been used.
                        while (leaderUnits.Count > 0)
                        {
                            if (!useUnit.Contains(leaderUnits[0].UnitId))
                            {
                                break;
                            }

                            leaderUnits.RemoveAt(0);
                        }

                        if (leaderUnits.Count > 0)
                        {
                            slots[201] = leaderUnits[0].IID;
                            useUnit.Add(leaderUnits[0].UnitId);
                            leaderUnits.RemoveAt(0);
                            continue;
                        }
                    }
                    // Skips used UnitIds and sets aside leaders while slot 201 is taken, so the
                    // head of the list is either a usable unit or the list is empty.
                    while (sortedUnits.Count > 0)
                    {
                        if (useUnit.Contains(sortedUnits[0].UnitId))
                        {
                            sortedUnits.RemoveAt(0);
                            continue;
                        }

                        if (sortedUnits[0].IsLeader() && slots[201] > 0)
                        {
                            leaderUnits ??= new List<UnitEns>();
                            leaderUnits.Add(sortedUnits[0]);
                            sortedUnits.RemoveAt(0);
                            continue;
                        }
                        break;
                    }

                    // Heroes have run out, so this team and every later team get only what is
                    // already in the slots.
                    if (sortedUnits.Count <= 0)
                    {
                        break;
                    }

                    if (sortedUnits[0].IsLeader())
                    {
                        slots[201] = sortedUnits[0].IID;
                    }
                    else
                    {
                        slots[nextSlot] = sortedUnits[0].IID;
                        nextSlot++;
                    }

                    useUnit.Add(sortedUnits[0].UnitId);
                    sortedUnits.RemoveAt(0);
                }

                // Slots are reset after each team so no placement carries into the next team.
                team.QuickTeam(TeamType.Challenge, slots);
                for (var i = 0; i < GlobalConstant.AllHeroSlot.Count; i++)
                {
                    slots[GlobalConstant.AllHeroSlot[i]] = 0;
                }
            }
        }

        /// <summary>
        /// Gives every first-clear reward not yet taken for cleared levels. That is all MaxLevel
        /// levels of earlier chapters and levels 1 to Level-1 of the current chapter. For example,
        /// at Chapter 2, Level 3 it covers levels 1–4 of chapter 1 and levels 1–2 of chapter 2.
        /// </summary>
        public static void ReceiveAllReward(this ChallengeDungeonInfo self)
        {
            for (var c = 1; c <= self.Chapter; c++)
            {
                var maxLevel = c < self.Chapter ? MaxLevel : self.Level - 1;
                for (var l = 1; l <= maxLevel; l++)
                {
                    if (self.IsRewardReceived(c, l))
                    {
                        continue;
                    }

                    // Marks the reward as received before granting it, the same order the
                    // single-reward path uses.
                    self.SetRewardReceived(c, l);
                    var bonus = self.GetFirstReward(c, l, RandomX.I);
                    self.Domain.GiveBonus(bonus, LogEventName.ChallengeDungeon, 0);
                }
            }
        }

        /// <summary>
        /// Finds an opponent team for a Multi fight. It first tries zone players whose power is
        /// between 70% and 120% of this role's MaxPower. It takes the first whose challenge team's
        /// temp power is within 25% of that MaxPower. If none fits, it builds a robot from the
        /// role's own challenge team.
        /// </summary>
        private static async ETTask<DData> MatchTeam(this ChallengeDungeonInfo self, int chapter, int level)
        {
            DData teamDb = null;
            
            var power = self.Domain.MaxPower;
            var minPower = (long)(power * 0.7f);
            var maxPower = (long)(power * 1.2f);
            var players = await ETModel.SingleComponent<PlayerComponent>.Instance.QueryZonePlayersByPower(minPower, maxPower, self.Domain.Guid);
            if (players != null && players.Count > 0)
            {
                foreach (var rankRecord in players)
                {
                    var uid = rankRecord.Guid.UID();
                    var db = await Api.Player.GetTeamAsync(uid, TeamType.Challenge);
                    if(db == null)
                        continue;
                    
                    var tempTeamPower = TeamData.GetTempTeamPower(db);
                    // Example: with power 100000, a team at 126000 differs by 26000, which is more
                    // than 25000, so it is skipped.
                    if (Math.Abs(tempTeamPower - power) > power * 0.25)
                        continue;

                    teamDb = db;
                    break;
                }
            }
            if (teamDb != null)
                return teamDb;

            var actorId = IdGenerater.GenerateId();
            var baseTeam = self.Domain.Player.GetTeamDb(TeamType.Challenge);

            teamDb = TeamData.CreateRefRobotTeam(actorId, baseTeam, default(Fix64));
            
            // Scales the target by the roll divided by 1000, so it stays within about 1% of the
            // role's power. For example, power 100000 with a roll of 5 gives 100500.
            var targetPower = power + (long)(power * RandomX.I.Next(-10, 10) / 1000f);
            var tempPower = TeamData.GetTempTeamPower2Target(teamDb, targetPower);
            // Tags the robot team with its actor id, its adjusted power and an IsRobot flag.
            teamDb.SetLong("ActorId", actorId);
            teamDb.SetLong("power", tempPower);
            teamDb.SetBoolean("IsRobot", true);
            return teamDb;
        }
        
        /// <summary>
        /// Checks at most the first three rank members. It returns the first challenge team whose
        /// temp power is within 15% of that member's recorded power. For example, Power 10000
        /// accepts a team at 11200, since 1200 is no more than 1500.
        /// </summary>
        private static async ETTask<DData> GetMatchTeamDb(List<RankMember> list)
        {
            if (list == null || list.Count <= 0)
            {
                return null;
            }

            var count = Math.Min(3, list.Count);
            for (var i = 0; i < count; i++)
            {
                var record = list[i];
                var power = record.Power;
                var uid = record.Guid.UID();
                var db = await Api.Player.GetTeamAsync(uid, TeamType.Challenge);
                if (db == null)
                    continue;

                var tempTeamPower = TeamData.GetTempTeamPower(db);
                if (Math.Abs(tempTeamPower - record.Power) > power * 0.15)
                    continue;

                return db;
            }

            return null;
        }

        /// <summary>
        /// Creates any missing challenge team. If at least one was created, the teams are
        /// auto-filled once, so later calls keep the player's own arrangement.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_INIT(this ChallengeDungeonInfo self, Player player,DData args)
        {
            var first = false;
            foreach (var cfg in RoleTeamConfigCategory.Instance.GetConfigs(ChallengeTeamConfigType))
            {
                var team = player.GetTeam(cfg.Id);
                if (team == null)
                {
                    player.TeamContainer.Create(cfg.Id);
                    first = true;
                }
            }

            if (first)
            {
                // Runs after the loop so QuickTeam finds every team already created.
                self.QuickTeam();
            }

            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_QUICKTEAM(this ChallengeDungeonInfo self, Player player, DData args)
        {
            self.QuickTeam();

            return ResponseUtil.Success;
        }

        /// <summary>
        /// Opens a battle and returns its seed and current bless. The client's day must match the
        /// server day, so a request from before the daily reset is rejected.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_START(this ChallengeDungeonInfo self, Player player, DData args)
        {
            var chapter = args.QueryInt("chapter", 0);
            var level = args.QueryInt("level", 0);

            var day = args.QueryInt("day");
            if (day != player.Daily.ServerDay)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var err = self.CanChallenge(chapter, level);
            if (!string.IsNullOrEmpty(err))
            {
                return ResponseUtil.CommonError(err);
            }

            var seed = IdGenerater.GenerateId();
            var response = new DData();
            var state = self.GetLevelState(chapter, level);
            BattleType type;
            // A Single stage registers the first config's team with the seed, and each other
            // config's team joins the player camp.
            if (state == ChallengeDungeonState.Single)
            {
                type = BattleType.ChallengeSingle;

                var cfgs = RoleTeamConfigCategory.Instance.GetConfigs(ChallengeTeamConfigType);
                for (var i = 0; i < cfgs.Count; i++)
                {
                    if (i == 0)
                    {
                        player.AddBattle(type, seed, cfgs[i].TeamType, true);
                    }
                    else
                    {
                        player.AddBattleTeam(type, BattleCamp.Player, cfgs[i].TeamType, true);
                    }
                }
            }
            else
            {
                type = BattleType.Challenge;
                var battleTeams = player.GetBattleTeams(type);
                // Multi and Repeat need battle teams already registered for BattleType.Challenge
                // with maxteam above 1. Otherwise the request fails before any battle is added.
                if(battleTeams == null || battleTeams.QueryInt("maxteam", 0) <= 1)
                    return ResponseUtil.CommonError("Data_Error");
                
                player.AddBattle(type, seed, TeamType.Challenge, true);
                player.Role.AddTaskRecord(TaskType.ChallengeDungeon);
            }

            // Bless comes from stay days, today's passes and the stored bless, with the same
            // arguments UpdateDaily uses.
            var bless = BattleHelper.GetBlessValue(self.GetStayDay(), CommonConfig.ChallengeDungeonBless, self.GetDailyPass(), CommonConfig.ChallengeDungeonBlessDown,
                Fix64.one, CommonConfig.ChallengeDungeonBlessMax, self.GetBless());
            var fills = new DData();
            fills.Set("day", day);
            fills.Set("bless", bless);
            fills.Set("cpt", (int)LevelType.ChallengeDungeon);
            // Packs chapter and level into one code. For example, chapter 3 level 2 gives 32.
            fills.Set("lv", chapter * 10 + level);
            player.AddBattleFills(type, fills);
            
            var taLevel = chapter*10 + level;
            TA.LogChallengeDungeon(player.Role, (int)state, taLevel, BattleState.BattleStart, 1);
            response.Set("seed", seed);
            response.Set("bless", bless);

            return response;
        }



        /// <summary>
        /// Runs a skipped battle. The seed sent by the client must equal the one START stored for
        /// the battle type that the level's state gives.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_JUMP(this ChallengeDungeonInfo self, Player player, DData args)
        {
            if (!player.IsUnlock(SystemOpenType.ChallengeDungeonJump))
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var chapter = args.QueryInt("chapter", 0);
            var level = args.QueryInt("level", 0);
            var day = args.QueryInt("day");
            var err = self.CanChallenge(chapter, level);
            if (!string.IsNullOrEmpty(err))
            {
                return ResponseUtil.CommonError(err);
            }

            var seed = args.QueryLong("seed");
            var type = self.GetLevelState(chapter, level) == ChallengeDungeonState.Single ? BattleType.ChallengeSingle : BattleType.Challenge;
            if (seed != player.GetBattleSeed(type))
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }

            var response = new DData();
            var jumpErr = await BattleHelper.StartJumpBattle(type, player, args, response);
            if (jumpErr != null)
            {
                return jumpErr;
            }

            return response;
        }

        /// <summary>
        /// Settles a battle. The result comes from the stored battle for a jump, or from a
        /// server-side auto battle otherwise. It must agree with the client's isWin before any
        /// progress changes.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_BALANCE(this ChallengeDungeonInfo self, Player player, DData args)
        {
            var isWin = args.QueryBoolean("isWin", false);
            var chapter = args.QueryInt("chapter", 0);
            var level = args.QueryInt("level", 0);
            // The state is taken before any change, so the reward kind and the win branch follow
            // the stage that was actually fought.
            var state = self.GetLevelState(chapter, level);
            var type = state == ChallengeDungeonState.Single ? BattleType.ChallengeSingle : BattleType.Challenge;
            var err = self.CanChallenge(chapter, level);
            if (!string.IsNullOrEmpty(err))
            {
                return player.CommonError(type, err);
            }

            var db = args.QueryBoolean("isJump") ? player.GetBattleDb(type) : null;
            if (db == null)
            {
                db = await BattleHelper.QueryBattleAuto(type, player, args);
                if(db != null && !ErrType.IsSuccess(db))
                    return player.CommonError(type, db);
            }

            if (db == null || db.QueryBoolean("iswin") != isWin)
            {
                return player.CommonError(type, "Battle_NotMatch");
            }

            // The battle is removed before rewards, so it cannot be settled a second time.
            player.RemoveBattle(type);
            var response = new DData();
            var taLevel = chapter*10 + level;
            TA.LogChallengeDungeon(player.Role, (int)state, taLevel, isWin?BattleState.BattleWin:BattleState.BattleDefeat, 1);
            if (isWin)
            {
                switch (state)
                {
                    case ChallengeDungeonState.Single:
                        // A Single win keeps the same chapter and level, which GetLevelState then
                        // reports as Multi.
                        self.IsMulti = true;
                        break;
                    case ChallengeDungeonState.Multi:
                        // Rank score packs progress. For example, chapter 2 level 4 gives 204.
                        var score = chapter * 100 + level;
                        await Api.Rank.TryInsertAsync(RankingType.ChallengeDungeon, self.Domain.Guid, score);
                        self.IsMulti = false;
                        self.Level++;
                        // Example: a Multi win at chapter 1 level 4 makes Level 5, which wraps to
                        // chapter 2 level 1.
                        if (self.Level > MaxLevel)
                        {
                            self.Chapter++;
                            self.Level = 1;
                        }
                        self.AddDailyPass(1);
                        break;
                    case ChallengeDungeonState.Repeat:
                        self.ChallengeTimes++;
                        break;
                }

                // Single wins give reward kind 1; Multi and Repeat wins give kind 2.
                var bonusInfos = self.GetLevelReward(chapter, level, state != ChallengeDungeonState.Single, RandomX.I);
                player.GiveBonus(bonusInfos, LogEventName.ChallengeDungeon, 0);
            }

            var bonus = player.Role.ExportBonus();
            response.Set("bonus", bonus);
            response.Set("isWin", isWin);
            return response;
        }
        
        /// <summary>
        /// Replaces the player's Challenge battle teams with one matched or robot team, then
        /// returns that team to the client.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_MATCH(this ChallengeDungeonInfo self, Player player, DData args)
        {
            var chapter = args.QueryInt("chapter", 0);
            var level = args.QueryInt("level", 0);
            var err = self.CanChallenge(chapter, level);
            if (!string.IsNullOrEmpty(err))
            {
                return ResponseUtil.CommonError(err);
            }
            
            var teamDb = await MatchTeam(self, chapter, level);
            if(teamDb == null || teamDb.Count <= 0)
                return ResponseUtil.CommonError("Data_Error");
            
            var type = BattleType.Challenge;
            player.RemoveBattleTeams(type);
            player.AddBattleTeam(type, BattleCamp.Player, teamDb, false);
            return new DData("teamDb", teamDb);
        }
        
        /// <summary>
        /// Claims one first-clear reward, or with isAll claims every reward not yet taken.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_RECEIVEFIRST(this ChallengeDungeonInfo self, Player player, DData args)
        {
            var isAll = args.QueryBoolean("isAll", false);
            if (isAll)
            {
                self.ReceiveAllReward();
                return ResponseUtil.Success;
            }
            
            var chapter = args.QueryInt("chapter", 0);
            var level = args.QueryInt("level", 0);
            var err = self.CanReceiveFirstReward(chapter, level);
            if (!string.IsNullOrEmpty(err))
            {
                return ResponseUtil.CommonError(err);
            }
            self.SetRewardReceived(chapter, level);
            var bonus = self.GetFirstReward(chapter, level, RandomX.I);
            player.GiveBonus(bonus, LogEventName.ChallengeDungeon, 0);

            return ResponseUtil.Success;
        }

        /// <summary>
        /// Spends all remaining attempts at once on the last cleared level. It gives one kind-2
        /// reward roll per attempt.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_QUICK(this ChallengeDungeonInfo self, Player player, DData args)
        {
            var err = self.CanQuick();
            if (!string.IsNullOrEmpty(err))
            {
                return ResponseUtil.CommonError(err);
            }
            
            var times = self.GetMaxChallengeTimes() - self.ChallengeTimes;
            if (times <= 0)
            {
                return ResponseUtil.CommonError("ChallengeDungeon_NoTimes");
            }

            var chapter = self.Chapter;
            // The last cleared level is the one before the current level. At Level 1 it wraps
            // back, so Chapter 3 Level 1 gives chapter 2 level 4.
            var level = self.Level - 1;
            if (level == 0)
            {
                chapter--;
                level = MaxLevel;
            }

            if(chapter < 1)
                return ResponseUtil.CommonError("Data_Error");
            
            // Attempts are used up before the rewards loop, so the count stays at the maximum even
            // if granting fails partway.
            self.ChallengeTimes += times;
            for(var i = 0;i < times;i++)
            {
                var bonusInfos = self.GetLevelReward(chapter, level, true, RandomX.I);
                player.GiveBonus(bonusInfos, LogEventName.ChallengeDungeonHelper, 0);
            }

            var taLevel = chapter*10 + level;
            TA.LogChallengeDungeon(player.Role, (int)ChallengeDungeonState.Repeat, taLevel, 
                BattleState.Quik, times);
            var response = new DData();
            response.Set("times", times);
            response.Set("chapter", chapter);
            response.Set("level", level);
            var bonus = player.Role.ExportBonus();
            response.Set("bonus", bonus);

            return response;
        }

        /// <summary>
        /// Uses one attempt on a level in the Repeat state and gives one kind-2 reward.
        /// </summary>
        public static async ETTask<DData> CMD_CHALLENGEDUNGEON_SWEEP(this ChallengeDungeonInfo self, Player player, DData args)
        {
            if (self.GetMaxChallengeTimes() - self.ChallengeTimes <= 0)
            {
                return ResponseUtil.CommonError("ChallengeDungeon_NoTimes");
            }
            var chapter = args.QueryInt("chapter", 0);
            var level = args.QueryInt("level", 0);
            var state = self.GetLevelState(chapter, level);
            if (chapter <= 0 || state != ChallengeDungeonState.Repeat)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            
            self.ChallengeTimes++;
            var bonusInfos = self.GetLevelReward(chapter, level, true, RandomX.I);
            player.GiveBonus(bonusInfos, LogEventName.ChallengeDungeonsweep, 0);
            var taLevel = chapter*10 + level;
            TA.LogChallengeDungeon(player.Role, (int)ChallengeDungeonState.Repeat, taLevel, BattleState.Sweep, 1);

            return ResponseUtil.Success;
        }

        /// <summary>
        /// Reward ids are chapter*100 + level*10 + kind, so dividing the largest id by 100 gives
        /// the top chapter. For example, 543 gives 5.
        /// </summary>
        public static int GetMaxChapter()
        {
            return ChallengeDungeonRewardConfigCategory.Instance.MaxId / 100;
        }

        /// <summary>
        /// Sequential index of a Single layer. For example, chapter 2 level 3 layer 1 gives 1*4*3 +
        /// 2*3 + 1 = 19.
        /// </summary>
        public static int GetTotalSingleLevel(int chapter, int level, int layer = 0)
        {
            return (chapter - 1) * MaxLevel * MaxSingleLayer + (level - 1) * MaxSingleLayer + layer;
        }

        /// <summary>
        /// Sequential index of a level. For example, chapter 2 level 3 gives 4 + 3 = 7.
        /// </summary>
        public static int GetTotalMultiLevel(int chapter, int level)
        {
            return (chapter - 1) * MaxLevel + level;
        }

        /// <summary>
        /// Only Lock and Complete give an error; Single, Multi and Repeat give an empty string.
        /// </summary>
        public static string CanChallenge(this ChallengeDungeonState state)
        {
            switch (state)
            {
                case ChallengeDungeonState.Lock:
                    return "ChallengeDungeon_Lock";
                case ChallengeDungeonState.Complete:
                    return "ChallengeDungeon_Complete";
            }

            return string.Empty;
        }

        public static int GetStayDay(this ChallengeDungeonInfo self)
        {
            return self.GetInt(StayDayKey);
        }
        
        public static void SetStayDay(this ChallengeDungeonInfo self, int value)
        {
            self.SetInt(StayDayKey, value);
        }
        
        public static void AddStayDay(this ChallengeDungeonInfo self, int value)
        {
            var newValue = self.GetStayDay() + value;
            self.SetInt(StayDayKey, newValue);
        }

        public static int GetDailyPass(this ChallengeDungeonInfo self)
        {
            return self.GetInt(DailyPassKey);
        }
        
        public static void SetDailyPass(this ChallengeDungeonInfo self, int value)
        {
            self.SetInt(DailyPassKey, value);
        }
        
        public static void AddDailyPass(this ChallengeDungeonInfo self, int value)
        {
            var newValue = self.GetDailyPass() + value;
            self.SetInt(DailyPassKey, newValue);
        }

        public static Fix64 GetBless(this ChallengeDungeonInfo self)
        {
            return self.GetFix64(BlessKey, BlessDecimals);
        }
        
        public static void SetBless(this ChallengeDungeonInfo self, Fix64 value)
        {
            self.SetFix64(BlessKey, value, BlessDecimals);
        }
        
        public static void AddBless(this ChallengeDungeonInfo self, Fix64 value)
        {
            var newValue = self.GetBless() + value;
            self.SetFix64(BlessKey, newValue, BlessDecimals);
        }
        
        /// <summary>
        /// Daily reset. It clears used attempts. If any level was passed, it saves the current
        /// bless and restarts the stay count at 1; otherwise it adds one stay day. The bless is
        /// worked out before SetStayDay and SetDailyPass, because both are inputs to it.
        /// </summary>
        public static void UpdateDaily(this ChallengeDungeonInfo self)
        {
            self.ChallengeTimes = 0;
            var dailyPass = self.GetDailyPass();
            if (dailyPass > 0)
            {
                var value = BattleHelper.GetBlessValue(self.GetStayDay(), CommonConfig.ChallengeDungeonBless, self.GetDailyPass(),
                    CommonConfig.ChallengeDungeonBlessDown, Fix64.one, CommonConfig.ChallengeDungeonBlessMax, self.GetBless());
                self.SetBless(value);
                self.SetStayDay(1);
            }
            else
            {
                self.AddStayDay(1);
            }
            self.SetDailyPass(0);
        }

        /// <summary>
        /// Attempts allowed per day, shared by Repeat fights, QUICK and SWEEP.
        /// </summary>
        public static int GetMaxChallengeTimes(this ChallengeDungeonInfo self)
        {
            return 5;
        }

        public static List<BonusInfo> GetLevelReward(this ChallengeDungeonInfo self, int chapter, int level, bool isMulti, RandomX random = null)
        {
            return self.GetReward(chapter, level, isMulti?2:1, random);
        }
        
        public static List<BonusInfo> GetFirstReward(this ChallengeDungeonInfo self, int chapter, int level, RandomX random = null)
        {
            return self.GetReward(chapter, level, 3, random);
        }
        
        /// <summary>
        /// Looks up reward id chapter*100 + level*10 + kind. Kind 1 is Single, 2 is Multi or
        /// repeat, and 3 is first clear. For example, a first clear of chapter 2 level 3 reads id
        /// 233. A missing config gives an empty list.
        /// </summary>
        private static List<BonusInfo> GetReward(this ChallengeDungeonInfo self, int chapter, int level, int rewardKind, RandomX random)
        {
            var id = chapter * 100 + level * 10 + rewardKind;
            var cfg = ChallengeDungeonRewardConfigCategory.Instance.Get(id);
            if (cfg == null)
            {
                return new List<BonusInfo>();
            }
            
            if (cfg.Rewards == null || cfg.Rewards.Length == 0)
            {
                return cfg.GetBonusInfos();
            }

            var infos = new List<BonusInfo>();
            infos.AddRange(cfg.GetBonusInfos());
            if (cfg.Rewards != null && cfg.Rewards.Length > 0)
            {
                // Rewards is read as triples of type, bonus id and rate.
                for (var i = 0; i < cfg.Rewards.Length; i += 3)
                {
                    var type = cfg.Rewards[i + 0].int_value;
                    var bonusId = cfg.Rewards[i + 1].int_value;
                    var rate = cfg.Rewards[i + 2];
                    // A triple is kept when its rate is zero or no random is given. Otherwise it
                    // is kept only if the roll comes out below the rate.
                    if (rate > Fix64.zero && random != null && (Fix64)random.Next(100f, 10000) >= rate)
                        continue;
                    
                    BonusInfo info = BonusInfo.Build(type, bonusId, 0, rate.flt_value);
                    infos.Add(info);
                }
            }

            return infos;
        }

        /// <summary>
        /// Places a chapter and level against current progress. The current level is Single or
        /// Multi, the level just before it is Repeat, and earlier levels are Complete. Later
        /// levels, and chapters beyond GetMaxChapter, are Lock. For example, at progress (3,1),
        /// level (2,4) is Repeat and (2,3) is Complete.
        /// </summary>
        public static ChallengeDungeonState GetLevelState(this ChallengeDungeonInfo self, int chapter, int level)
        {
            ChallengeDungeonState state;
            if (self.Chapter < chapter || chapter > ChallengeDungeonInfoExtension.GetMaxChapter())
            {
                //章节未通解锁
                state = ChallengeDungeonState.Lock;
            }
            else if (self.Chapter == chapter)
            {
                if (self.Level < level) //关卡未解锁
                {
                    state = ChallengeDungeonState.Lock;
                }
                else if (self.Level == level) //进行的level
                {
                    state = self.IsMulti ? ChallengeDungeonState.Multi : ChallengeDungeonState.Single;
                }
                else if (self.Level == level + 1)//上一个level重刷
                {
                    state = ChallengeDungeonState.Repeat;
                }
                else
                {
                    state = ChallengeDungeonState.Complete;
                }
            }
            else if (level == ChallengeDungeonInfoExtension.MaxLevel && self.Chapter == chapter + 1 && self.Level == 1) //刚刚通过当前章最后关卡
            {
                state = ChallengeDungeonState.Repeat;
            }
            else
            {
                state = ChallengeDungeonState.Complete;
            }
            return state;
        }
        
        public static string CanChallenge(this ChallengeDungeonInfo self, int chapter, int level)
        {
            var state = self.GetLevelState(chapter, level);
            var err = state.CanChallenge();
            if (!string.IsNullOrEmpty(err))
            {
                return err;
            }
            
            if (state == ChallengeDungeonState.Repeat)
            {
                // Only Repeat fights use up daily attempts, so Single and Multi are never limited
                // by the count.
                if (self.ChallengeTimes >= self.GetMaxChallengeTimes())
                {
                    return "ChallengeDungeon_NoTimes";
                }
            }

            return string.Empty;
        }

        public static string CanQuick(this ChallengeDungeonInfo self)
        {
            // At chapter 1 level 1 no level has been cleared yet, so there is nothing to
            // quick-run.
            if (self.Chapter == 1 && self.Level == 1)
            {
                return "ChallengeDungeon_Assist";
            }

            if (self.Domain.Level < AssistOpenLevel)
            {
                return "ChallengeDungeon_Assist";
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Flat reward slot index. For example, chapter 3 level 2 gives 8 + 2 = 10.
        /// </summary>
        public static int GetRewardNum(this ChallengeDungeonInfo self, int chapter, int level)
        {
            return (chapter - 1) * MaxLevel + level;
        }

        public static bool IsRewardReceived(this ChallengeDungeonInfo self, int chapter, int level)
        {
            var num = self.GetRewardNum(chapter, level);
            // A slot counts as received when its stored value is above zero.
            return ChallengeDungeonInfo.RewardValue.Get(self, num) > 0;
        }
        
        public static void SetRewardReceived(this ChallengeDungeonInfo self, int chapter, int level)
        {
            var num = self.GetRewardNum(chapter, level);
            ChallengeDungeonInfo.RewardValue.Set(self, num, 1);
        }

        public static void ClearRewardRec(this ChallengeDungeonInfo self)
        {
            ChallengeDungeonInfo.RewardValue.Clear(self);
        }

        public static string CanReceiveFirstReward(this ChallengeDungeonInfo self, int chapter, int level)
        {
            // Checks ranges first, so an out-of-range chapter or level never reaches reward
            // storage.
            if (chapter < 1 || chapter > GetMaxChapter() || level < 1 || level > MaxLevel)
            {
                return "Data_Error";
            }

            if (self.IsRewardReceived(chapter, level))
            {
                return "Reward_Received";
            }

            var state = self.GetLevelState(chapter, level);
            // The check uses the enum's order: any state ordered before Repeat is treated as not
            // yet cleared.
            if (state < ChallengeDungeonState.Repeat)
            {
                return "Activity_NotFinish";
            }

            return string.Empty;
        }
    }
}
