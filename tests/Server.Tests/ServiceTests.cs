/*
 * Covers hourly push notifications and the rank store. The push test fixes the game clock at 9:00
 * and has two roles unlock feature 119 and log out, which stores one reminder each in a Redis
 * hash. It then publishes "Hourly" events to check that only the offline role's stored token is
 * pushed, once, after the due hour, and that its entry is removed. The rank test covers ordering,
 * increment, neighbour queries, truncation, counting and the end of insertion after balancing.
 */
using System.Linq;
using System.Threading.Tasks;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class ServiceTests
    {
        [Fact]
        public async Task HourlyPushesGoToStoredTokensOfOfflineRolesOnce()
        {
            Program.Start();
            string key = RedisConst.PUSH_KEY("push_noti", 8);
            // Clears the hash so entries from an earlier run are not counted.
            await Redis.USER.RemoveKeyAsync(key);
            // 九点下线：骰子地图的提醒存为今天 12 点，到点前的整点不推送也不删
            DateMgr.Game.Offset = 0;
            // The offset is zeroed first so that Now is real time. The offset then becomes day
            // start plus 9 hours minus now, which puts game time at 9:00 today.
            DateMgr.Game.Offset = DateMgr.Game.GetDayStartTime() + 9 * DateMgr.Game.Hour - DateMgr.Game.Now;
            try
            {
                foreach (string account in new[] { "push_online", "push_offline" })
                {
                    await Program.Execute($"login {account} {{\"token\":\"tok-{account}\"}}");
                    await Program.Execute("cmd CMD_UNLOCK_SYSTEM {\"id\":119}");
                    await Program.Execute("logout");
                }
                string online = (await Program.Execute("login push_online")).QueryString("guid");
                // At hour 9 no dice-map push is sent and both entries stay.
                Game.EventSystem.Publish("Hourly", (long)DateMgr.Game.Now, 9);
                Assert.DoesNotContain(PushNotificationComponent.Instance.PN.Sent, s => s.title == "Push_DiceMapTitle");
                Assert.Equal(2, (await Redis.USER.GetHashAllAsync(key)).Count);

                // Four hours on, at 13:00, two hourly events produce exactly one push to the
                // offline token, so it is sent only once. The online role's entry remains.
                DateMgr.Game.Offset += 4 * DateMgr.Game.Hour;
                Game.EventSystem.Publish("Hourly", (long)DateMgr.Game.Now, 13);
                Game.EventSystem.Publish("Hourly", (long)DateMgr.Game.Now, 14);

                Assert.Equal(new[] { ("tok-push_offline", "Push_DiceMapTitle", "Push_DiceMapContent") },
                    PushNotificationComponent.Instance.PN.Sent.Where(s => s.title == "Push_DiceMapTitle"));
                Assert.Equal(new[] { online }, (await Redis.USER.GetHashAllAsync(key)).Keys);
            }
            finally
            {
                // Restores real time for the other tests.
                DateMgr.Game.Offset = 0;
            }
        }

        [Fact]
        public async Task RanksOrderByScoreThenTimeAndTruncateAndAroundKeepTheOrder()
        {
            Program.Start();
            RankComponent ranks = RankComponent.Instance;
            await RankComponentSystem.TryInsertAsync(ranks, 1, 0, "a", 10, 0, 100);
            await RankComponentSystem.TryInsertAsync(ranks, 1, 0, "b", 30, 0, 100);
            await RankComponentSystem.TryInsertAsync(ranks, 1, 0, "c", 10, 0, 50);
            await RankComponentSystem.TryInsertAsync(ranks, 1, 0, "d", 20, 0, 100);
            // c's 10 plus 25 returns 35, which moves c to the top: c 35, b 30, d 20, a 10.
            Assert.Equal(35, await RankComponentSystem.TryIncrementAsync(ranks, 1, 0, "c", 25, 0, 200));

            Assert.Equal(new[] { "c", "b", "d", "a" }, (await RankComponentSystem.QueryRangeAsync(ranks, 1, 0, 1, 10)).Select(e => e.Guid));

            // Around d, the neighbours b and a come back with 1-based ranks 2, 3 and 4. An unknown
            // guid gives an empty result.
            IRankEntry[] around = (await RankComponentSystem.QueryAroundAsync(ranks, 1, 0, "d", 1, 5)).ToArray();
            Assert.Equal(new[] { "b", "d", "a" }, around.Select(e => e.Guid));
            Assert.Equal(new[] { 2, 3, 4 }, around.Select(e => e.Rank));
            Assert.Empty(await RankComponentSystem.QueryAroundAsync(ranks, 1, 0, "zzz", 1, 1));

            // Truncating to 2 removes two entries, d and a, leaving a count of 2.
            Assert.Equal(2, await RankComponentSystem.TruncateAsync(ranks, 1, 0, 2));
            Assert.Null(await RankComponentSystem.QueryAsync(ranks, 1, 0, "d"));
            Assert.Equal(2, await RankComponentSystem.CountAsync(ranks, 1, 0));

            await RankComponentSystem.BalanceRankAsync(ranks, 1, 0, 0, 1000);
            // After BalanceRankAsync, inserting a new entry returns false.
            Assert.False(await RankComponentSystem.TryInsertAsync(ranks, 1, 0, "e", 99));
        }
    }
}
