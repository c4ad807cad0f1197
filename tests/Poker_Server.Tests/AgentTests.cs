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
    }
}
