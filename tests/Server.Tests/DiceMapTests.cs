/*
 * Checks that DiceMapHelper.GetRandomGrid moves around the 8 grids of map level 1, wrapping
 * through (index + dice - 1) % 8 + 1. A given dice of 3 from grid 7 lands on grid 2, and 0 rolls
 * 1–6. MoreRoll doubles the rolled value, and ToEvent sets isMore and lands on a node whose event
 * type is not 1.
 */
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class DiceMapTests
    {
        [Fact]
        public void RollsMoveAroundTheShippedMapAndMysteryRollsKeepTheirKind()
        {
            Program.Start();
            ETTask<DData> login = Program.Execute("login dice_map");
            while (!login.IsCompleted)
            {
                Game.EventSystem.Update();
            }
            Role role = Program.Current.Role;
            DiceMapHelper helper = DiceMapHelper.Instance;
            DiceMapLvInfo map = helper.GetMapInfo(DiceMapLvInfo.GetKey(1));
            Assert.Equal(8, map.MaxIndex);
            Assert.Equal((2, 3, 3, false), helper.GetRandomGrid(role, map, 7, 3));

            // A dice argument of 0 means a random roll; from grid 6 a roll of 3 gives (6 + 3 - 1)
            // % 8 + 1 = 1.
            var (index, dice, realDice, isMore) = helper.GetRandomGrid(role, map, 6, 0);
            Assert.InRange(dice, 1, 6);
            Assert.Equal((6 + dice - 1) % 8 + 1, index);
            Assert.Equal((dice, false), (realDice, isMore));

            (index, dice, realDice, isMore) = helper.GetRandomGrid(role, map, 1, 0, DiceMapMysteryType.MoreRoll);
            Assert.Equal((0, realDice * 2), (dice % 2, dice));
            Assert.Equal((1 + dice - 1) % 8 + 1, index);

            (index, _, _, isMore) = helper.GetRandomGrid(role, map, 1, 0, DiceMapMysteryType.ToEvent);
            Assert.True(isMore);
            Assert.NotEqual(1, DiceMapEventConfigCategory.Instance.Get(map.GetNode(index).Config).Type);
        }
    }
}
