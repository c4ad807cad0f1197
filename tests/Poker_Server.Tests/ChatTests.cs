/*
 * Runs three chat clients against one ChatAgent server and checks that a message reaches the log
 * and every other client but not its sender, and that the others keep chatting after one client
 * closes its socket. xUnit builds the class anew for each test, so each test gets its own server,
 * log and clients.
 */
using System.Linq;
using Xunit;

namespace Poker_Server.Tests
{
    public class ChatTests
    {
        Log log = new Log();
        MyTcp.MyTcpServer<Log, ChatAgent<Log>> server;
        Client ann, bob, cy;

        public ChatTests()
        {
            server = Net.Serve<Log, ChatAgent<Log>>(log, out int port);
            ann = new Client(port);
            bob = new Client(port);
            cy = new Client(port);
            ann.SendText("ann");
            bob.SendText("bob");
            cy.SendText("cy");
            // Each client's first text is its nickname, and waiting for three listed agents makes
            // sure every nickname has been handled.
            Net.Until(() => log.Has("ann") && log.Has("bob") && log.Has("cy") && server.agentList.Count == 3);
        }

        [Fact]
        public void MessageIsShownAndRelayedToTheOthersOnly()
        {
            ann.SendText("hello all");
            Assert.Equal("ann : hello all", bob.ReadUntil("ann : hello all"));
            Assert.Equal("ann : hello all", cy.ReadUntil("ann : hello all"));
            Assert.True(log.Has("ann : hello all"));

            // ann's first text is cy's message: her own never came back to her.
            cy.SendText("hi");
            Assert.Equal("cy : hi", ann.ReadUntil("cy : hi"));
        }

        [Fact]
        public void OthersChatOnAfterOneLeaves()
        {
            bob.Tcp.Close();
            Net.Until(() => !server.agentList.Single(a => ((ChatAgent<Log>)a)._nickname == "bob")._active);

            // Twice: a send to the closed socket may pass once, before the peer's reset comes back.
            ann.SendText("still here");
            cy.ReadUntil("ann : still here");
            ann.SendText("anyone?");
            cy.ReadUntil("ann : anyone?");
            cy.SendText("me too");
            ann.ReadUntil("cy : me too");
            // The three names and three messages make six lines, and the bound keeps bob's closed
            // socket from filling the log.
            Assert.True(log.Lines.Count < 10);
        }
    }
}
