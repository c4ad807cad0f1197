using Xunit;

namespace Poker_Server.Tests
{
    public class ChatTests
    {
        [Fact]
        public void MessageIsShownAndRelayedToTheOthersOnly()
        {
            Log log = new Log();
            var server = Net.Serve<Log, ChatAgent<Log>>(log, out int port);
            Client ann = new Client(port), bob = new Client(port), cy = new Client(port);
            ann.SendText("ann");
            bob.SendText("bob");
            cy.SendText("cy");
            Net.Until(() => log.Has("ann") && log.Has("bob") && log.Has("cy") && server.agentList.Count == 3);

            ann.SendText("hello all");
            Assert.Equal("ann : hello all", bob.ReadUntil("ann : hello all"));
            Assert.Equal("ann : hello all", cy.ReadUntil("ann : hello all"));
            Assert.True(log.Has("ann : hello all"));

            // ann's first text is cy's message: her own never came back to her.
            cy.SendText("hi");
            Assert.Equal("cy : hi", ann.ReadUntil("cy : hi"));
        }
    }
}
