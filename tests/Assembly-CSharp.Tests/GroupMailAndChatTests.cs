/*
 * Runs the player as its own process, with a group merged into the server's models. The player
 * reads the group's mail thread and replies to it, then writes in the group chat and switches to
 * the global chat. The assertions cut the printed output into the part each show command produced,
 * so each check sees only one page's texts.
 */
using System;
using Xunit;

namespace Tests
{
    // J30 and J31 for a member of a group who may write its mail: the group's tab of the mail and the group's chat channel,
    // run as a user runs them: the player against a server stand-in of its own whose user is in a group.
    public class GroupMailAndChatTests
    {
        /// <summary>
        /// Merged over models.json, making the user the group's only member. No initApp answer is
        /// passed, so the server's own initApp file stays.
        /// </summary>
        private const string GROUP = @"{""user"": {""name"": ""Rocco""}, ""group"": {""groupID"": 501, ""name"": ""Wolves"", ""tag"": ""WOLF"",
            ""image"": ""1.2.3"", ""bossName"": ""Rocco"", ""numMembers"": 1, ""userRights"": 1, ""members"": {""1001"": {""userID"": 1001,
            ""name"": ""Rocco"", ""image"": ""1.1.3.2.0.0.0.0.0"", ""rank"": 1, ""groupRank"": 1, ""online"": true, ""applicant"": false}}}}";

        /// <summary>
        /// Returns the text from the first occurrence of from up to, but not including, the next
        /// occurrence of to after it. For example, "x&gt; show A y&gt; call B" with from "&gt; show
        /// A" and to "&gt; call" gives "&gt; show A y". Throws when either is not found.
        /// </summary>
        private static string Between(string output, string from, string to)
        {
            var start = output.IndexOf(from, StringComparison.Ordinal);
            return output.Substring(start, output.IndexOf(to, start + from.Length, StringComparison.Ordinal) - start);
        }

        [Fact]
        public void GroupMemberReadsGroupMailAndChatsInTheGroupChannel()
        {
            var output = FirstStartTests.RunPlayer(GROUP, null, "wait 6", "call ContentController.ShowWindow messages.group", "wait 2", "show ViewThreadsPage",
                "call ThreadItem#0.ShowThread", "wait 2", "set ViewThreadPage.replyInput I am in.", "call ViewThreadPage.SendReply", "wait 2",
                "show ViewThreadPage", "call ChatOverlay.ToggleChat", "call ChatOverlay.ShowGroup", "set ChatOverlay.input Gather at sector 3.",
                "call ChatOverlay.OnSendClicked", "wait 2", "show ChatOverlay", "call ChatOverlay.ShowGlobal", "show ChatOverlay", "quit");

            Assert.Contains("show: threadScroller/Content/0/writerName: [FOX] Foxes", Between(output, "> show ViewThreadsPage", "> call"));
            // The thread page is shown only after the reply, so this part holds both the earlier
            // message and the new one.
            var thread = Between(output, "> show ViewThreadPage", "> call");
            Assert.Contains("nameAndDate: Ines for the group", thread);
            Assert.Contains("message: I am in.", thread);
            Assert.Contains("nameAndDate: Rocco for the group", thread);
            // Ends at ShowGlobal, so only the group channel's texts are checked here.
            var group = Between(output, "> show ChatOverlay", "> call ChatOverlay.ShowGlobal");
            Assert.Contains("ChannelTitle: Group chat", group);
            Assert.Contains("<b>Rocco</b>: Gather at sector 3.", group);
            // LastIndexOf picks the chat shown after ShowGlobal, where the group message must not
            // appear.
            var global = output.Substring(output.LastIndexOf("> show ChatOverlay", StringComparison.Ordinal));
            Assert.Contains("ChannelTitle: Global chat", global);
            Assert.DoesNotContain("Gather at sector 3.", global);
        }
    }
}
