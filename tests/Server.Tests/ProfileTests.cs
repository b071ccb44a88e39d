/*
 * Covers login identity and role records. Logging in the same account again returns the same guid
 * at castle level 1. The other tests cover flag and counter records with sub-types, max records
 * that only rise, daily records that a one-day clock shift clears, and per-feature unlock flags.
 */
using System.IO;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class ProfileTests
    {
        private static Role NewRole()
        {
            Program.Start();
            return PlayerComponent.Instance.LoginAsync("profile_" + IdGenerater.GenerateId()).GetResult().Role;
        }

        [Fact]
        public void LoginCreatesARoleAtCastleLevelOneAndTakesItUpAgain()
        {
            Program.Start();
            StringWriter output = new StringWriter();
            Program.Run(new StringReader("login alice\nlogin alice\nlogin bob\n"), output);
            string[] lines = output.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);

            DData first = DData.FromJson(lines[1]);
            Assert.Equal(1, first.QueryInt("level"));
            Assert.Equal(first.QueryString("guid"), DData.FromJson(lines[2]).QueryString("guid"));
            Assert.NotEqual(first.QueryString("guid"), DData.FromJson(lines[3]).QueryString("guid"));
        }

        [Fact]
        public void FlagRecordsReportOnlyTheFirstChangeAndSubTypesStandApart()
        {
            Role role = NewRole();
            // SetRecord returns true only when the stored value changes. A record under sub-type 7
            // leaves the plain record 510 unset.
            Assert.True(role.SetRecord(510, 7, true));
            Assert.False(role.SetRecord(510, 7, true));
            Assert.False(role.HasRecord(510));

            // Sub-types stand apart: record 15 is set without a sub-type, and sub-type 1 still
            // reads false.
            role.SetRecord(15);
            Assert.True(role.HasRecord(15));
            Assert.False(role.HasRecord(15, 1));

            // The negative step is applied: 0 - 1 + 3 gives 2.
            role.AddRecord(1601, 2, -1);
            role.AddRecord(1601, 2, 3);
            Assert.Equal(2, role.GetRecord(1601, 2));
        }

        [Fact]
        public void MaxRecordsOnlyRiseAndDailyRecordsClearOnANewDay()
        {
            Role role = NewRole();
            // SetMaxRecord accepts 4, then refuses 3 and keeps 4.
            Assert.True(role.SetMaxRecord(1527, 9, 4));
            Assert.False(role.SetMaxRecord(1527, 9, 3));
            Assert.Equal(4, role.GetRecord(1527, 9));

            role.AddDailyRecord(1602, 1);
            Assert.Equal(1, role.GetDailyRecord(1602));
            // One day ahead, the daily record reads 0 while the plain max record keeps 4. The
            // clock is restored in finally.
            DateMgr.Game.Offset += DateMgr.Game.SecondADay;
            try
            {
                Assert.Equal(0, role.GetDailyRecord(1602));
                Assert.Equal(4, role.GetRecord(1527, 9));
            }
            finally
            {
                DateMgr.Game.Offset -= DateMgr.Game.SecondADay;
            }
        }

        [Fact]
        public void UnlocksAreKeptPerFeature()
        {
            Role role = NewRole();
            // Each feature id has its own flag, and passing false clears 5 again.
            role.SetUnlock(146);
            role.SetUnlock(5);
            role.SetUnlock(5, false);
            Assert.True(role.IsUnlock(146));
            Assert.False(role.IsUnlock(5));
            Assert.False(role.IsUnlock(82));
        }
    }
}
