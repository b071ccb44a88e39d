/*
 * Shared battle helpers plus tests of the battle core. Team turns (slot, unit, level) tuples into
 * team JSON; Server runs a whole battle through command 8001, while Enter creates a Normal battle
 * directly and Step advances it one frame at a time so a test can inspect units between frames.
 * The helpers are internal static so BehaviourTreeTests imports them. The tests cover win and
 * loss, replay by seed, BattleHelper's check of client claims, impacts, shields, cooldowns and
 * attribute groups.
 */
using System.Collections.Generic;
using System.Linq;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class BattleTests
    {
        /// <summary>
        /// Each tuple becomes one SlotInfos entry inside {"team":{"SlotInfos":[...]}}; with no
        /// tuples the list is empty.
        /// </summary>
        internal static string Team(params (int slot, int unitId, int level)[] units)
        {
            List<string> slots = new List<string>();
            foreach ((int slot, int unitId, int level) in units)
            {
                slots.Add($"{{\"Slot\":{slot},\"UnitId\":{unitId},\"Level\":{level}}}");
            }
            return $"{{\"team\":{{\"SlotInfos\":[{string.Join(",", slots)}]}}}}";
        }

        internal static DData Server(long seed, string team, string eteam)
        {
            ETTask<DData> task = Program.Execute($"server 8001 {{\"type\":1,\"seed\":{seed},\"team\":{team},\"eteam\":{eteam}}}");
            while (!task.IsCompleted)
            {
                Game.EventSystem.Update();
            }
            return task.GetResult();
        }

        /// <summary>
        /// Calls Program.Start itself, seeds the battle and starts EnterBattle without awaiting;
        /// from then on the battle only moves when Step is called.
        /// </summary>
        internal static BaseBattleField Enter(string team, string eteam, long seed = 1)
        {
            Program.Start();
            BaseBattleField battle = BattleServerComponent.Instance.BattleMgr.CreateBattle(BattleType.Normal);
            battle.FillData(DData.FromJson($"{{\"seed\":{seed},\"team\":{team},\"eteam\":{eteam}}}"));
            battle.EnterBattle(0, true).Coroutine();
            return battle;
        }

        internal static void Step(BaseBattleField battle)
        {
            // Advances the frame timer first, then runs the frame's update against the new time.
            battle.FrameTimer.Tick();
            battle.UpdateFrame();
        }

        [Fact]
        public void Command8001RunsTheBattleToItsEndAndTheStrongerTeamWins()
        {
            Program.Start();
            string strong = Team((101, 6001, 10), (102, 6002, 10));
            string weak = Team((101, 6001, 1));

            DData win = Server(7, strong, weak);
            DData lose = Server(7, weak, strong);
            // The same seed and teams must give the same fseed and identical logDb JSON, so a
            // battle replays exactly from its seed.
            DData again = Server(7, strong, weak);

            Assert.True(win.QueryBoolean("iswin"));
            Assert.False(lose.QueryBoolean("iswin"));
            Assert.True(win.QueryData("logDb").QueryData("checkData").QueryLong("damage") > 0);
            Assert.Equal(win.QueryLong("fseed"), again.QueryLong("fseed"));
            Assert.Equal(win.QueryData("logDb").ToJson(), again.QueryData("logDb").ToJson());
            Assert.NotEqual(win.QueryLong("fseed"), Server(8, strong, weak).QueryLong("fseed"));
            // A team given as JSON null on either side fails with Battle_Error.
            Assert.Equal("Battle_Error", Server(7, "null", weak).QueryString("msg"));
            Assert.Equal("Battle_Error", Server(7, strong, "null").QueryString("msg"));
        }

        [Fact]
        public void EveryHeroFightsWithItsSkills()
        {
            Program.Start();
            foreach (UnitConfig hero in UnitConfigCategory.Instance.Values.Where(c => c.IsHero))
            {
                DData result = Server(7, Team((101, hero.Id, 1)), Team((101, 6001, 1)));
                // The hero id is the failure message, naming which hero dealt no damage.
                Assert.True(result.QueryData("logDb").QueryData("checkData").QueryLong("damage") > 0, $"{hero.Id}");
            }
        }

        private static DData Wait(ETTask<DData> task)
        {
            while (!task.IsCompleted)
            {
                Game.EventSystem.Update();
            }
            return task.GetResult();
        }

        [Fact]
        public void BattleHelperRefusesMissingTeamsAndClaimsTheServerDisproves()
        {
            Program.Start();
            Assert.Equal("Battle_Error", Wait(BattleHelper.QueryBattle(BattleType.Normal, new DData())).QueryString("msg"));

            DData server = Server(7, Team((101, 6001, 10)), Team((101, 6001, 1)));
            // Builds a client claim: outcome, client battle version cbv, server version sbv, the
            // server run's fseed and a copy of the server result as response.
            DData Claim(bool isWin, long cbv) => Wait(BattleHelper.ResponseBattle(new DData("type", (int)BattleType.Normal, "iswin", isWin,
                "fseed", server.QueryLong("fseed"), "cbv", cbv, "sbv", CommonConfig.BattleVersion, "response", server.CopyData())));

            Assert.True(Claim(true, CommonConfig.BattleVersion).IsSuccess());
            Assert.Equal("Battle_Check_Error", Claim(false, CommonConfig.BattleVersion).QueryString("msg"));
            // A wrong claim with a mismatched client version reports Battle_Check_Version, not
            // Battle_Check_Error, so the version is checked before the outcome.
            Assert.Equal("Battle_Check_Version", Claim(false, CommonConfig.BattleVersion + 1).QueryString("msg"));
        }

        [Fact]
        public void EveryImpactFiresInAMixedBattleThatEnds()
        {
            // Battle logging is on for this battle and switched off again after the loop; the CD
            // log lines are asserted afterwards.
            GlobalConstant.PrintBattleLog = true;
            BaseBattleField battle = Enter(Team((101, 6004, 5), (102, 6005, 5), (103, 6006, 5), (104, 6002, 5), (105, 6001, 5)),
                Team((101, 6001, 8), (102, 6004, 8)));
            List<SubUnit> units = battle.PlayerTeam.Units;
            // Assuming Units follows the team list, these are 6006, 6002 and 6001 in slots 103,
            // 104 and 105.
            SubUnit priest = units[2], archer = units[3], swordsman = units[4];
            List<SubUnit> revived = new List<SubUnit>();
            List<(int hp, int maxHp)> reviveHps = new List<(int hp, int maxHp)>();
            // Each mark is left by an impact: Summon and Split (summons of 100402/100502), Relive (the split slime alive again),
            // Stealth, UnlockSkill then WaitLast, ShootTarget (its waits keep the release open), StealShield, SummonLiveBuff,
            // RemoveSkillBuff; ReduceCd and ResetCd write their change to the battle log; Scene, ShakeCamera, ShootArea, RealSelect
            // and Shoot run in the same chains
            HashSet<string> seen = new HashSet<string>();
            // Two handlers on UnitAliveState: the first records marks such as 6005aliveFalse, the
            // second collects units that came back so their health is read after the step.
            battle.MsgManager.Subscribe("UnitAliveState", new System.Action<long, bool>((id, alive) => seen.Add($"{battle.GetUnit(id, true).UnitId}alive{alive}")));
            battle.MsgManager.Subscribe("UnitAliveState", new System.Action<long, bool>((id, alive) => { if (alive) revived.Add(battle.GetUnit(id, true)); }));
            // At most 1500 frames; the loop stops as soon as the battle ends.
            for (int i = 0; i < 1500 && battle.InBattle; i++)
            {
                // Taken before the step: each living unit's buffs from skill 100302 with their
                // source, so the check after the step can see a buff gone while its source still
                // lives.
                List<(SubUnit unit, long source)> buffs = battle.BattleUnit.Alives.SelectMany(u => u.BuffComponent.Buffs.Where(b => b.SkillId == 100302).Select(b => (u, b.SourceId))).ToList();
                Step(battle);
                reviveHps.AddRange(revived.Select(u => (u.Hp, u.MaxHp)));
                revived.Clear();
                foreach (SubUnit unit in battle.BattleUnit.Alives)
                {
                    seen.Add($"master{unit.UnitData.MasterSkill}");
                }
                // False cases add an empty string; it stays in the set, and the Superset check
                // below ignores such extra entries.
                seen.Add(!archer.IsDie && !archer.CanSelect ? "stealth" : "");
                seen.Add(archer.SkillComponent.MainSkill.IsRelease && !archer.SkillComponent.InSkill ? "unlockedWhileWaiting" : "");
                seen.Add(swordsman.SkillComponent.MainSkill.IsRelease ? "swordsmanMain" : "");
                seen.Add(priest.UnitData.Shield.TotalShield > 0 ? "stolenShield" : "");
                seen.Add(buffs.Count > 0 ? "liveBuff" : "");
                seen.Add(buffs.Exists(p => !p.unit.IsDie && battle.GetUnit(p.source) != null && !p.unit.BuffComponent.Buffs.Any(b => b.SourceId == p.source)) ? "buffRemovedWhileItsSourceLives" : "");
            }
            GlobalConstant.PrintBattleLog = false;

            // FixedMSTime is in milliseconds and BattleTime in seconds, hence the factor 1000: the
            // battle must be won before its time limit.
            Assert.True(battle.IsWin && battle.FrameTimer.FixedMSTime < battle.BattleTime * 1000);
            Assert.Superset(new HashSet<string> { "master100402", "master100502", "6005aliveFalse", "6005aliveTrue", "stealth", "unlockedWhileWaiting", "swordsmanMain", "stolenShield", "liveBuff", "buffRemovedWhileItsSourceLives" }, seen);
            Assert.Contains(battle.BattleInfo.Logs, l => l.Contains("减少CD"));
            Assert.Contains(battle.BattleInfo.Logs, l => l.Contains("重置CD"));
            Assert.True(priest.Stat.Cure > 0 && archer.Stat.Damage > 0 && swordsman.Stat.Damage > 0);
            // The priest (Relive, 50%) brings the slime back with half of the slime's own maximum health
            Assert.NotEmpty(reviveHps);
            // Integer half: a maxHp of 501 expects 250.
            Assert.All(reviveHps, r => Assert.Equal(r.maxHp / 2, r.hp));
        }

        [Fact]
        public void ShieldsAbsorbDamageGetStolenOnHitAndShrinkOnANegativeUpdate()
        {
            BaseBattleField battle = Enter(Team((101, 6001, 1)), Team((101, 6001, 1)));
            SubUnit unit = battle.PlayerTeam.Units[0];
            SubUnit enemy = battle.GetCampTeams(BattleCamp.Enemy)[0].Units[0];
            int hp = unit.LifeComponent.CurHp;
            // Shield is one buff template held by BuffHelper; its Id and Value are set before
            // AddBuff applies it.
            BuffData shield = SingleComponent<BuffHelper>.Instance.Shield;
            long shieldId = shield.Id = battle.IDGenerater.Get();
            shield.Value = 100;
            SingleComponent<BuffHelper>.Instance.AddBuff(shield, unit, unit);

            // 60 against a 100 shield: health untouched, 40 remains.
            unit.Damage(enemy, 60, 0);
            Assert.Equal(hp, unit.LifeComponent.CurHp);
            Assert.Equal(40, unit.UnitData.Shield.TotalRemainShield);

            // -30 lowers the total from 100 to 70; the 40 remaining is below that and stays 40.
            unit.UnitData.Shield.UpdateShields(shieldId, -30);
            Assert.Equal(70, unit.UnitData.Shield.TotalShield);
            Assert.Equal(40, unit.UnitData.Shield.TotalRemainShield);

            enemy.UnitData.Ability.AddAbility(AbilityTag.ShieldSteal, Fix64.New(0.5f));
            // With ShieldSteal 0.5 a hit of 10 leaves 30, half of it (15) moves to the attacker,
            // leaving 15 on each side.
            unit.Damage(enemy, 10, 0);
            Assert.Equal(15, unit.UnitData.Shield.TotalRemainShield);
            Assert.Equal(15, enemy.UnitData.Shield.TotalRemainShield);
            // A second hit of 5 takes 5 and moves nothing more to the attacker.
            unit.Damage(enemy, 5, 0);
            Assert.Equal(10, unit.UnitData.Shield.TotalRemainShield);
            Assert.Equal(15, enemy.UnitData.Shield.TotalRemainShield);
            // A decrease larger than the total leaves it at 0, not negative.
            unit.UnitData.Shield.UpdateShields(shieldId, -500);
            Assert.Equal(0, unit.UnitData.Shield.TotalShield);

            // With no shield left all 60 reach health.
            unit.Damage(enemy, 60, 0);
            Assert.Equal(hp - 60, unit.LifeComponent.CurHp);
        }

        [Fact]
        public void CooldownsFireOnceWhenTheirTimeHasPassed()
        {
            BaseBattleField battle = Enter(Team((101, 6001, 1)), Team((101, 6001, 1)));
            BattleCoolDownComponent coolDown = battle.GetComponent<BattleCoolDownComponent>();
            int fired = 0;
            // A 0.5 cooldown under key (1, "test") whose callback counts firings: none after two
            // ticks, one on the third, none more on the fourth.
            CoolDownInfo info = coolDown.AddCoolDownInfo(1, "test", 0.5f, i => fired++);

            battle.FrameTimer.Tick();
            battle.FrameTimer.Tick();
            Assert.Equal(0, fired);
            battle.FrameTimer.Tick();
            Assert.Equal(1, fired);
            battle.FrameTimer.Tick();
            Assert.Equal(1, fired);
            Assert.Same(info, coolDown.GetCoolDownInfo(1, "test"));

            SkillData normal = battle.PlayerTeam.Units[0].SkillComponent.NormalSkill;
            // After ResetTime(0), IsCoolDown reads false after one tick and true after six ticks
            // in all.
            normal.ResetTime(0);
            Assert.False(normal.IsCoolDown);
            battle.FrameTimer.Tick();
            Assert.False(normal.IsCoolDown);
            for (int i = 0; i < 5; i++)
            {
                battle.FrameTimer.Tick();
            }
            Assert.True(normal.IsCoolDown);
        }

        [Fact]
        public void BleedHurtReadsItsOwnAttribute()
        {
            BaseBattleField battle = Enter(Team((101, 6001, 1)), Team((101, 6001, 1)));
            UnitData unit = battle.PlayerTeam.UnitDatas[0];
            // Writes 0.5 BleedHurt into group 30; IntHurt must stay zero.
            unit.Groups.Refresh(30, "BleedHurt", Fix64.New(0.5f));

            Assert.Equal(Fix64.New(0.5f), unit.BleedHurt);
            Assert.Equal(Fix64.zero, unit.IntHurt);
        }

        [Fact]
        public void HolyItemCoreAttributesStayInTheirOwnGroup()
        {
            BaseBattleField battle = Enter("{\"team\":{\"HolyItemResonanceLv\":1,\"SlotInfos\":[{\"Slot\":101,\"UnitId\":6001,\"Level\":1}]}}", Team((101, 6001, 1)));
            UnitData unit = battle.PlayerTeam.UnitDatas[0];
            int hp = unit.Hp;
            // Refreshing again must not stack the resonance Hp: it stays in group 117 (500) and
            // none lands in group 112, whose absence counts as zero.
            unit.Refresh(false);

            Assert.Equal(hp, unit.Hp);
            Assert.Equal(Fix64.New(500), unit.Groups.GetGroup(117).GetValue("Hp"));
            Assert.Equal(Fix64.zero, unit.Groups.GetGroup(112)?.GetValue("Hp") ?? Fix64.zero);
        }
    }
}
