/*
 * GM command that drives the single BattleServerTestComponent instance: the mode argument picks
 * which test method receives lv, or stop, and Success is returned once the chosen call returns. lv
 * is read for every mode, though stop does not use it, and any other mode string answers
 * Args_Error without touching the component.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 平衡测试（BattleServerTestComponent）：mode 为 normal、tower、pvp、testnormal 时从养成档 lv 起测试，stop 时停止
    /// </summary>
    public class battle_test : IGMCommand
    {
        public override async ETTask<DData> Handle(Player player, DData args)
        {
            BattleServerTestComponent test = SingleComponent<BattleServerTestComponent>.Instance;
            int level = args.QueryInt("lv");
            switch (args.QueryString("mode"))
            {
                case "normal":
                    test.NormalBattle(level);
                    break;
                case "tower":
                    test.TowerBattle(level);
                    break;
                case "pvp":
                    test.PvpBattle(level);
                    break;
                case "testnormal":
                    test.TestNormalBattle(level);
                    break;
                case "stop":
                    test.Stop();
                    break;
                default:
                    return ResponseUtil.CommonError("Args_Error");
            }
            return ResponseUtil.Success;
        }
    }
}
