/*
 * Refunds a unit's awakening by charging item 1263 at a cost looked up from the unit's current
 * awaken level, rolling the awakening back, and returning the role's exported bonus.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_UNIT_AWAKEN_BACK : RoleCommand
    {
        public override ushort GetMsgID() { return 2034; }
        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            long iid = args.QueryLong("iid");
            var unitEns = player.GetUnit(iid);
            // An unknown unit, or one that was never awakened, gets a plain success and nothing is
            // charged.
            if (unitEns == null || unitEns.Awaken <= 0) return ResponseUtil.Success;
            int consume = UnitAwakenConfigCategory.Instance.GetBackStone(unitEns.Awaken);
            if (player.GetItemNum(1263) < consume)
            {
                return ResponseUtil.CommonError(nameof(CommonErrors.NotEnough_Diamond));
            }
            player.CostItem(1263, consume, "英雄觉醒", true);
            player.RollbackAwaken(iid);
            DData data = new DData();
            var bonus = player.Role.ExportBonus();
            data.Set("bonus", bonus);
            return data;
        }
    }
}
