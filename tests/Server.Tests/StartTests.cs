/*
 * Checks the line-based command reader in Program.Run. It writes a ready line, answers each input
 * line with one JSON reply and stops at "quit". Unknown verbs and bad JSON get error replies
 * without stopping the loop, and client commands are routed by name or by number. The last test
 * checks that "sync" hands queued messages over once and that "sync <id>" returns the theme data.
 */
using System.IO;
using System.Threading.Tasks;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Starts fresh, feeds the input through Program.Run and splits the output into non-empty
        /// lines.
        /// </summary>
        private static string[] RunLines(string input)
        {
            Program.Start();
            StringWriter output = new StringWriter();
            Program.Run(new StringReader(input), output);
            return output.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void CommandReaderAnswersEachLineWithOneJsonReply()
        {
            string[] lines = RunLines("cmd 1 {}\nnonsense\nquit\nlogin never\n");

            // Three lines are the ready line and the replies to "cmd 1" and "nonsense". "quit"
            // ends the loop, so "login never" gets no reply.
            Assert.Equal(3, lines.Length);
            Assert.Equal("Game", DData.FromJson(lines[0]).QueryString("ready"));
            DData reply = DData.FromJson(lines[1]);
            Assert.False(reply.IsSuccess());
            Assert.Equal("Unknown_Command", DData.FromJson(lines[2]).QueryString("msg"));
        }

        [Fact]
        public void BadJsonArgumentsAnswerAnErrorAndTheLoopGoesOn()
        {
            // The malformed JSON answers Args_Error and the next line still runs.
            string[] lines = RunLines("cmd 1 {oops\ncmd 1 {}\n");

            Assert.Equal(3, lines.Length);
            Assert.Equal("Args_Error", DData.FromJson(lines[1]).QueryString("msg"));
            Assert.False(DData.FromJson(lines[2]).IsSuccess());
        }

        [Fact]
        public void ClientCommandsReachTheirStaticHandlersByNameOrNumber()
        {
            string[] lines = RunLines("login routed\ncmd CMD_THEME_BONUS {\"id\":1003}\ncmd 5005 {\"id\":1003}\ncmd CMD_NONE {}\ncmd 2201 {\"iid\":1}\n");

            Assert.Equal("Activity_Expired", DData.FromJson(lines[2]).QueryString("msg"));
            Assert.Equal("Activity_Expired", DData.FromJson(lines[3]).QueryString("msg"));
            Assert.Equal("Args_Error", DData.FromJson(lines[4]).QueryString("msg"));
            Assert.Equal("Unit_NoFound", DData.FromJson(lines[5]).QueryString("msg"));
        }

        [Fact]
        public async Task SyncHandsTheQueuedMessagesOverOnceAndTheThemeData()
        {
            Program.Start();
            long actor = (await Program.Execute("login synca")).QueryString("guid").UID();
            // Logging in syncb makes it current, so the role message and the server horn queue up
            // for synca until it logs in again.
            await Program.Execute("login syncb");
            await Program.Execute($"server G2G_ROLE_MESSAGE {{\"actor\":{actor},\"id\":501}}");
            await Program.Execute("server G2G_HORN_SERVER {\"type\":1}");
            await Program.Execute("login synca");

            DData sync = await Program.Execute("sync");
            Assert.Equal(501, sync.QueryDataList("msgs")[0].QueryInt("id"));
            Assert.Equal(1, sync.QueryDataList("msgs")[1].QueryInt("horn"));
            // The second sync returns no messages, so queued messages are handed over only once.
            Assert.Empty((await Program.Execute("sync")).QueryDataList("msgs"));

            // 小游戏的本局种子只在主题数据里
            await Program.Execute("cmd CMD_HALLOWEEN_BUBBLE_START {\"id\":4105,\"level\":1}");
            // The seed is read from the theme data and sent back with the balance call, which then
            // succeeds.
            long seed = (await Program.Execute("sync 4105")).QueryData("theme").QueryLong("Seed");
            Assert.True((await Program.Execute($"cmd CMD_HALLOWEEN_BUBBLE_BALANCE {{\"id\":4105,\"seed\":{seed},\"lv\":1,\"score\":200,\"check\":{{\"k1\":10,\"k2\":5}}}}")).IsSuccess());
        }
    }
}
