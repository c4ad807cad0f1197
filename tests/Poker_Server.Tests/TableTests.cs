/*
 * Plays whole heads-up hands over the wire between a host at seat 0 and a second client. It checks
 * blinds, the moving button, bet prompts, the pot, the showdown payout, folds, a player leaving
 * and a spectator sitting mid-hand. Host and Sit seat clients and wait on PokerAgent's static
 * table, PlayHand drives both clients at once, and Only and Cards pick messages and cards out of
 * what each client got. Players start with 1000 chips, with blinds of 10 and 20.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PokerClass;
using Xunit;

namespace Poker_Server.Tests
{
    // PokerAgent's table is static per closed generic type: each test that plays has a log type of its own.
    public class StartLog : Log { }
    public class ShowdownLog : Log { }
    public class FoldLog : Log { }
    public class NewcomerLog : Log { }
    public class LeaveLog : Log { }

    public class TableTests
    {
        /// <summary>
        /// These are the header values as they appear in the raw int arrays; the seat list, header
        /// 10, and GAME_STATE 10, which ends a hand, are written as a plain 10.
        /// </summary>
        const int GAME_STATE = 1, PREFLOP_CARDS = 2, FLOP_CARDS = 3, TURN_RIVER = 4, CLIENT_BET = 5, JACKPOT = 6,
            WINNER = 7, WIN_CARDS = 8, GET_BET = 11, MONEY_UPDATE = 12, NEWCOMER = 13;

        // The host at seat 0, as a client of a new server.
        internal static Client Host<L>(out int port) where L : Log, new()
        {
            Net.Serve<L, PokerAgent<L>>(new L(), out port);
            Client host = new Client(port);
            // The first client sends 0 like any other and is seated at 0, and the room turns
            // Waiting once that is done.
            host.Send(0);
            Net.Until(() => PokerAgent<L>._room == RoomStatus.Waiting);
            return host;
        }

        internal static Client Sit<L>(int port, int seat) where L : Log
        {
            Client c = new Client(port);
            c.Send(0);
            // A newcomer's 0 is answered with the free-seat list, header 10, before it names a
            // seat.
            Assert.Equal(10, c.Next()[0]);
            c.Send(seat);
            Net.Until(() => PokerAgent<L>._playerArr[seat] != null);
            return c;
        }

        internal static List<int[]>[] PlayHand(Client a, int[] aBets, Client b, int[] bBets)
        {
            // Both clients answer on their own tasks at the same time, as the hand needs replies
            // from both, and the 30 s limit turns a stalled hand into a failure instead of a hang.
            Task<List<int[]>> ta = Task.Run(() => a.Play(aBets)), tb = Task.Run(() => b.Play(bBets));
            Assert.True(Task.WaitAll(new Task[] { ta, tb }, 30000), "the hand stalled");
            return new[] { ta.Result, tb.Result };
        }

        static int[] Only(List<int[]> got, int header) { return got.Single(m => m[0] == header); }

        static Card[] Cards(int[] m, int from, int count)
        {
            // Cards travel as suit then rank, so a FLOP_CARDS message read from index 1 holds
            // three such pairs.
            return Enumerable.Range(0, count).Select(i => new Card((Card.Rank)m[from + 2 * i + 1], (Card.Suit)m[from + 2 * i])).ToArray();
        }

        [Fact]
        public void HostStartsOnlyWithoutSpectatorsAndTheButtonMoves()
        {
            Client host = Host<StartLog>(out int port);
            Client b = new Client(port);
            b.Send(0);
            b.Next();
            // The server lists an agent only after its first message is handled.
            Net.Until(() => PokerAgent<StartLog>._playerArr[0]._listRef.Count == 2);
            host.SendByte(1);
            // The pause gives a wrongly started hand time to send, and nothing pending for the
            // host shows that none began while seat 3 was a spectator.
            Thread.Sleep(300);
            Assert.Equal(RoomStatus.Waiting, PokerAgent<StartLog>._room);
            Assert.Equal(0, host.Tcp.Available);

            b.Send(3);
            Net.Until(() => PokerAgent<StartLog>._playerArr[3] != null);
            host.SendByte(1);
            // Button at seat 0: seat 3 posts the small blind and acts first, and folds.
            List<int[]>[] first = PlayHand(host, new int[0], b, new[] { 0 });
            // Seat 3 posts 10 of its 1000 and folds, so the host, having put in the big blind of
            // 20, wins 30 and holds 1010.
            Assert.Equal(new[] { CLIENT_BET, 3, 10, 990 }, first[0].First(m => m[0] == CLIENT_BET));

            Net.Until(() => PokerAgent<StartLog>._room == RoomStatus.Waiting);
            host.SendByte(1);
            // Button at seat 3: seat 0 posts the small blind.
            List<int[]>[] second = PlayHand(host, new[] { 0 }, b, new int[0]);
            // Seat 0 posts 10 of the 1010 it won, which leaves 1000.
            Assert.Equal(new[] { CLIENT_BET, 0, 10, 1000 }, second[0].First(m => m[0] == CLIENT_BET));
        }

        [Fact]
        public void HandPlaysToTheShowdownAndPaysTheBestHand()
        {
            Client host = Host<ShowdownLog>(out int port);
            Client b = Sit<ShowdownLog>(port, 3);
            host.SendByte(1);
            List<int[]>[] got = PlayHand(host, new int[0], b, new int[0]);
            List<int[]> a = got[0];

            // The hand opens with both seats' chips, given as count 2 and then seat and chips
            // pairs.
            Assert.Equal(new[] { MONEY_UPDATE, 2, 0, 1000, 3, 1000 }, a[0]);
            Assert.Equal(Enumerable.Range(0, 11), a.Where(m => m[0] == GAME_STATE).Select(m => m[1]));
            Assert.Equal(new[] { new[] { CLIENT_BET, 3, 10, 990 }, new[] { CLIENT_BET, 0, 20, 980 } }, a.Where(m => m[0] == CLIENT_BET).Take(2));
            // The small blind's call of 10 brings the pot to 40, and only checks follow, so every
            // JACKPOT reports 40.
            Assert.Equal(new[] { 40, 40, 40, 40, 40 }, a.Where(m => m[0] == JACKPOT).Select(m => m[1]));
            // Each player acts once a round: a call or a check.
            Assert.All(got, g => Assert.Equal(4, g.Count(m => m[0] == GET_BET)));

            Card[] board = Cards(Only(a, FLOP_CARDS), 1, 3).Concat(a.Where(m => m[0] == TURN_RIVER).SelectMany(m => Cards(m, 1, 1))).ToArray();
            Card[][] hands = got.Select(g => Cards(Only(g, PREFLOP_CARDS), 1, 2).Concat(board).ToArray()).ToArray();
            Assert.Equal(9, hands.SelectMany(h => h).Select(c => c.CardString()).Distinct().Count());
            int result = PokerDynamics<ShowdownLog>.determineWinner(hands[0], hands[1]);
            // The cards are random, so the winner is worked out locally, and a tie gives both
            // players.
            int[] winners = result == -1 ? new[] { 0, 1 } : new[] { result };

            // WIN_CARDS holds the winner count and the hand type, then for each winner its seat
            // and its two hole cards as four ints.
            int[] win = Only(a, WIN_CARDS);
            Assert.Equal(winners.Length, win[1]);
            Assert.Equal((int)new HandAnalysis(hands[winners[0]]).handType, win[2]);
            for (int i = 0; i < winners.Length; i++)
            {
                Assert.Equal(new[] { 0, 3 }[winners[i]], win[3 + 5 * i]);
                Assert.Equal(Only(got[winners[i]], PREFLOP_CARDS).Skip(1), win.Skip(4 + 5 * i).Take(4));
            }

            int[] money = a.Last(m => m[0] == MONEY_UPDATE);
            // The loser's 20 goes to the winner, giving 1020 against 980, while a split pot leaves
            // both at 1000.
            int[] expected = winners.Length == 2 ? new[] { 1000, 1000 } : result == 0 ? new[] { 1020, 980 } : new[] { 980, 1020 };
            Assert.Equal(new[] { MONEY_UPDATE, 2, 0, expected[0], 3, expected[1] }, money);
            Assert.Equal(new[] { GAME_STATE, 10 }, a.Last());
            // Apart from private hole cards and their own bet prompts, both players receive the
            // same messages.
            Assert.Equal(a.Where(m => m[0] != PREFLOP_CARDS && m[0] != GET_BET), got[1].Where(m => m[0] != PREFLOP_CARDS && m[0] != GET_BET));
        }

        [Fact]
        public void FoldsLeaveOneWinnerAndALowBetIsAskedAgain()
        {
            Client host = Host<FoldLog>(out int port);
            Client b = Sit<FoldLog>(port, 3);
            host.SendByte(1);
            // Seat 3 faces the big blind of 20: 5 is too low, 0 folds.
            List<int[]>[] got = PlayHand(host, new int[0], b, new[] { 5, 0 });
            List<int[]> a = got[0];

            // The bet of 5 is refused and asked for again, so seat 3 gets two prompts.
            Assert.Equal(2, got[1].Count(m => m[0] == GET_BET));
            Assert.Equal(new[] { CLIENT_BET, 3, 0, 990 }, a.Last(m => m[0] == CLIENT_BET));
            Assert.Equal(new[] { WINNER, 0 }, Only(a, WINNER));
            Assert.Equal(new[] { JACKPOT, 30 }, a.Last(m => m[0] == JACKPOT));
            Assert.DoesNotContain(a, m => m[0] == FLOP_CARDS || m[0] == WIN_CARDS);
            // The blinds of 10 and 20 make the pot of 30, so seat 0 ends at 1000 - 20 + 30 = 1010.
            Assert.Equal(new[] { MONEY_UPDATE, 2, 0, 1010, 3, 990 }, a.Last(m => m[0] == MONEY_UPDATE));
            Assert.Equal(new[] { GAME_STATE, 10 }, a.Last());
        }

        [Fact]
        public void PlayerWhoLeavesDuringAHandFoldsAndTheHandEnds()
        {
            Client host = Host<LeaveLog>(out int port);
            Client b = Sit<LeaveLog>(port, 3);
            // B leaves on GAME_STATE 1, before the blinds; it was to act first, facing the big blind.
            b.BeforeReply = seen => { if (seen.Last()[0] == GAME_STATE && seen.Last()[1] == 1) b.Tcp.Close(); };
            host.SendByte(1);
            // B's play is left running with its result unchecked, and the host's Play alone
            // decides when the hand is over.
            Task.Run(() => b.Play());
            List<int[]> a = host.Play();
            Assert.Equal(new[] { WINNER, 0 }, Only(a, WINNER));
            // The leaver loses its posted small blind, leaving seat 0 at 1000 + 10 and seat 3 at
            // 1000 - 10.
            Assert.Equal(new[] { MONEY_UPDATE, 2, 0, 1010, 3, 990 }, a.Last(m => m[0] == MONEY_UPDATE));
        }

        [Fact]
        public void SpectatorWhoSitsDuringAHandFollowsItAndPlaysTheNext()
        {
            Client host = Host<NewcomerLog>(out int port);
            Client b = Sit<NewcomerLog>(port, 3);
            Client d = new Client(port);
            int[] newcomer = null;
            Task<List<int[]>> dPlays = null;
            // D sits at seat 7 while B is asked for a bet on the flop.
            b.BeforeReply = seen =>
            {
                if (newcomer == null && seen.Last()[0] == GET_BET && seen.Any(m => m[0] == GAME_STATE && m[1] == 4))
                {
                    d.Send(0);
                    Assert.Equal(new[] { 10, 7, 1, 2, 4, 5, 6, 7, 8 }, d.Next());
                    d.Send(3);
                    d.ReadUntil("The seat is occupied");
                    d.Send(7);
                    // This read happens inside B's prompt, before B replies, so D joins between
                    // B's bet prompt and B's check.
                    newcomer = d.Next();
                    dPlays = Task.Run(() => d.Play());
                }
            };
            host.SendByte(1);
            List<int[]>[] got = PlayHand(host, new int[0], b, new int[0]);
            List<int[]> a = got[0];
            Assert.DoesNotContain(got[1], m => m[0] == NEWCOMER);

            // NEWCOMER gives three seats with their chips, the players at 980 after calling 20 and
            // the new seat at 1000, followed by the three flop cards.
            Assert.Equal(new[] { NEWCOMER, 3, 0, 980, 3, 980, 7, 1000, 3 }.Concat(Only(a, FLOP_CARDS).Skip(1)), newcomer);
            Assert.True(dPlays.Wait(10000));
            // D gets all that followed, from B's check on.
            Assert.Equal(a.SkipWhile(m => m[0] != GAME_STATE || m[1] != 4).Skip(1).Where(m => m[0] != GET_BET), dPlays.Result);
            // The final chips list, read at every even index from 2, includes seat 7 beside the
            // two seats that played.
            Assert.Equal(new[] { 0, 3, 7 }, a.Last(m => m[0] == MONEY_UPDATE).Where((v, i) => i >= 2 && i % 2 == 0));

            Net.Until(() => PokerAgent<NewcomerLog>._room == RoomStatus.Waiting);
            host.SendByte(1);
            dPlays = Task.Run(() => d.Play());
            PlayHand(host, new int[0], b, new int[0]);
            Assert.True(dPlays.Wait(10000));
            // In the next hand D is dealt in and gets its own hole cards once.
            Assert.Single(dPlays.Result, m => m[0] == PREFLOP_CARDS);
        }
    }
}
