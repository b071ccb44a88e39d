/*
 * Runs one God Fall season for an area: a chained timer moves it through season begin, up to six
 * match/battle rounds, balance and finish. State is kept in self.Data: Profile holds the season
 * version, the current state and the sub-round counters, and Members holds each entrant's teams,
 * score, rank, streaks and chosen enemies. The season timer calls OnTimer, which passes round
 * states to RoundBegin. RoundBegin runs up to 30 sub-rounds, each calling TryMatch to pick
 * opponents and then TryBattle. TryBattle runs the fights and updates scores and the ranking
 * through CalcMemberScoreAndRank. The timer must exist before anything that reads self.Timer runs,
 * and Start or Reload builds it through CreateTimer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ETModel;

namespace ETHotfix
{
    [PlayServiceProxy(AppType.Area, PlayServiceId.AreaGodFall)]
    public class AreaGodFallServiceProxy : AreaPlayServiceProxy
    {
        /// <summary>
        /// Shared service object that owns Data, Timer and Scanner. It is set once in
        /// OnInitialized, and every other method of the proxy reads and writes state only through
        /// it.
        /// </summary>
        protected AreaGodFallService self;
        public override IPlayService Provider => self;

        protected override void OnInitialized()
        {
            // Gets the service for this Id from the area play-service component, so the data and
            // timer are reached through that one service instance.
            self = PlayServiceSystem.GetOrNewService<AreaGodFallService>(SingleComponent<AreaPlayServiceComponent>.Instance, Id);
        }

        /// <summary>
        /// Binds OnTimer again on the live timer, then checks the stored season version against the
        /// configured theme start time. The timer is rebuilt only when the version differs and the
        /// season is finished or never started.
        /// </summary>
        public override void Reload()
        {
            // If no timer exists yet, nothing is bound here; Start or ResetAsync builds one later.
            self.Timer?.SetHandler(OnTimer);

            List<ThemesConfig> themes = ThemesConfigCategory.Instance.GetThemeList(ThemesConst.GodFall);
            // Only the first theme entry is used below, so extra entries are logged and otherwise
            // ignored.
            if (themes.Count > 1)
            {
                Log.Error("当前存在多个神陨主题配置，请检查ThemePoolConfig表，ThemePoolConfig.GodFall=177");
            }

            // Profile.Version holds the StartTime of the theme that began the current season (set
            // in OnSeasonBegin), so a difference means the configuration now points at another
            // season.
            if (self.Data.Profile.Version != themes[0].StartTime)
            {
                // Switching is allowed only between seasons or before any season has begun;
                // CreateTimer then resets Version and State to 0 because they no longer match the
                // config.
                if (self.Data.Profile.State == AreaGodFallState.SeasonFinish || self.Data.Profile.Version == 0)
                {
                    CreateTimer();
                    return;
                }
                // During a running season the mismatch is only logged, and the old timer keeps
                // running unchanged.
                Log.Error($"神陨配置表错误，当前版本{self.Data.Profile.Version}，配置版本{themes[0].StartTime}，请等待赛季结束后再重载");
            }
        }

        public override void Start()
        {
            CreateTimer();
        }

        /// <summary>
        /// Loads or creates the persisted AreaGodFall record for this Id; Data must be set before
        /// Start, Reload or any command reads Profile or Members.
        /// </summary>
        public override async ETTask LoadAsync()
        {
            self.Data = await GameplayDomain.Create<AreaGodFall>(Id);
        }

        /// <summary>
        /// Disposes the timer and scanner and nulls them, so nothing fires after unload and a later
        /// CreateTimer starts from an empty slot.
        /// </summary>
        public override async ETTask UnloadAsync()
        {
            self.Timer?.Dispose();
            self.Timer = null;

            self.Scanner?.Dispose();
            self.Scanner = null;
        }

        /// <summary>
        /// Drops the ranking for the current season before the data is cleared, then builds a fresh
        /// timer. self.Timer must be non-null here because its StartTime is read first.
        /// </summary>
        public override async ETTask ResetAsync()
        {
            // The ranking id 2031 is the same one used by TryInsert and BalanceRankAsync, and the
            // timer's StartTime identifies the season.
            Drop(2031, self.Timer.StartTime);
            self.Data.Profile.Clear();
            self.Data.Members.Clear();
            CreateTimer();
        }
        /// <summary>
        /// Builds a new season timer and starts it from the persisted Version and State, so a
        /// restart continues where the last completed state left off.
        /// </summary>
        private void CreateTimer()
        {
            List<ThemesConfig> themes = ThemesConfigCategory.Instance.GetThemeList(ThemesConst.GodFall);
            if (themes.Count > 1)
            {
                Log.Error("当前存在多个神陨主题配置，请检查ThemePoolConfig表，ThemePoolConfig.GodFall=177");
            }
            // A stored version that no longer matches the configured start time is reset to 0 with
            // state 0, so the timer is started as a fresh season instead of resuming the old one.
            if (self.Data.Profile.Version != themes[0].StartTime)
            {
                self.Data.Profile.Version = 0;
                self.Data.Profile.State = 0;
            }
            // Disposes any previous timer first so that two timers never drive OnTimer at the same
            // time.
            self.Timer?.Dispose();
            self.Timer = AreaGodFallConfig.CreateTimer();
            // SetHandler returns the timer, so the handler is attached before Start can fire any
            // state.
            self.Timer.SetHandler(OnTimer).Start(self.Data.Profile.Version, self.Data.Profile.State);
        }

        /// <summary>
        /// Timer callback that dispatches on the current timer state. Profile.State is written only
        /// after the handler awaits to completion, so if a round is interrupted the stored state
        /// still names the previous completed state.
        /// </summary>
        private async ETTask OnTimer(ChainTimer timer)
        {
            int state = self.Timer.State;
            switch (state)
            {
                case AreaGodFallState.SeasonBegin:
                    await OnSeasonBegin(timer);
                    break;
                case AreaGodFallState.SeasonBalance:
                    OnSeasonBalance(timer);
                    break;
                case AreaGodFallState.SeasonFinish:
                    await OnSeasonFinish(timer);
                    break;
                // All twelve match and battle states share RoundBegin, which receives the state so
                // it can find that state's start time.
                case AreaGodFallState.Round1Match:
                case AreaGodFallState.Round1Battle:
                case AreaGodFallState.Round2Match:
                case AreaGodFallState.Round2Battle:
                case AreaGodFallState.Round3Match:
                case AreaGodFallState.Round3Battle:
                case AreaGodFallState.Round4Match:
                case AreaGodFallState.Round4Battle:
                case AreaGodFallState.Round5Match:
                case AreaGodFallState.Round5Battle:
                case AreaGodFallState.Round6Match:
                case AreaGodFallState.Round6Battle:
                    await RoundBegin(timer, state);
                    break;
            }
            // Persists the state after the handler. If a handler throws, this line is not reached
            // and the old state stays stored.
            self.Data.Profile.State = state;
        }

        /// <summary>
        /// Starts a season: clears all entrants and resets both sub-round counters to 0, so the
        /// first round begins with matching.
        /// </summary>
        private async ETTask OnSeasonBegin(ChainTimer timer)
        {
            Trace("开始新赛季");
            var data = self.Data;
            data.Members.Clear();
            data.Profile.State = timer.State;
            // The season version is the timer's start time; Reload and CreateTimer compare it with
            // the theme config to detect a season change.
            data.Profile.Version = timer.StartTime;
            data.Profile.SubRound = 0;
            data.Profile.MatchRound = 0;
        }

        /// <summary>
        /// Runs sub-rounds 1..30 of one round, spaced five minutes apart from the state's start
        /// time. SubRound and MatchRound are saved in Profile, so a restarted round resumes at the
        /// saved sub-round and does not match again a sub-round that was already matched.
        /// </summary>
        private async ETTask RoundBegin(ChainTimer timer, int state)
        {
            Trace($"开始新轮次{state}");
            // SubRound 0 means the round has not started. Only then are the counters set to 1 and
            // all member teams reloaded, so a resumed round keeps its current teams.
            if (self.Data.Profile.SubRound == 0)
            {
                self.Data.Profile.SubRound = 1;
                self.Data.Profile.MatchRound = 1;
                Trace($"轮次{state}开始匹配");
                await LoadMembersTeam();
            }

            // Base time in seconds for this state. Sub-round i ends no earlier than roundStarTime
            // + i*300, because the wait below uses that time.
            long roundStarTime = timer.GetStateTime(state);
            // Starting from the saved SubRound lets a resumed round skip the sub-rounds that
            // already finished.
            for (int i = self.Data.Profile.SubRound; i <= 30; i++)
            {
                Trace($"子轮次{i} 开始");

                // MatchRound runs one ahead of the finished matches; when it is greater than i,
                // matching for this sub-round is already done and only the battles are run again.
                if (self.Data.Profile.MatchRound <= i)
                {
                    await TryMatch();
                    self.Data.Profile.MatchRound++;
                }

                await TryBattle(i, state);

                // SubRound is advanced after the battles, so a crash during TryBattle repeats that
                // sub-round's battles on restart, and the done flags skip fights that already ran.
                self.Data.Profile.SubRound++;
                // For the one hard-coded start time combined with Round4Battle, the wait is
                // skipped and all sub-rounds run back to back.
                if (!(timer.StartTime == 1765123200 && state == AreaGodFallState.Round4Battle))
                {
                    // Example: the state starts at T and sub-round 1 finishes at T+100, so the
                    // code waits until T+300, which is 200 seconds. There is no wait after
                    // sub-round 30 or when the schedule is already late.
                    if (i < 30 && DateMgr.Game.Now < roundStarTime + i * 5 * 60)
                    {
                        // Converts seconds to milliseconds for WaitAsync.
                        await TimerComponent.Instance.WaitAsync((roundStarTime + i * 5 * 60 - DateMgr.Game.Now) * 1000);
                    }
                }
            }
            // Resetting to 0 marks the round as done, so the next round state reloads teams and
            // restarts matching.
            self.Data.Profile.SubRound = 0;
            Trace($"轮次{state} 结束");
        }

        private void OnSeasonBalance(ChainTimer timer)
        {
            Trace("开始结算");
        }

        /// <summary>
        /// Clears entrants and then ranks the season. The balance-state start time is passed as the
        /// cutoff time of the ranking.
        /// </summary>
        private async ETTask OnSeasonFinish(ChainTimer timer)
        {
            Trace("开始排行结算");
            self.Data.Members.Clear();
            var time = timer.GetStateTime(AreaGodFallState.SeasonBalance);
            await BalanceRankAsync(2031, self.Timer.StartTime, time, 0);
        }


        /// <summary>
        /// Fetches all three God Fall teams of every member at once in one MultiTask; with no
        /// members no task is created.
        /// </summary>
        public async ETTask LoadMembersTeam()
        {
            var members = self.Data.Members;
            if (members.Count > 0)
            {
                using (MultiTask task = MultiTask.Create())
                {
                    foreach (AreaGodFallMember member in members.Values)
                    {
                        task.Add(LoadMemberTeam(member, TeamType.GodFall1));
                        task.Add(LoadMemberTeam(member, TeamType.GodFall2));
                        task.Add(LoadMemberTeam(member, TeamType.GodFall3));
                    }
                    await task.Run();
                }
            }
        }

        /// <summary>
        /// Replaces the team slot for the given type only when a team comes back; on null the team
        /// from joining or from an earlier load is kept.
        /// </summary>
        public async ETTask LoadMemberTeam(AreaGodFallMember member, TeamType type)
        {
            DData data = await GetTeamAsync(member.Guid, type);
            if (data != null)
            {
                switch (type)
                {
                    case TeamType.GodFall1:
                        member.Team1 = data;
                        break;
                    case TeamType.GodFall2:
                        member.Team2 = data;
                        break;
                    case TeamType.GodFall3:
                        member.Team3 = data;
                        break;
                }
            }
        }

        /// <summary>
        /// Picks up to two opponents for each member that can match in the current state. Enemy1 is
        /// chosen first, and Enemy2 only for ranks that use more than one team. Candidates are
        /// built by score distance around the member's own position in the list, and a seeded
        /// choice picks among them. A robot is used when no candidate fits or when the rank rule
        /// below applies.
        /// </summary>
        private async ETTask TryMatch()
        {
            var members = self.Data.Members;
            // Members are refreshed before the list is read; the backward and forward scans below
            // expect earlier entries to have higher or equal scores, since they break on the first
            // entry on the wrong side.
            members.RefreshMembers(true);

            List<AreaGodFallMember> matchable = new List<AreaGodFallMember>();
            foreach (var item in members.Members)
            {
                // Only members whose join state is allowed to match in the current timer state
                // take part, either as a chooser or as a candidate.
                if (AreaGodFallState.CanMatch(self.Timer.State, item.JoinState))
                {
                    matchable.Add(item);
                }
            }

            Trace($"开始匹配{matchable.Count}个成员");


            // Index where the bottom 20% of the list begins; for example, 10 members gives 8, so
            // positions 8 and 9 count as the bottom.
            int bottomStart = (int)(matchable.Count * 0.8);
            for (int i = 0; i < matchable.Count; i++)
            {
                AreaGodFallMember member = matchable[i];
                int score = member.Score;
                // True when the current major rank is 1 and is below the previous major recorded
                // in CalcMemberScoreAndRank.
                bool droppedToTop = member.RankMajor < member.PrevRankMajor && member.RankMajor == 1;


                // Close uppers are earlier entries scoring from the member's own score up to 150
                // more, e.g. for 2000 that is 2000..2150; the scan stops at the first earlier
                // entry scoring less than the member.
                List<AreaGodFallMember> uppers = new List<AreaGodFallMember>();
                for (int j = i - 1; j >= 0; j--)
                {
                    AreaGodFallMember mb = matchable[j];
                    if (mb == member) continue;
                    if (mb.Score >= score && mb.Score <= score + 150)
                    {
                        uppers.Add(mb);
                    }
                    else if (mb.Score < score)
                    {
                        // An earlier entry below the member's score means the entries above it
                        // were already passed, so the scan ends here.
                        break;
                    }
                }


                // Close lowers are later entries scoring less than the member and no more than 150
                // below it, e.g. 1850..1999 for 2000. Equal scores count as uppers, not lowers.
                List<AreaGodFallMember> lowers = new List<AreaGodFallMember>();
                for (int j = i + 1; j < matchable.Count; j++)
                {
                    AreaGodFallMember mb = matchable[j];
                    if (mb == member) continue;
                    if (mb.Score < score && mb.Score >= score - 150)
                    {
                        lowers.Add(mb);
                    }
                    else if (mb.Score >= score)
                    {
                        // A later entry scoring at or above the member ends the forward scan.
                        break;
                    }
                }

                // With no close upper, the nearest earlier entry with a strictly higher score is
                // taken, however far away it is.
                if (uppers.Count == 0)
                {
                    for (int j = i - 1; j >= 0; j--)
                    {
                        AreaGodFallMember mb = matchable[j];
                        if (mb == member) continue;
                        if (mb.Score > score)
                        {
                            uppers.Add(mb);
                            break;
                        }
                    }
                }

                // With no close lower, the nearest lower-scoring later entries are taken: two when
                // there is no upper at all, otherwise one.
                if (lowers.Count == 0)
                {
                    int needed = uppers.Count == 0 ? 2 : 1;
                    for (int j = i + 1; j < matchable.Count; j++)
                    {
                        AreaGodFallMember mb = matchable[j];
                        if (mb == member) continue;

                        if (mb.Score < score)
                        {
                            lowers.Add(mb);
                            needed--;
                            if (needed <= 0)
                                break;
                        }
                    }

                }


                // Widens the upper pool to at most three entries, adding ones 151..600 points
                // above. The Guid check keeps an entry already picked by the fallback from being
                // added twice.
                if (uppers.Count < 3)
                {
                    for (int j = i - 1; j >= 0 && uppers.Count < 3; j--)
                    {
                        AreaGodFallMember mb = matchable[j];
                        if (mb == member) continue;
                        if (mb.Score > score + 150 && mb.Score <= score + 600)
                        {
                            bool exist = false;
                            for (int k = 0; k < uppers.Count; k++)
                            {
                                if (uppers[k].Guid == mb.Guid)
                                {
                                    exist = true;
                                    break;
                                }
                            }
                            if (!exist)
                            {
                                uppers.Add(mb);
                            }
                        }
                    }
                }

                // Same widening for lowers, adding entries 151..600 points below until there are
                // three.
                if (lowers.Count < 3)
                {
                    for (int j = i + 1; j < matchable.Count && lowers.Count < 3; j++)
                    {
                        AreaGodFallMember mb = matchable[j];
                        if (mb == member) continue;
                        if (mb.Score < score - 150 && mb.Score >= score - 600)
                        {
                            bool exist = false;
                            for (int k = 0; k < lowers.Count; k++)
                            {
                                if (lowers[k].Guid == mb.Guid)
                                {
                                    exist = true;
                                    break;
                                }
                            }
                            if (!exist)
                            {
                                lowers.Add(mb);
                            }
                        }
                    }
                }

                // 分两个阶段匹配1、匹配1个对手 2、匹配2个对手
                if (!member.Enemy1.ContainsKey("guid"))
                {
                    // Equal weights give an even chance to try the upper pool first.
                    int upperWeight = 1;
                    int lowerWeight = 1;
                    bool pickUpper = RandomX.I.Next(upperWeight + lowerWeight) < upperWeight;
                    // Three or more wins or losses in a row switch the choice to the streak weight
                    // tables below.
                    bool onStreak = member.WinStreak >= 3 || member.LoseStreak >= 3;

                    // The upper pool is used when it was picked and is not empty, or when the
                    // lower pool is empty; otherwise the lower pool is used.
                    var pool = (pickUpper && uppers.Count > 0 || lowers.Count == 0) ? uppers : lowers;

                    // A rank-1 member who lost the last fight gets a robot when in the bottom 20%
                    // of the list or after dropping to rank 1.
                    bool useRobot = member.RankMajor == 1 && (i >= bottomStart || droppedToTop) && member.LoseStreak >= 1;
                    if ((pool.Count == 0 || useRobot))
                    {
                        // mteam is the member's own team index: 1 for ranks marked as one-team
                        // ranks, otherwise 2. A robot opponent always gets eteam 1.
                        member.Enemy1.SetInt("mteam", GodFallRankConfigCategory.Instance.IsMajorOneTeam(member.RankMajor) ? 1 : 2);
                        member.Enemy1.SetString("guid", "robot");
                        member.Enemy1.SetInt("eteam", 1);
                        // Assigning the same object back runs the property setter after the
                        // in-place edits.
                        member.Enemy1 = member.Enemy1;
                    }
                    else
                    {
                        int index = 0;

                        // On a streak, or with only one candidate, the pool is chosen again using
                        // config weights and then a uniform index is taken from it.
                        if (onStreak || pool.Count == 1)
                        {
                            // The win table is used whenever WinStreak is above 0, otherwise the
                            // lose table with the current LoseStreak. cfg[0] is the lower weight
                            // and cfg[1] the upper weight, e.g. {3,1} gives the upper pool a 1 in
                            // 4 chance.
                            int[] cfg = member.WinStreak > 0 ? GodFallStreakConfigCategory.Instance.GetWinWeight(member.WinStreak) : GodFallStreakConfigCategory.Instance.GetLoseWeight(member.LoseStreak);
                            lowerWeight = cfg[0];
                            upperWeight = cfg[1];
                            pool = (RandomX.I.Next(upperWeight + lowerWeight) < upperWeight && uppers.Count > 0 || lowers.Count == 0) ? uppers : lowers;
                            index = RandomX.I.Next(pool.Count);
                        }
                        else if (RandomX.I.Next(100) < 60)
                        {
                            // 60% of the time the index comes from the first half of the pool. For
                            // a pool of 5, Next(0,2) gives index 0 or 1.
                            index = RandomX.I.Next(0, pool.Count / 2);
                        }
                        else
                        {
                            // Otherwise the index comes from the back part of the pool. For 5
                            // candidates this is Next(3,5), so index 3 or 4 and never 2. For 2
                            // candidates it is Next(1,2), so index 1.
                            index = RandomX.I.Next(Math.Min(pool.Count / 2 + 1, pool.Count - 1), pool.Count);
                        }

                        AreaGodFallMember mb = pool[index];
                        member.Enemy1.SetInt("mteam", GodFallRankConfigCategory.Instance.IsMajorOneTeam(member.RankMajor) ? 1 : 2);
                        member.Enemy1.SetString("guid", mb.Guid);
                        // eteam is the opponent's team index: 1 for one-team ranks, otherwise 2 or
                        // 3, since Next(2,4) excludes 4.
                        member.Enemy1.SetInt("eteam", GodFallRankConfigCategory.Instance.IsMajorOneTeam(member.RankMajor) ? 1 : RandomX.I.Next(2, 4));
                        member.Enemy1 = member.Enemy1;

                    }
                }

                // Second enemy is only chosen for ranks that are not one-team ranks and only when
                // none is set yet.
                if (!member.Enemy2.ContainsKey("guid") && !GodFallRankConfigCategory.Instance.IsMajorOneTeam(member.RankMajor))
                {
                    // The first enemy is removed from both pools so the second opponent is a
                    // different member; a robot guid matches no one.
                    uppers.RemoveAll(c => c.Guid == member.Enemy1.QueryString("guid", null));
                    lowers.RemoveAll(c => c.Guid == member.Enemy1.QueryString("guid", null));

                    int upperWeight = 1;
                    int lowerWeight = 1;
                    bool pickUpper = RandomX.I.Next(upperWeight + lowerWeight) < upperWeight;
                    bool onStreak = member.WinStreak >= 3 || member.LoseStreak >= 3;

                    var pool = (pickUpper && uppers.Count > 0 || lowers.Count == 0) ? uppers : lowers;

                    bool useRobot = member.RankMajor == 1 && (i >= bottomStart || droppedToTop) && member.LoseStreak >= 1;
                    if ((pool.Count == 0 || useRobot))
                    {
                        // Second fights always use the member's team 3, against robot team 3 when
                        // no candidate fits.
                        member.Enemy2.SetInt("mteam", 3);
                        member.Enemy2.SetString("guid", "robot");
                        member.Enemy2.SetInt("eteam", 3);
                        member.Enemy2 = member.Enemy2;

                    }
                    else
                    {
                        int index = 0;
                        if (onStreak || pool.Count == 1)
                        {
                            int[] cfg = member.WinStreak > 0 ? GodFallStreakConfigCategory.Instance.GetWinWeight(member.WinStreak) : GodFallStreakConfigCategory.Instance.GetLoseWeight(member.LoseStreak);
                            lowerWeight = cfg[0];
                            upperWeight = cfg[1];
                            pool = (RandomX.I.Next(upperWeight + lowerWeight) < upperWeight && uppers.Count > 0 || lowers.Count == 0) ? uppers : lowers;
                            index = RandomX.I.Next(pool.Count);
                        }
                        else if (RandomX.I.Next(100) < 60)
                        {
                            index = RandomX.I.Next(0, pool.Count / 2);
                        }
                        else
                        {
                            index = RandomX.I.Next(Math.Min(pool.Count / 2 + 1, pool.Count - 1), pool.Count);
                        }
                        AreaGodFallMember mb = pool[index];
                        member.Enemy2.SetInt("mteam", 3);
                        member.Enemy2.SetString("guid", mb.Guid);
                        // This branch is reached only for ranks that are not one-team ranks, so
                        // eteam here is always 2 or 3.
                        member.Enemy2.SetInt("eteam", GodFallRankConfigCategory.Instance.IsMajorOneTeam(member.RankMajor) ? 1 : RandomX.I.Next(2, 4));
                        member.Enemy2 = member.Enemy2;

                    }
                }
            }
        }

        /// <summary>
        /// Runs the pending fights of every member in batches of 30, with the fights of one batch
        /// running in parallel. Each member fights Enemy1 and then Enemy2, and each enemy is marked
        /// done so that a repeated sub-round skips finished fights.
        /// </summary>
        private async ETTask TryBattle(int round, int state)
        {
            AreaGodFallMemberContainer members = self.Data.Members;
            // Copies the member list, so changes to the container while fights are awaited do not
            // affect this loop.
            List<AreaGodFallMember> memberList = new List<AreaGodFallMember>(members.Members);

            // Example: 70 members run as batches of 30, 30 and 10, and each batch is awaited
            // before the next starts.
            int each = 30;
            for (int i = 0; i < memberList.Count; i += each)
            {
                using (MultiTask task = MultiTask.Create())
                {
                    int end = Math.Min(i + each, memberList.Count);
                    for (int j = i; j < end; j++)
                    {
                        AreaGodFallMember ma = memberList[j];
                        // One fight: it gets a result, updates score and rank, builds and stores
                        // the battle record, pushes a summary to the member, logs it and marks the
                        // enemy slot done.
                        async ETTask Fight(AreaGodFallMember ma, string guid, int mteam, int eteam)
                        {
                            DData data;
                            bool isRobot = guid == "robot";
                            AreaGodFallMember mb;
                            if (isRobot)
                            {
                                mb = null;
                                // Robot opponents are built from the member's guid and own team
                                // index, so the same member and team index always face the same
                                // robot.
                                data = await TryStartBattle(IdGenerater.GenerateId(), GetTeamByIndex(ma, mteam), GetRandomRobot(ma.Guid, mteam));
                            }
                            else
                            {
                                // An opponent who is no longer in the container is skipped without
                                // marking the slot done.
                                mb = members.GetMember(guid);
                                if (ma == null || mb == null)
                                    return;
                                data = await TryStartBattle(IdGenerater.GenerateId(), GetTeamByIndex(ma, mteam), GetTeamByIndex(mb, eteam));
                            }

                            // A missing "iswin" counts as a loss.
                            bool iswin = data.QueryBoolean("iswin", false);

                            // 计算积分排名
                            var change = CalcMemberScoreAndRank(ma, mb, iswin, isRobot);

                            // 发作战记录
                            AreaGodFallBattle battle = new AreaGodFallBattle();
                            // Profile lookup by the opponent guid; for robots this is the literal
                            // "robot", and the null checks below allow a missing profile.
                            var figure = await Api.Figure.GetAsync(guid);

                            battle.Attacker = ma.Guid;
                            battle.AtkName = string.Empty;
                            battle.AtkPower = GetTeamByIndex(ma, mteam)?.QueryLong("Power") ?? 0;
                            battle.Defender = mb?.Guid ?? string.Empty;
                            battle.DefName = figure?.QueryString("n", null) ?? string.Empty;
                            // Robots have no member record, so DefPower stays at its default.
                            if (!isRobot)
                            {
                                battle.DefPower = GetTeamByIndex(mb,eteam)?.QueryLong("Power") ?? 0;
                            }
                            battle.IsWin = iswin;
                            var result = BattleResult.GetGodFallBattleResult(battle, 0);
                            data.Set("GodFall", result);

                            // change is the score difference after clamping, so it is negative on
                            // a loss.
                            SendBattleSimpleResult(state, ma.Guid, round, mteam, iswin, ma.Score, change, mb?.Guid ?? string.Empty);
                            LogRecord("p22", battle.Attacker, battle.DefName, state, DateMgr.Game.Now, battle.IsWin, battle.Defender, data, isRobot, ma.Score, change, figure?.QueryInt("ic") ?? 0, figure?.QueryInt("hf") ?? 0, round, mteam, figure?.QueryInt("dist") ?? 0);
                            // mteam 1 or 2 can only come from Enemy1 and mteam 3 only from Enemy2,
                            // so the team index tells which slot to mark done.
                            if (mteam == 1 || mteam == 2)
                            {
                                ma.Enemy1.SetBoolean("done", true);
                                ma.Enemy1 = ma.Enemy1;
                            }
                            else if (mteam == 3)
                            {
                                ma.Enemy2.SetBoolean("done", true);
                                ma.Enemy2 = ma.Enemy2;
                            }
                        }

                        // Runs a member's pending fights one after another, so the score and
                        // streaks from the first fight are in place before the second.
                        async ETTask Task(AreaGodFallMember member)
                        {
                            // A slot is pending when an enemy guid is set and it is not yet marked
                            // done.
                            bool first = member.Enemy1.ContainsKey("guid") && !member.Enemy1.QueryBoolean("done", false);
                            bool second = member.Enemy2.ContainsKey("guid") && !member.Enemy2.QueryBoolean("done", false);
                            if (first || second)
                            {
                                if (first)
                                {
                                    DData data = member.Enemy1;
                                    await Fight(member, data.QueryString("guid", null), data.QueryInt("mteam"), data.QueryInt("eteam"));
                                }
                                if (second)
                                {
                                    DData data = member.Enemy2;
                                    await Fight(member, data.QueryString("guid", null), data.QueryInt("mteam"), data.QueryInt("eteam"));
                                }
                            }
                        }

                        task.Add(Task(ma));
                    }
                    // Waits for the whole batch, so at most 30 members fight at the same time.
                    await task.Run();
                }
            }
        }

        /// <summary>
        /// Builds a robot team wrapped as {"team": ...}, the same shape read by ComparePower. The
        /// random source is seeded from the member's UID plus the team index, so every call with
        /// the same inputs gives the same shape, parts and units.
        /// </summary>
        public DData GetRandomRobot(string guid, int teamType)
        {
            DData team = new DData();

            int lvRobot = 80;
            int lvCharger = 255;
            int lvGuard = 255;
            int qualityGuardRobot = 5;
            int qualityCharger = 5;

            List<DData> slotInfos = new List<DData>();
            var uid = RadixHelper.UID(guid);
            // The seeded random is disposed when the block ends, after all picks are made.
            using (RandomX rand = RandomX.Get(uid + teamType))
            {
                // 取得机器人数据
                slotInfos.Add(new DData { { "Slot", 10000 }, { "UnitId", 90001 }, { "Level", lvRobot } });
                // Shape and the panel, armor and turret parts are each drawn by index from their
                // config arrays.
                team.Add("Shape", CommonConfig.RobotShape[rand.Next(CommonConfig.RobotShape.Length)]);
                slotInfos.Add(SingleComponent<SlotHelper>.Instance.BuildSlot((int)RobotSlot.Panel, CommonConfig.RobotArmy[rand.Next(CommonConfig.RobotArmy.Length)], lvRobot, 2));
                slotInfos.Add(SingleComponent<SlotHelper>.Instance.BuildSlot((int)RobotSlot.Armor, CommonConfig.RobotArmor[rand.Next(CommonConfig.RobotArmor.Length)], lvRobot, 2));
                slotInfos.Add(SingleComponent<SlotHelper>.Instance.BuildSlot((int)RobotSlot.Flower, CommonConfig.RobotTurret[rand.Next(CommonConfig.RobotTurret.Length)], lvRobot, 2));

                // 普通机器人
                List<int> unitIds = new List<int>();
                unitIds = UnitConfigCategory.Instance.GetUnitIdList(UnitType.Guard, Quality.Orange, true);
                // Robot-disabled units are removed by iterating backwards, so RemoveAt does not
                // shift entries that have not been checked yet.
                for (int i = unitIds.Count - 1; i >= 0; i--)
                {
                    if (UnitConfigCategory.Instance.GetRobotDisable(unitIds[i]))
                    {
                        unitIds.RemoveAt(i);
                    }
                }

                // Draws six indices into the remaining guard list, and the i-th pick goes into the
                // i-th guard slot.
                int[] guardPicks = rand.SelectNFromM(unitIds.Count, 6);

                for (int i = 0; i < guardPicks.Length; i++)
                {
                    int level = lvGuard;
                    int quality = qualityGuardRobot;

                    slotInfos.Add(new DData { { "Slot", GlobalConstant.GuardRoboteSlot[i] }, { "UnitId", unitIds[guardPicks[i]] }, { "Level" , level }, { "Quality", quality }, { "HolyItemLv", 0 } });
                }

                // The list is reused for chargers, of which only one is picked.
                unitIds.Clear();
                // 非普通机器人
                unitIds = UnitConfigCategory.Instance.GetUnitIdList(UnitType.Charger, Quality.Orange, true);
                for (int i = unitIds.Count - 1; i >= 0; i--)
                {
                    if (UnitConfigCategory.Instance.GetRobotDisable(unitIds[i]))
                    {
                        unitIds.RemoveAt(i);
                    }
                }
                int[] chargerPicks = rand.SelectNFromM(unitIds.Count, 1);
                for (int i = 0; i < chargerPicks.Length; i++)
                {
                    int level = lvCharger;
                    int quality = qualityCharger;

                    slotInfos.Add(new DData { { "Slot", GlobalConstant.ChargerRoboteSlot[i] }, { "UnitId", unitIds[chargerPicks[i]] }, { "Level", level }, { "Quality" , quality }, { "HolyItemLv", 0 } });
                }

                // 头像
                team.Add("Icon", 30001);
            }

            // TeamType and SlotInfos are added outside the using block; they need no random
            // values.
            team.Add("TeamType", TeamType.RoboteTest);
            team.Add("SlotInfos", slotInfos);


            return new DData("team", team);
        }

        /// <summary>
        /// Pushes a short battle result to the member under short keys: local time, state,
        /// sub-round, team index, win, new score, change and enemy guid, where the enemy is empty
        /// for robots.
        /// </summary>
        private void SendBattleSimpleResult(int state, string guid, int round, int teamIndex, bool isWin, int score, int change, string enemy)
        {
            DData user = new DData();
            user.Set("t", DateMgr.Local.Now);
            user.Set("state", state);
            user.Set("r", round);
            user.Set("i", teamIndex);
            user.Set("w", isWin);
            user.Set("s", score);
            user.Set("c", change);
            user.Set("e", enemy);
            Push(guid, "GodFallBattleResult", user);
        }

        /// <summary>
        /// Maps team index 1..3 to the member's stored team; any other index gives null, which
        /// ComparePower treats as a missing team.
        /// </summary>
        private DData GetTeamByIndex(AreaGodFallMember member, int teamIndex)
        {
            switch (teamIndex)
            {
                case 1:
                    return member.Team1;
                case 2:
                    return member.Team2;
                case 3:
                    return member.Team3;
                default:
                    return null;
            }
        }

        private async ETTask<DData> TryStartBattle(long seed, DData teamA, DData teamB)
        {
            return await StartBattle(seed, teamA, teamB);
        }

        /// <summary>
        /// Asks the battle service up to two times. On two failed replies or any exception it falls
        /// back to comparing power, so a result is always returned.
        /// </summary>
        private async ETTask<DData> StartBattle(long seed, DData teamA, DData teamB)
        {
            int retry = 2;
            try
            {
                while (retry > 0)
                {
                    var args = new DData("seed", seed, "team", teamA, "eteam", teamB);
                    var data = await BattleHelper.QueryBattle(BattleType.GodFall, args);
                    // A null reply or an error code uses one retry; the second failure logs and
                    // stops.
                    if (data == null || !ErrType.IsSuccess(data))
                    {
                        if (--retry <= 0)
                        {
                            Log.Error(data == null ? $"[GodFall]战斗错误，无返回 : {args}" : $"{data}");
                            // The fallback result only contains "iswin", which is all Fight reads
                            // to score the battle.
                            return ComparePower(teamA, teamB);
                        }
                        continue;
                    }
                    else
                        return data.QueryData("logDb");
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return ComparePower(teamA, teamB);
        }

        // 根据战力来对战
        private DData ComparePower(DData teamA, DData teamB)
        {
            // A missing defender is a win and a missing attacker a loss; when both are missing the
            // defender check comes first, so it is a win.
            if (teamB == null)
                return new DData("iswin", true);
            if (teamA == null)
                return new DData("iswin", false);

            // Power is read from the inner "team" object of each wrapper.
            long? a = teamA.QueryData("team")?.QueryLong("Power", 0);
            long? b = teamB.QueryData("team")?.QueryLong("Power", 0);
            // Ties go to the attacker. If either team lacks an inner "team" object, the lifted >=
            // comparison is false, so the result is a loss.
            return new DData("iswin", a >= b);
        }

        /// <summary>
        /// Updates the attacker's score, streaks and rank from one result, records the score in
        /// ranking 2031 and returns the actual score change. The defender's score is never changed
        /// here.
        /// </summary>
        private int CalcMemberScoreAndRank(AreaGodFallMember ma, AreaGodFallMember mb, bool isWin, bool isRobot)
        {
            int before = ma.Score;

            // Against a robot or a missing opponent the member's own score is used, so the
            // difference term is 0.
            int opponent = mb == null | isRobot ? ma.Score : mb.Score;
            if (isWin)
            {
                int change;
                // Below 4900 the gains and losses are larger; from 4900 up they are smaller.
                if (before < 4900)
                {
                    // Beating a stronger opponent gives more: 2000 vs 2100 gives ceil(-2) = -2, so
                    // the gain is 42. The gain is kept within 5..60, and a robot win gives exactly
                    // 40.
                    change = 40 - (int)Math.Ceiling((before - opponent) / 50f);
                    change = Math.Max(5, change);
                    change = Math.Min(60, change);
                }
                else
                {
                    change = 20 - (int)Math.Ceiling((before - opponent) / 50f);
                    change = Math.Max(5, change);
                    change = Math.Min(40, change);
                }
                ma.Score += change;

                ma.WinStreak++;
                ma.LoseStreak = 0;
            }
            else
            {
                int change;
                if (before < 4900)
                {
                    // Losing to a weaker opponent costs more: 2000 vs 2100 gives ceil(-1) = -1, so
                    // the loss is 9. The loss is kept within 5..40, and a robot loss costs 10; at
                    // 4900 or more the loss is 7 plus the same term, kept within 3..40.
                    change = 10 + (int)Math.Ceiling((before - opponent) / 100f);
                    change = Math.Max(5, change);
                    change = Math.Min(40, change);
                }
                else
                {
                    change = 7 + (int)Math.Ceiling((before - opponent) / 100f);
                    change = Math.Max(3, change);
                    change = Math.Min(40, change);
                }
                ma.Score -= change;
                // Scores never go below 1000, the score a new member starts with. For example,
                // 1005 losing 9 ends at 1000, so the change returned is -5.
                if (ma.Score < 1000)
                {
                    ma.Score = 1000;
                }

                ma.LoseStreak++;
                ma.WinStreak = 0;
            }

            GodFallRankConfig config = GodFallRankConfigCategory.Instance.GetConfig(ma.Score);
            int rankMajor = config?.RankMajor ?? 0;
            int rankMinor = config?.RankMinor ?? 0;

            // PrevRankMajor is updated only when the new major number is greater than the current
            // one, so it keeps the value from before that rise. TryMatch reads it to detect a drop
            // back to major 1.
            if (rankMajor > ma.RankMajor)
            {
                ma.PrevRankMajor = ma.RankMajor;
            }
            ma.RankMajor = rankMajor;
            ma.RankMinor = rankMinor;

            // Every fight updates the season ranking with the new score under the current timer's
            // start time.
            TryInsert(2031, ma.Guid, ma.Score, self.Timer.StartTime, 0);

            return ma.Score - before;
        }

        // 是否是活动进行中
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool InSeason()
        {
            // Depends on self.Timer being set.
            return AreaGodFallState.InSeason(self.Timer.State);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void Trace(string message)
        {
            // Prefixes each trace with the service Id and the timer's start-time text.
            Log.Event($"[AreaGodFall|{Id}({self.Timer.StartTimeDesc})] {message}");
        }

        #region APlayerProxy

        // 参与挑战
        [ServerCommand(10201)]
        public async ETTask<DData> G2AS_AREA_GODFALL_JOIN(DData args)
        {
            // 判断主题是否开启
            if (!InSeason())
            {
                return ResponseUtil.CommonError("CastleTrainCamp_DontInSeason");
            }

            // The caller's numeric id is converted to the string UID that is used as the member
            // key everywhere else.
            string guid = RadixHelper.UID(args.QueryLong("me"));
            DData p1 = args.QueryData("p1");
            DData p2 = args.QueryData("p2");
            DData p3 = args.QueryData("p3");


            AreaGodFallMemberContainer members = self.Data.Members;
            AreaGodFallMember member = members.GetMember(guid);
            // A member who has already joined gets their join state back; the submitted teams are
            // ignored and the stored teams stay as they were.
            if (member != null)
            {
                return new DData("state", member.JoinState);
            }

            // A new member stores the three submitted teams directly; LoadMembersTeam may replace
            // them when a round starts.
            member = Join(members, guid);
            member.Team1 = p1;
            member.Team2 = p2;
            member.Team3 = p3;
            return new DData("state", member.JoinState, "score", member.Score);
        }

        /// <summary>
        /// Creates a member with score 1000 and a join state derived from the current timer state,
        /// and sets its rank from that score.
        /// </summary>
        private AreaGodFallMember Join(AreaGodFallMemberContainer members, string guid)
        {
            AreaGodFallMember member = members.NewMember(guid, AreaGodFallState.GetJoinState(self.Timer.State), 1000);
            GodFallRankConfig config = GodFallRankConfigCategory.Instance.GetConfig(member.Score);
            member.RankMajor = config?.RankMajor ?? 0;
            member.RankMinor = config?.RankMinor ?? 0;
            // Previous major equals the current one at join, so droppedToTop in TryMatch is false
            // until the rank changes.
            member.PrevRankMajor = member.RankMajor;
            return member;
        }
        #endregion

    }
}
