/*
 * A client command that unlocks a system by id. It answers success at once if the system is
 * already unlocked. Otherwise it returns the unlock call's error text as a common error, or
 * success when there is none.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_UNLOCK_SYSTEM : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)GameMessage.CMD_UNLOCK_SYSTEM; }
        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int id = args.QueryInt("id");
            if (player.IsUnlock(id)) return ResponseUtil.Success;
            string error = await player.UnlockSystem(id);
            return error == null ? ResponseUtil.Success : ResponseUtil.CommonError(error);
        }
    }
}
