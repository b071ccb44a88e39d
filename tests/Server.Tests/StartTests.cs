using System.IO;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class StartTests
    {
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

            Assert.Equal(3, lines.Length);
            Assert.Equal("Game", DData.FromJson(lines[0]).QueryString("ready"));
            DData reply = DData.FromJson(lines[1]);
            Assert.False(reply.IsSuccess());
            Assert.Equal("Unknown_Command", DData.FromJson(lines[2]).QueryString("msg"));
        }

        [Fact]
        public void BadJsonArgumentsAnswerAnErrorAndTheLoopGoesOn()
        {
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
    }
}
