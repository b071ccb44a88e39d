/*
 * Area play-service proxy with id 1; its command attribute pairs 9800 with each message id.
 */
using ETModel;

namespace ETHotfix
{
    [PlayServiceProxy(AppType.Area, 1)]
    public class DefaultServiceProxy : GamePlayServiceProxy
    {
        protected class CommandAttribute : RoleCommandAttribute
        {
            public CommandAttribute(ushort msgId) : base(9800, msgId) { }
        }
    }
}
