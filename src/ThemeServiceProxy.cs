/*
 * Proxy for area play service 2 that handles lucky-code theme commands. Each command checks the
 * role's ThemeLuckyCode locally, then forwards the request to the area service with a fixed
 * message id.
 */
using ETModel;

namespace ETHotfix
{
    [PlayServiceProxy(AppType.Area, 2)]
    public class ThemeServiceProxy : GamePlayServiceProxy
    {
        private const ushort AREA_LUCKY_CODE_EXCHANGE = 10301;
        private const ushort AREA_LUCKY_CODE_DISPLAY = 10302;
        private const ushort AREA_LUCKY_CODE_BOARD = 10303;

        protected class CommandAttribute : RoleCommandAttribute
        {
            /// <summary>
            /// Role commands of this proxy pair 9900 with each message id.
            /// </summary>
            public CommandAttribute(ushort msgId) : base(9900, msgId) { }
        }
        
        [CommandAttribute((ushort)GameMessage.CMD_AREA_LUCKY_CODE_EXCHANGE)]
        public async ETTask<DData> CMD_AREA_LUCKY_CODE_EXCHANGE(Role role, DData args)
        {
            var index = args.QueryInt("index");
            var theme = role.GetTheme<ThemeLuckyCode>(args.QueryInt("id"));
            // A non-null string from the check is the error key. Otherwise the role's ActorId is
            // added to args as "role". Only after a successful area reply is the task at index
            // marked bonused and the returned "value" stored as its code; a failed reply leaves
            // the theme untouched.
            var check = ThemeComponentSystem.CheckLuckyCodeExchange(SingleComponent<ThemeComponent>.Instance, role, theme, index);
            if (check != null) return ResponseUtil.CommonError(check);
            args.Set("role", role.ActorId);
            var response = await SendArea(AREA_LUCKY_CODE_EXCHANGE, args);
            if (!ErrType.IsSuccess(response)) return response;
            theme.SetTaskBonused(index, true);
            theme.SetCode(index, response.QueryInt("value"));
            return response;
        }
        
        [CommandAttribute((ushort)GameMessage.CMD_AREA_LUCKY_CODE_DISPLAY)]
        public async ETTask<DData> CMD_AREA_LUCKY_CODE_DISPLAY(Role role, DData args)
        {
            var theme = role.GetTheme<ThemeLuckyCode>(args.QueryInt("id"));
            // Display and board only need the theme to exist and be open, and args go to the area
            // unchanged.
            if (theme == null || theme.IsOpening() == false) return ResponseUtil.CommonError("");
            return await SendArea(AREA_LUCKY_CODE_DISPLAY, args);
        }
        
        [CommandAttribute((ushort)GameMessage.CMD_AREA_LUCKY_CODE_BOARD)]
        public async ETTask<DData> CMD_AREA_LUCKY_CODE_BOARD(Role role, DData args)
        {
            var theme = role.GetTheme<ThemeLuckyCode>(args.QueryInt("id"));
            if (theme == null || theme.IsOpening() == false) return ResponseUtil.CommonError("");
            return await SendArea(AREA_LUCKY_CODE_BOARD, args);
        }
    }
}
