/*
 * The first client hosts at seat 0; a later one gets the free seats, is refused a missing or taken
 * seat, and then sits.
 */
using Xunit;

namespace Poker_Server.Tests
{
    public class LobbyLog : Log { }

    public class LobbyTests
    {
        [Fact]
        public void FirstClientHostsAndSpectatorsChooseEmptySeats()
        {
            TableTests.Host<LobbyLog>(out int port);
            Assert.NotNull(PokerAgent<LobbyLog>._playerArr[0]);

            Client b = new Client(port);
            b.Send(0);
            // Header 10 lists the free seats as count 8 followed by seats 1 to 8, since seat 0 is
            // the host's.
            Assert.Equal(new[] { 10, 8, 1, 2, 3, 4, 5, 6, 7, 8 }, b.Next());
            b.Send(9);
            Assert.Equal("The seat does not exist", b.ReadUntil("The seat does not exist"));
            b.Send(0);
            Assert.Equal("The seat is occupied", b.ReadUntil("The seat is occupied"));
            b.Send(4);
            Net.Until(() => PokerAgent<LobbyLog>._playerArr[4] != null);

            Client c = new Client(port);
            c.Send(0);
            Assert.Equal(new[] { 10, 7, 1, 2, 3, 5, 6, 7, 8 }, c.Next());
        }
    }
}
