/*
 * Tests hand evaluation on seven-card hands written as short strings: the hand type, the ranks
 * kept for tie-breaks, which of two hands wins, and the ordered and shuffled decks. Hand assumes
 * rank index 0 is TWO and suits run clubs, diamonds, hearts, spades, and the deck order checked
 * below matches that.
 */
using System.Linq;
using PokerClass;
using Xunit;

namespace Poker_Server.Tests
{
    public class CardTests
    {
        // "Ah Td 2c": rank from 23456789TJQKA, suit from cdhs.
        static Card[] Hand(string cards)
        {
            // Each card's rank and suit are the positions of its two characters in these strings,
            // so "Td" gives rank 8 and suit 1.
            return cards.Split(' ').Select(c => new Card((Card.Rank)"23456789TJQKA".IndexOf(c[0]),
                (Card.Suit)"cdhs".IndexOf(c[1]))).ToArray();
        }

        /// <summary>
        /// In each row the best five of the seven cards make the type, and the second straight is
        /// ace-low, five down to ace.
        /// </summary>
        [Theory]
        [InlineData("9h 8h 7h 6h 5h Ac Kd", HandAnalysis.HandType.STRAIGHTFLUSH)]
        [InlineData("9c 9d 9h 9s Kd 2c 3d", HandAnalysis.HandType.FOUROFAKIND)]
        [InlineData("9c 9d 9h Ks Kd 2c 3d", HandAnalysis.HandType.FULLHOUSE)]
        [InlineData("Ah 9h 7h 4h 2h Kc Qd", HandAnalysis.HandType.FLUSH)]
        [InlineData("Ah Kd Qc Js Th 3c 2d", HandAnalysis.HandType.STRAIGHT)]
        [InlineData("5h 4d 3c 2s Ah 9c Jd", HandAnalysis.HandType.STRAIGHT)]
        [InlineData("9c 9d 9h Ks 2d 4c 7s", HandAnalysis.HandType.THREEOFAKIND)]
        [InlineData("9c 9d Kh Ks 2d 4c 7s", HandAnalysis.HandType.TWOPAIR)]
        [InlineData("9c 9d Kh Js 2d 4c 7s", HandAnalysis.HandType.PAIR)]
        [InlineData("Ac 9d Kh Js 2d 4c 7s", HandAnalysis.HandType.HIGHCARD)]
        public void ClassifiesSevenCards(string cards, HandAnalysis.HandType type)
        {
            Assert.Equal(type, new HandAnalysis(Hand(cards)).handType);
        }

        [Fact]
        public void GivesRanksStraightTopFlushRanksAndKickers()
        {
            HandAnalysis twoPair = new HandAnalysis(Hand("9c 9d Kh Ks 2d 4c 7s"));
            Assert.Equal((int)Card.Rank.KING, twoPair.mostFrequentRank);
            Assert.Equal((int)Card.Rank.NINE, twoPair.secondMostFrequentRank);
            // Two pair keeps the higher pair first and one kicker: of 2, 4 and 7, only the 7 fills
            // the fifth card.
            Assert.Equal(new[] { (int)Card.Rank.SEVEN }, twoPair.kickers);

            HandAnalysis pair = new HandAnalysis(Hand("9c 9d Kh Js 2d 4c 7s"));
            // A pair keeps three kickers as rank numbers, highest first: K, J and 7 are 11, 9 and
            // 5.
            Assert.Equal(new[] { 11, 9, 5 }, pair.kickers);

            Assert.Equal((int)Card.Rank.ACE, new HandAnalysis(Hand("Ah Kd Qc Js Th 3c 2d")).straightHighCard);
            Assert.Equal((int)Card.Rank.FIVE, new HandAnalysis(Hand("5h 4d 3c 2s Ah 9c Jd")).straightHighCard);
            Assert.Equal((int)Card.Rank.NINE, new HandAnalysis(Hand("9h 8h 7h 6h 5h Ac Kd")).straightHighCard);

            HandAnalysis flush = new HandAnalysis(Hand("Ah 9h 7h 4h 2h Kc Qd"));
            // flushRanks is indexed by rank and is true for the flush suit's cards, so A, 9, 7, 4
            // and 2 give 12, 7, 5, 2 and 0.
            Assert.Equal(new[] { 0, 2, 5, 7, 12 }, Enumerable.Range(0, 13).Where(r => flush.flushRanks[r]));
        }

        [Fact]
        public void DetermineWinnerComparesTypesThenKickers()
        {
            Card[] flush = Hand("Ah 9h 7h 4h 2h Kc Qd"), straight = Hand("Ah Kd Qc Js Th 3c 2d");
            // determineWinner returns 0 when the first hand wins, 1 when the second does and -1 on
            // a tie.
            Assert.Equal(0, PokerDynamics<Log>.determineWinner(flush, straight));
            Assert.Equal(1, PokerDynamics<Log>.determineWinner(straight, flush));
            // The board plays for both.
            Assert.Equal(-1, PokerDynamics<Log>.determineWinner(Hand("2c 3d Ah Kh Qh Jh Th"), Hand("2d 3c Ah Kh Qh Jh Th")));

            // Both hands hold nines with J, 7 and 4, so the ace against the king as top kicker
            // decides.
            Card[] ninesAceKicker = Hand("9c 9d Ah Js 2d 4c 7s"), ninesKingKicker = Hand("9h 9s Kh Js 2d 4c 7s");
            Assert.Equal(0, PokerDynamics<Log>.determineWinner(ninesAceKicker, ninesKingKicker));
            Assert.Equal(1, PokerDynamics<Log>.determineWinner(ninesKingKicker, ninesAceKicker));
        }

        [Fact]
        public void DeckHoldsFiftyTwoCardsInOrderAndShuffled()
        {
            var all = Card.getAllCards();
            Assert.Equal(52, all.Select(c => c.CardString()).Distinct().Count());
            Assert.Equal("TWO of CLUBS", all[0].CardString());
            Assert.Equal("TWO of DIAMONDS", all[1].CardString());
            Assert.Equal("THREE of CLUBS", all[4].CardString());
            Assert.Equal("ACE of SPADES", all[51].CardString());

            var shuffled = Card.getShuffledCards().Select(c => c.CardString()).ToList();
            Assert.Equal(all.Select(c => c.CardString()).OrderBy(s => s), shuffled.OrderBy(s => s));
            Assert.NotEqual(all.Select(c => c.CardString()), shuffled);
        }
    }
}
