/*
 * Checks that Agent comparisons follow AgentID, and that a server started on a port another
 * listener already holds reports through its IShowable log that it cannot listen.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MyTcp;
using Xunit;

namespace Poker_Server.Tests
{
    public class AgentTests
    {
        [Fact]
        public void CompareToOrdersAgentsByID()
        {
            Agent<Log> one = new Agent<Log> { AgentID = 1 }, two = new Agent<Log> { AgentID = 2 };
            Assert.True(one.CompareTo(two) < 0);
            Assert.True(two.CompareTo(one) > 0);
            Assert.Equal(0, one.CompareTo(new Agent<Log> { AgentID = 1 }));
        }

        [Fact]
        public void ServerOnATakenPortSaysSoInTheLog()
        {
            // Port 0 lets the system pick a free port, and the listener stays started so that the
            // server's bind on that port collides.
            TcpListener taken = new TcpListener(IPAddress.Loopback, 0);
            taken.Start();
            int port = ((IPEndPoint)taken.LocalEndpoint).Port;
            Log log = new Log();
            new MyTcpServer<Log, ChatAgent<Log>>(port, IPAddress.Loopback, log).StartServer();
            Net.Until(() => { lock (log.Lines) return log.Lines.Any(l => l.StartsWith("The server on port " + port + " cannot listen")); });
            taken.Stop();
        }
    }
}
