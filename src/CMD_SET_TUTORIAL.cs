/*
 * A client command that stores the key argument as the player's tutorial state and replies with
 * success.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_SET_TUTORIAL : RoleCommand
    {
        public override ushort GetMsgID() { return (ushort)GameMessage.CMD_SET_TUTORIAL; }
        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            player.SetTutorials(args.QueryString("key"));
            return ResponseUtil.Success;
        }
    }
}
