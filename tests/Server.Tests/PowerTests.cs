/*
 * Checks how unit power feeds team and role totals. Unit power rises with level, and a team's
 * power from server command 7027 is the sum of its slotted units. role.MaxPower keeps the highest
 * team total seen, and snapshot command 7026 carries the team power at two levels of the data.
 * Login and Execute are resolved with GetResult directly, with no event-loop pumping, so these
 * calls must complete synchronously.
 */
using System.Linq;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class PowerTests
    {
        [Fact]
        public void TeamPowerSumsItsUnitsFollowsALevelUpAndMaxPowerNeverFalls()
        {
            Program.Start();
            Role role = PlayerComponent.Instance.LoginAsync("power_" + IdGenerater.GenerateId()).GetResult().Role;
            // Adds two copies of unit 3001 at the same starting level, so raising one of them
            // gives a strict power order.
            role.AddUnit(3001, 2, "test");
            UnitEns[] units = role.UnitContainer.Values.Where(u => u.UnitId == 3001).ToArray();
            units[0].Level = 5;
            units[0].RefreshUnitAttr();
            Assert.True(units[0].Power > units[1].Power && units[1].Power > 0);
            // RankZoneHeroPower follows the strongest unit, which is now units[0].
            Assert.Equal(units[0].Power, role.SerProfile.RankZoneHeroPower);

            role.Team.UnitUp(101, units[0]);
            role.Team.UnitUp(102, units[1]);
            // Doubled braces in the interpolated string produce the JSON braces.
            string power = $"server 7027 {{\"actor\":{role.ActorId},\"team\":1}}";
            Assert.Equal(units[0].Power + units[1].Power, Program.Execute(power).GetResult().QueryLong("power"));
            Assert.Equal(units[0].Power + units[1].Power, role.MaxPower);

            units[1].Level = 5;
            units[1].RefreshUnitAttr();
            // With both units at level 5 their powers match, so the team total and MaxPower become
            // twice units[0].Power.
            Assert.Equal(2 * units[0].Power, Program.Execute(power).GetResult().QueryLong("power"));
            Assert.Equal(2 * units[0].Power, role.MaxPower);

            // Taking a unit off lowers the live team total, but MaxPower keeps the earlier peak.
            role.Team.UnitDown(units[1]);
            Assert.Equal(units[0].Power, role.Team.TotalPower.Power);
            Assert.Equal(2 * units[0].Power, role.MaxPower);
        }

        [Fact]
        public void TeamSnapshotCarriesItsUnitsPowerAsTheTeamPower()
        {
            Program.Start();
            Role role = PlayerComponent.Instance.LoginAsync("power_" + IdGenerater.GenerateId()).GetResult().Role;
            // Sums the power of every unit placed in the default team, for comparison with the
            // snapshot's top-level Power and its nested team Power.
            long power = role.Team.IID2Slot.Keys.Sum(iid => role.GetUnit(iid).Power);
            DData snapshot = Program.Execute($"server 7026 {{\"actor\":{role.ActorId},\"team\":1}}").GetResult().QueryData("data");
            Assert.True(power > 0);
            Assert.Equal((power, power), (snapshot.QueryLong("Power"), snapshot.QueryData("team").QueryLong("Power")));
        }
    }
}
