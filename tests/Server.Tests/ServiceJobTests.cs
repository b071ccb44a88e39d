/*
 * Sends server-to-server commands both as "server <id> <json>" lines and through the default
 * play-service proxy. It checks that each command reaches its handler and answers in the expected
 * shape. Covered are mail, rank insert and query, team lookup, friend duel, player query,
 * attribute relay, distribution routing errors, push notifications and unknown ids. The second
 * test checks that notices, horns, confirm boxes and log records sent through the proxy land in
 * the online player's message queue or log, and never in an offline player's queue.
 */
using System.Linq;
using System.Threading.Tasks;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    /// <summary>
    /// 经玩法服务代理的服务器命令（队伍、提示框经 PlayerExtension 的各部分）
    /// </summary>
    public class ServiceJobTests
    {
        /// <summary>
        /// Awaits one command line's reply, keeping the tests in async form.
        /// </summary>
        private static async Task<DData> Run(string line) => await Program.Execute(line);

        /// <summary>
        /// The proxy registered as handler 1, which every direct proxy call in these tests uses.
        /// </summary>
        private static APlayServiceProxy Default => (APlayServiceProxy)PlayServiceComponent.Instance.GetHandler(1);

        [Fact]
        public async Task ServerCommandsReachTheProxiesAndUnknownIdsAreMissing()
        {
            Program.Start();
            string guid = (await Run("login svc")).QueryString("guid");
            // UID turns the reply guid into the actor id used in lookups and command arguments.
            long actorId = guid.UID();

            Assert.True((await Run($"server {(ushort)GameMessage.G2G_SEND_MAIL} {{\"guid\":\"{guid}\",\"mail\":{{\"title\":\"T\",\"content\":\"C\"}}}}")).IsSuccess());
            Assert.Equal("T", PlayerComponent.Instance.Get(actorId).Role.Mails.Values.Single().Title);

            Assert.True((await Run($"server {(ushort)GameMessage.AS2G_RANK_INSERT} {{\"type\":7,\"guid\":\"{guid}\",\"score\":50}}")).IsSuccess());
            // "other" scores 80, so the login's 50 ranks second.
            Assert.True((await Run($"server {(ushort)GameMessage.AS2G_RANK_INSERT} {{\"type\":7,\"guid\":\"other\",\"score\":80}}")).IsSuccess());
            IRankEntry entry = await Default.QueryAsync(7, guid);
            Assert.Equal(2, entry.Rank);
            Assert.Equal(50, entry.Score);

            // A new role has no Maze team, but it has an ArenaDefence team, whose data is
            // returned.
            Assert.Equal("Team_Not_Exist", (await Run($"server {(ushort)GameMessage.G2G_ROLE_TEAM} {{\"actor\":{actorId},\"team\":{(int)TeamType.Maze}}}")).QueryString("msg"));
            DData team = (await Run($"server {(ushort)GameMessage.G2G_ROLE_TEAM} {{\"actor\":{actorId},\"team\":{(int)TeamType.ArenaDefence}}}")).QueryData("data");
            Assert.Equal(actorId, team.QueryLong("ActorId"));
            // The proxy's team power equals the temporary team power computed from the returned
            // team data.
            Assert.Equal(team.GetTempTeamPower(), await Default.GetTeamPowerAsync(guid, TeamType.ArenaDefence));
            Assert.Equal(actorId, (await Run($"server {(ushort)GameMessage.G2G_FRIEND_DUEL} {{\"actor\":{actorId}}}")).QueryData("data").QueryLong("ActorId"));

            Assert.Equal("svc", (await Run($"server {(ushort)GameMessage.G2G_QUERY_PALYER} {{\"actor\":{actorId}}}")).QueryString("n"));
            // 比率属性以万分数经区组服传回：1.5 倍不丢小数
            PlayerComponent.Instance.Get(actorId).Role.ProfitData.AddAttr("GoldGain", 1.5f);
            Assert.Equal((Fix64)1.5f, await Default.GetAttrAsync(guid, "GoldGain"));
            // Sending to this process's own App.DistId answers locally. Distribution 9 fails to
            // join, and area command 10201 is missing.
            DData local = await Default.SendDist(App.DistId, (ushort)GameMessage.G2G_QUERY_PALYER, new DData("actor", actorId));
            Assert.Equal("svc", local.QueryString("n"));
            Assert.Equal("Server_Join_Area_Error", (await Default.SendDist(9, (ushort)GameMessage.G2G_QUERY_PALYER, new DData())).QueryString("msg"));
            Assert.Equal("Server_Command_Missing", (await Default.SendArea(10201, new DData())).QueryString("msg"));

            // The token given at login is stored. Both the server push and the direct PushToRole
            // go to it, so Sent lists it twice.
            string pushGuid = (await Run("login pushrole {\"token\":\"tok-login\"}")).QueryString("guid");
            Assert.True((await Run($"server {(ushort)GameMessage.AS2G_PUSHNOTIFACTION} {{\"guid\":\"{pushGuid}\",\"title\":\"T\",\"content\":\"C\"}}")).IsSuccess());
            PushNotificationComponent.Instance.PushToRole(Program.Current.Role, "T", "C");
            Assert.Equal(new[] { "tok-login", "tok-login" }, PushNotificationComponent.Instance.PN.Sent.Select(s => s.token));

            // Unknown numeric ids are missing both as client and as server commands.
            Assert.Equal("Server_Command_Missing", (await Run("cmd 9999 {}")).QueryString("msg"));
            Assert.Equal("Server_Command_Missing", (await Run("server 9999 {}")).QueryString("msg"));
        }

        [Fact]
        public async Task NoticesAndServerHornsReachOnlineRolesThroughTheAreaRelay()
        {
            Program.Start();
            // "relay" logs in first, then "gone" logs in and logs out, so only "relay" is online.
            Player player = PlayerComponent.Instance.Get((await Run("login relay")).QueryString("guid").UID());
            Player offline = PlayerComponent.Instance.Get((await Run("login gone")).QueryString("guid").UID());
            await Run("logout");

            Default.Notice(player.ActorId, "Notice_Key", 1);
            Default.HornServer(HornType.SoulStone, "relay", 2);
            Default.LogRecordServer("p14", "relay", 3);
            Default.Confirm(player.ActorId, 8103, new DData("room", 2), "Confirm_Key", 4);

            // The notice arrives first as message id 503 with its key in args.content, and the
            // horn arrives second with its type.
            Assert.Equal(503, player.Messages[0].QueryInt("id"));
            Assert.Equal("Notice_Key", player.Messages[0].QueryData("args").QueryString("content"));
            Assert.Equal((int)HornType.SoulStone, player.Messages[1].QueryInt("horn"));
            // 带指令的确认框：玩家确认时要执行的指令与参数随消息到
            DData confirm = player.Messages[2].QueryData("args");
            Assert.Equal((501, "Confirm_Key", 8103, 2), (player.Messages[2].QueryInt("id"), confirm.QueryString("content"), confirm.QueryInt("id"), confirm.QueryData("data").QueryInt("room")));
            // The offline player receives nothing, and the log record is kept under its "p14" key.
            Assert.Empty(offline.Messages);
            Assert.Single(LogRecordComponent.Instance.Records["p14"]);
        }
    }
}
