/*
 * Unit tests of army rules: quality ordering with the red-plus grades, team-type mapping in
 * TeamConfig, rollback and holy item config lookups, and TimeFactory energy regeneration. The
 * config tests call Program.Start before reading any category.
 */
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class ArmyTests
    {
        [Fact]
        public void QualityOrderPutsRedGradesBetweenRedAndGold()
        {
            // 品质回退要求不低于 Diamond；红+ 各档（41..44）在 Red 与 Gold 之间；不认识的品质低于一切
            Assert.True(44.IsQualitySmaller((int)Quality.Diamond));
            Assert.True(41.IsQualityGreater((int)Quality.Red));
            Assert.True(((int)Quality.Gold).IsQualityGreater(44));
            // Strict comparison: an equal quality is not smaller.
            Assert.False(((int)Quality.Diamond).IsQualitySmaller(Quality.Diamond));
            Assert.True(0.IsQualitySmaller(Quality.Blue));
            Assert.True(Quality.Red.IsSmallerOrEqual(Quality.Gold) && !Quality.Red.IsGreaterOrEqual(Quality.Gold));
        }

        [Fact]
        public void TeamTypesMapToConfiguredTeams()
        {
            Program.Start();
            // 神陨的三个名字是同一支队伍；同组队伍的技能互斥；没配的类型以数值为编号
            Assert.Equal(TeamConfig.GetTeam(TeamType.GodFall), TeamConfig.GetTeam(TeamType.GodFallA));
            // The reverse lookup from the shared team number answers GodFall2, not the name that
            // was passed in.
            Assert.Equal(TeamType.GodFall2, TeamConfig.GetTeamType(TeamConfig.GetTeam(TeamType.GodFallB)));
            Assert.True(TeamConfig.IsMultiSkillMutex(TeamType.GodFall3));
            Assert.False(TeamConfig.IsMultiSkillMutex(TeamType.MainPVE));
            Assert.Equal((int)TeamType.TheHero, TeamConfig.GetTeam(TeamType.TheHero));
        }

        [Fact]
        public void RollbackAndHolyItemConfigsGiveBackWhatWasSpent()
        {
            Program.Start();
            // 没有专门配置的英雄用 UnitId 0 的回退行；圣物回退返还到该等级为止的全部消耗
            Assert.Equal(0, UnitRollbackConfigCategory.Instance.GetConfig(3001, (int)Quality.Diamond).UnitId);
            // For Red the lookup returns null instead of falling back to the UnitId 0 row.
            Assert.Null(UnitRollbackConfigCategory.Instance.GetConfig(3001, (int)Quality.Red));
            var reward = HolyItemConfigCategory.Instance.GetRollbackHolyReward(3, 3001);
            Assert.Equal(60, reward[1239]);
            Assert.Equal(10, reward[1002]);
            Assert.Equal(3, HolyItemConfigCategory.Instance.GetHolyItemMaxLevelForUnit(3001));
            Assert.Equal(2, UnitAwakenConfigCategory.Instance.GetBackStone(1));
        }

        [Fact]
        public void RelicEnergyRegeneratesByWholePeriodsUpToCapacity()
        {
            // Starts at value 3 at time 1000. Balance(600, 1, 10, 2250): the 1250 elapsed holds
            // two whole periods of 600, so 2 is gained, value becomes 5 and time moves to 1000 +
            // 1200 = 2200, keeping the leftover 50.
            TimeFactory factory = new TimeFactory(3, 1000, true);
            Assert.Equal(2, factory.Balance(600, 1, 10, 2250));
            Assert.Equal((5, 2200L), (factory.Value, factory.Time));
            // Far ahead only 5 more fit under the cap of 10, and once full the time jumps to now
            // instead of to a period boundary.
            Assert.Equal(5, factory.Balance(600, 1, 10, 99999));
            Assert.Equal((10, 99999L), (factory.Value, factory.Time));
            // A factory whose time is 0 gains nothing, although 5000 would span eight periods.
            Assert.Equal(0, new TimeFactory(0, 0, true).Balance(600, 1, 10, 5000));
        }
    }
}
