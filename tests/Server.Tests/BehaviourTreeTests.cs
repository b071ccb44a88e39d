/*
 * Tests of the behaviour tree that drives the Berserker's (unit 6007) skill 100701. WithTree
 * snapshots every public field of that shared skill config, optionally registers a JSON tree as
 * TestTree and points the skill at it, applies the setup, runs the body and writes the saved
 * fields back in finally, so config changes do not leak into other tests. Inside it, Battle starts
 * a fight and Release steps frames until the skill has fired a given number of times; trees use
 * single-quoted JSON, which JToken.Parse accepts.
 */
using System;
using System.Linq;
using System.Reflection;
using ETHotfix;
using ETModel;
using Newtonsoft.Json.Linq;
using static Server.Tests.BattleTests;

namespace Server.Tests
{
    public class BehaviourTreeTests
    {
        private const int RageSkill = 100701;

        /// <summary>
        /// Runs the Berserker's skill 100701 with the tree given (null: its Rage tree from config/Behaviour)
        /// </summary>
        private static T WithTree<T>(string root, Func<T> run, Action<UnitSkillConfig> setup = null)
        {
            Program.Start();
            UnitSkillConfig config = UnitSkillConfigCategory.Instance.Get(RageSkill);
            // GetFields returns public instance fields only; the restore puts saved values back,
            // so an object held in a field but changed inside would not be reverted.
            FieldInfo[] fields = typeof(UnitSkillConfig).GetFields();
            object[] saved = fields.Select(f => f.GetValue(config)).ToArray();
            if (root != null)
            {
                SingleComponent<BehaviourComponent>.Instance.Add(new NPBehaveData { Id = "TestTree", args = new BehaveInfo(), Root = JToken.Parse(root) });
                config.BehaviorId = "TestTree";
            }
            // Setup runs after the tree id is set, so it can override BehaviorId too, as the
            // NoWaitImpacts test does.
            setup?.Invoke(config);
            try
            {
                return run();
            }
            finally
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    fields[i].SetValue(config, saved[i]);
                }
            }
        }

        /// <summary>
        /// A battle of the Berserker (level 6) against eteam, entered in the running program
        /// </summary>
        private static BaseBattleField Battle(string eteam)
        {
            // Does not call Program.Start; it relies on WithTree having started the program.
            // Berserker at level 6 in slot 101, seed 1.
            BaseBattleField battle = BattleServerComponent.Instance.BattleMgr.CreateBattle(BattleType.Normal);
            battle.FillData(DData.FromJson($"{{\"seed\":1,\"team\":{Team((101, 6007, 6))},\"eteam\":{eteam}}}"));
            battle.EnterBattle(0, true).Coroutine();
            return battle;
        }

        private static SubUnit Berserker(BaseBattleField battle) => battle.PlayerTeam.Units[0];

        /// <summary>
        /// Units of the first enemy team only.
        /// </summary>
        private static SubUnit[] Enemies(BaseBattleField battle) => battle.GetCampTeams(BattleCamp.Enemy)[0].Units.ToArray();

        /// <summary>
        /// Steps until the tree skill has been released count more times
        /// </summary>
        private static void Release(BaseBattleField battle, int count)
        {
            SkillData skill = Berserker(battle).SkillComponent.GetSkillData(RageSkill);
            // NormalCount serves as the release counter; the loop gives up after 200 frames and
            // the assert then fails instead of hanging.
            int released = skill.NormalCount + count;
            for (int i = 0; i < 200 && skill.NormalCount < released; i++)
            {
                Step(battle);
            }
            Assert.Equal(released, skill.NormalCount);
        }

        [Fact]
        public void TheRageTreeTurnsALostBattleIntoAWin()
        {
            string team = Team((101, 6007, 6)), eteam = Team((101, 6001, 5));
            DData withTree = WithTree(null, () => BattleTests.Server(7, team, eteam));
            UnitSkillConfig config = UnitSkillConfigCategory.Instance.Get(RageSkill);
            // Runs without the tree by clearing BehaviorId, then sets it back by hand to "Rage"
            // since this run is outside WithTree.
            config.BehaviorId = null;
            DData withoutTree = BattleTests.Server(7, team, eteam);
            config.BehaviorId = "Rage";

            Assert.True(withTree.QueryBoolean("iswin"));
            Assert.False(withoutTree.QueryBoolean("iswin"));
            Assert.True(withTree.QueryData("checkData").QueryLong("damage") > withoutTree.QueryData("checkData").QueryLong("damage"));
        }

        [Fact]
        public void TheHpConditionPicksTheFeatureBelowHalfAndTheBuffAtHalfOrMore()
        {
            (Fix64 atn, bool buffed) Run(int hpPercent) => WithTree(null, () =>
            {
                BaseBattleField battle = Battle(Team((101, 6001, 5)));
                SubUnit unit = Berserker(battle);
                // Integer percent of max health: at 40, below half, the release gives +60 Atn and
                // no buff 1007011; at 50 and 100 it gives the buff and no Atn.
                unit.LifeComponent.FixHp(unit.MaxHp * hpPercent / 100);
                Fix64 before = unit.UnitData.UnitAttr.Get("Atn");
                Release(battle, 1);
                return (unit.UnitData.UnitAttr.Get("Atn") - before, unit.BuffComponent.GetBuff(1007011) != null);
            });

            Assert.Equal((Fix64.New(60), false), Run(40));
            Assert.Equal((Fix64.zero, true), Run(50));
            Assert.Equal((Fix64.zero, true), Run(100));
        }

        [Fact]
        public void FeaturesStopAtTheirUpperBuffsStackUpToTheirMaxCountAndTheSkillEndsAfterItsEffectTimes()
        {
            WithTree(null, () =>
            {
                BaseBattleField battle = Battle(Team((101, 6006, 5)));
                SubUnit unit = Berserker(battle);
                Fix64 damage = unit.UnitData.UnitAttr.Get("Damage");
                // Four releases: buff 1007011 stacks only to 3, one buff of config 2 exists,
                // Damage rose by 0.3 three times, and the skill hit its release limit, so 50 more
                // frames add no release.
                Release(battle, 4);
                BuffData buff = unit.BuffComponent.GetBuff(1007011);
                Assert.Equal(3, buff.RefCounter.RefCount);
                Assert.Single(unit.BuffComponent.Buffs, b => b.Config.Id == 2);
                Assert.Equal(Fix64.New(0.3f) * 3, unit.UnitData.UnitAttr.Get("Damage") - damage);
                Assert.True(unit.BattleData.IsSkillMaxLimit(RageSkill));
                int count = unit.SkillComponent.GetSkillData(RageSkill).NormalCount;
                for (int i = 0; i < 50; i++)
                {
                    Step(battle);
                }
                Assert.Equal(count, unit.SkillComponent.GetSkillData(RageSkill).NormalCount);
                return 0;
            });

            // Each release adds 60 Atn but Upper caps the total gain at 100, so three releases
            // give 100 rather than 180.
            string capped = "{'Sequence':[{'NPGetSkillTarget':{'SkillSite':5}},{'NPFeature':{'Target':0,'DataList':[{'Key':'Atn','Value':60,'Upper':100}]}}]}";
            WithTree(capped, () =>
            {
                BaseBattleField battle = Battle(Team((101, 6001, 5)));
                Fix64 before = Berserker(battle).UnitData.UnitAttr.Get("Atn");
                Release(battle, 3);
                Assert.Equal(Fix64.New(100), Berserker(battle).UnitData.UnitAttr.Get("Atn") - before);
                return 0;
            });
        }

        [Fact]
        public void TheTreeValueSetFromTheTargetCountPicksTheBranch()
        {
            // MultiTargetsNum adds the target count to TreeValue; two or more enemies take the
            // branch with buff instance 11, one enemy falls through to 12.
            string tree = "{'Sequence':[{'NPGetSkillTarget':{'SkillSite':3,'IsEnemy':true}},"
                + "{'NPSetValue':{'Key':'TreeValue','IntValue':1,'IsAdd':true,'ValueType':'MultiTargetsNum'}},"
                + "{'Selector':[{'Sequence':[{'NPCondTreeValue':{'Key':'TreeValue','Operator':'GreaterEqual','IntValue':2}},{'NPBuff':{'Id':11,'BuffId':2,'Value':0.1}}]},"
                + "{'NPBuff':{'Id':12,'BuffId':2,'Value':0.1}}]}]}";
            long[] Buffs(string eteam) => WithTree(tree, () =>
            {
                BaseBattleField battle = Battle(eteam);
                Release(battle, 1);
                // Distinct buff ids over every enemy.
                return Enemies(battle).SelectMany(u => u.BuffComponent.Buffs.Select(b => b.Id)).Distinct().ToArray();
            });

            Assert.Equal(new long[] { 12 }, Buffs(Team((101, 6001, 5))));
            Assert.Equal(new long[] { 11 }, Buffs(Team((101, 6001, 5), (102, 6001, 5))));
        }

        [Fact]
        public void TargetPickTakesTheEnemyWithTheLowestHp()
        {
            string tree = "{'Sequence':[{'NPGetSkillTarget':{'SkillSite':3,'IsEnemy':true,'SkillAI':3,'SkillCount':1}},{'NPBuff':{'Id':21,'BuffId':2,'Value':0.1}}]}";
            int Picked(int hurt) => WithTree(tree, () =>
            {
                BaseBattleField battle = Battle(Team((101, 6001, 5), (102, 6002, 5), (103, 6001, 5)));
                SubUnit[] enemies = Enemies(battle);
                // Halving one enemy's health makes it the lowest whatever its unit; SkillAI 3 with
                // SkillCount 1 picks just that one.
                enemies[hurt].LifeComponent.FixHp(enemies[hurt].MaxHp / 2);
                Release(battle, 1);
                return Array.FindIndex(enemies, u => u.BuffComponent.GetBuff(21) != null);
            });

            Assert.Equal(1, Picked(1));
            Assert.Equal(2, Picked(2));
        }

        [Fact]
        public void ATargetPickThatReadsTheConfigTakesItsDeadTargetAndBuffRequirement()
        {
            string counted = "{'Sequence':[{'NPGetSkillTarget':{'IsConfig':true}},"
                + "{'NPSetValue':{'Key':'TreeValue','IntValue':1,'IsAdd':true,'ValueType':'MultiTargetsNum'}},"
                + "{'Selector':[{'Sequence':[{'NPCondTreeValue':{'Key':'TreeValue','Operator':'GreaterEqual','IntValue':2}},{'NPBuff':{'Id':11,'BuffId':2,'Value':0.1}}]},"
                + "{'NPBuff':{'Id':12,'BuffId':2,'Value':0.1}}]}]}";
            long[] buffs = WithTree(counted, () =>
            {
                BaseBattleField battle = Battle(Team((101, 6001, 5), (102, 6001, 5)));
                // One of two enemies is killed; with SelectDieTarget in the config the dead one
                // still counts, so a count of 2 gives buff 11 on the survivor.
                Enemies(battle)[0].ForceDead(0, 0);
                Release(battle, 1);
                return Enemies(battle)[1].BuffComponent.Buffs.Select(b => b.Id).ToArray();
            }, config => config.Other = new DData("SelectDieTarget", true));
            Assert.Equal(new long[] { 11 }, buffs);

            int picked = WithTree("{'Sequence':[{'NPGetSkillTarget':{'IsConfig':true}},{'NPBuff':{'Id':31,'BuffId':2,'Value':0.1}}]}", () =>
            {
                BaseBattleField battle = Battle(Team((101, 6001, 5), (102, 6001, 5), (103, 6001, 5)));
                SubUnit[] enemies = Enemies(battle);
                // Gives the middle enemy buff 1; with ContainBuffFirst, OtherValue 1 and
                // SkillCount 1 the config pick takes that enemy.
                SingleComponent<BuffHelper>.Instance.AddBuff(1, enemies[1], enemies[1], 99);
                Release(battle, 1);
                return Array.FindIndex(enemies, u => u.BuffComponent.GetBuff(31) != null);
            }, config =>
            {
                config.SkillRequire = SkillRequire.ContainBuffFirst;
                config.OtherValue = Fix64.one;
                config.SkillCount = 1;
            });
            Assert.Equal(1, picked);
        }

        [Fact]
        public void ConditionsOnADeadTargetFailAndTheTreeGoesOn()
        {
            // IsSelectDie lets the dead enemy be targeted; in the Selector both conditions fail on
            // it, so the third child runs and the living enemy gets buff 51.
            string tree = "{'Sequence':[{'NPGetSkillTarget':{'SkillSite':3,'IsEnemy':true,'IsSelectDie':true}},"
                + "{'Selector':[{'NPCondRecordTarget':{'IsNum':true}},{'NPCondUnitDieSourceCamp':{}},{'NPBuff':{'Id':51,'BuffId':2,'Value':0.1}}]}]}";
            bool buffed = WithTree(tree, () =>
            {
                BaseBattleField battle = Battle(Team((101, 6001, 5), (102, 6001, 5)));
                Enemies(battle)[0].ForceDead(Berserker(battle).Id, 0);
                Release(battle, 1);
                // One extra frame after the release before the buff is checked.
                Step(battle);
                return Enemies(battle)[1].BuffComponent.GetBuff(51) != null;
            });
            Assert.True(buffed);
        }

        [Fact]
        public void NoWaitImpactsRunTheTreeAndFreeTheRelease()
        {
            (bool buffed, bool freed) Run(string behaviorId, SelectorType selector, RefTriggerType trigger) => WithTree("{'Sequence':[{'NPBuff':{'Id':41,'BuffId':2,'Value':0.1}}]}", () =>
            {
                BaseBattleField battle = Battle(Team((101, 6001, 5)));
                Release(battle, 1);
                // Id of the release just made; freed means SkillRelease no longer holds it after
                // five more frames.
                long releaseId = Berserker(battle).SkillComponent.GetSkillData(RageSkill).GetReleaseData().QueryLong("InReleaseId");
                for (int i = 0; i < 5; i++)
                {
                    Step(battle);
                }
                return (Enemies(battle)[0].BuffComponent.GetBuff(41) != null, !battle.SkillRelease.Contains(releaseId));
            }, config =>
            {
                config.BehaviorId = behaviorId;
                config.SelectorType = selector;
                config.RefTriggerType = trigger;
                // Replaces Other with NoWaitImpacts alone; WithTree restores the original object
                // afterwards.
                config.Other = new DData("NoWaitImpacts", true);
            });

            Assert.Equal((true, true), Run("TestTree", SelectorType.Target, RefTriggerType.None));
            // A missing tree applies no buff but must still free the release, with a target
            // selector or with a target trigger.
            Assert.Equal((false, true), Run("NoSuchTree", SelectorType.Target, RefTriggerType.None));
            Assert.Equal((false, true), Run("NoSuchTree", SelectorType.None, RefTriggerType.Target));
        }
    }
}
