using System;
using System.Linq;

namespace PokerClass {
    /// <summary>
    /// Classifies a hand and its kickers in the constructor; expects the seven cards of hole and
    /// board, all distinct.
    /// </summary>
    public class HandAnalysis {

        public enum HandType { STRAIGHTFLUSH = 8, FOUROFAKIND = 7, FULLHOUSE = 6, FLUSH = 5, STRAIGHT = 4, THREEOFAKIND = 3, TWOPAIR = 2, PAIR = 1, HIGHCARD = 0 };
        //Every hand gets one of the above values.

        //Data members that pertain to the type of hand.
        public HandType handType;

        //Actual tells you if the hand can be classified as a <something>
        private bool containsFlush;
        private int flushSuit; //Only valid if containsFlush is true.
        public bool[] flushRanks; //The ranks in the flush that are used.
        private bool containsStraightFlush; //Existence of both straight and flush.
        private bool containsStraight;
        public int straightHighCard; //Only valid if containsStraight is true.
        public int mostFrequentRank; //Rank that shows up the most.
        public int secondMostFrequentRank; //Rank that shows up the second most. Only valid for full house and two pair.

        //Constructor takes an array of seven cards(the hole and board combined)
        public HandAnalysis(Card[] cards) {
            // The array is kept by reference, not copied; testFlushRanks reads it again.
            this.cards = cards;

            suitCounts = new int[Card.Suits.Length];
            rankCounts = new int[Card.Ranks.Length];

            //Count the number of cards in each suit, count the number of cards
            //of each rank.
            for(int i=0; i<cards.Length; ++i) {
                suitCounts[(int)cards[i].suit]++;
                rankCounts[(int)cards[i].rank]++;
            }

            //Perform all of the tests.
            //Test for existence of flush.
            testContainsFlush();

            //If there is a flush, we limit the tests.
            if(containsFlush) {
                // flushRanks holds only the flush suit's ranks, so a straight built from mixed
                // suits does not count as a straight flush.
                testFlushRanks();
                testContainsStraightFlush();
                if(containsStraightFlush) {
                    //Straight Flush.
                    handType = HandType.STRAIGHTFLUSH;
                    // Returns before the rank frequencies are set, so mostFrequentRank is not
                    // filled in for a straight flush.
                    testKickers();
                    return;
                }
            }

            //For the rest, we test for 4 of a kind, full house, 3 of a kind, two pair, pair,
            //high card, (flush), and straight.

            //Set the mostFrequentRank, second
            mostFrequentRank = -1;
            secondMostFrequentRank = -1;
            for(int i=0; i<rankCounts.Length; ++i) {
                // Using >= means ties go to the higher rank, since ranks are scanned from low to
                // high. Example: two 9s and two Ks give most = K, second = 9.
                if(mostFrequentRank == -1 || rankCounts[i] >= rankCounts[mostFrequentRank]) { //If this is the first found rank, or is most frequent so far...
                    secondMostFrequentRank = mostFrequentRank;
                    mostFrequentRank = i;
                }
                else if(secondMostFrequentRank == -1 || rankCounts[i] >= rankCounts[secondMostFrequentRank]) {
                    secondMostFrequentRank = i;
                }
            }

            testContainsStraight();

            // The checks run in descending hand strength, so the first one that matches wins.
            if(rankCounts[mostFrequentRank] == 4) {
                handType = HandType.FOUROFAKIND;
            }
            else if(rankCounts[mostFrequentRank] == 3 && rankCounts[secondMostFrequentRank] >= 2) { //If we find a three of a kind, we check two of a kind for full house.
                handType = HandType.FULLHOUSE;
            }
            else if(containsFlush) {
                handType = HandType.FLUSH;
            }
            else if(containsStraight) {
                handType = HandType.STRAIGHT;
            }
            else if(rankCounts[mostFrequentRank] == 3) {
                handType = HandType.THREEOFAKIND;
            }
            else if(rankCounts[mostFrequentRank] == 2) {
                if(rankCounts[secondMostFrequentRank] == 2) {
                    handType = HandType.TWOPAIR;
                }
                else { 
                    handType = HandType.PAIR;
                }
            }
            else { //Top card high, rest for kickers.
                handType = HandType.HIGHCARD;
            }
            //Find the kickers.
            testKickers();
        }

        public void testContainsFlush() {
            for(int i=0; i<suitCounts.Length; ++i) {
                if(suitCounts[i] >= 5) {
                    containsFlush = true;
                    flushSuit = i;
                    return;
                }
            }
            containsFlush = false;
        }

        public void testContainsStraight() {
            //Tests from ace to six. We don't count ace as both high & low.
            int inarow = 0;
            // Scans downward from ace, so the first run of five is the highest straight.
            // straightHighCard is i+4, the top of the run found at i; for ranks 8..12 (ten to ace)
            // it is 12.
            for(int i=rankCounts.Length-1; i>=0; --i) {
                if(rankCounts[i] > 0) {
                    if(++inarow == 5) {
                        straightHighCard = i+4;
                        containsStraight = true;
                        return;
                    }
                }
                else {
                    inarow = 0;
                }
            }
            //Test for low straight.
            if(inarow == 4 && rankCounts[(int)Card.Rank.ACE] > 0) {
                straightHighCard = (int)Card.Rank.FIVE;
                containsStraight = true;
                return;
            }

            containsStraight = false;
        }

        public void testFlushRanks() {
            flushRanks = new bool[rankCounts.Length];
            for(int i=0; i<flushRanks.Length; ++i) {
                flushRanks[i] = false;
            }

            for(int i=0; i<cards.Length; ++i) {
                if((int)cards[i].suit == flushSuit) {
                    flushRanks[(int)cards[i].rank] = true;
                }
            }
        }

        public void testContainsStraightFlush() {
            int inarow = 0;
            for(int i=flushRanks.Length-1; i>=0; --i) {
                if(flushRanks[i]) {
                    if(++inarow == 5) {
                        straightHighCard = i+4;
                        containsStraightFlush = true;
                        return;
                    }
                }
                else {
                    inarow = 0;
                }
            }
            if(inarow == 4 && flushRanks[(int)Card.Rank.ACE]) {
                straightHighCard = (int)Card.Rank.FIVE;
                containsStraightFlush = true;
            } else {
                containsStraightFlush = false;
            }
        }

        private Card[] cards;
        private int[] suitCounts;
        private int[] rankCounts;

        //If there's a hand with a pair (including two-pair and three-of-a-kind)
        //and is the type of hand where it matters how good the kickers are,
        //this is the method that tests it.
        public int[] kickers; //The kickers are the ranks, not the cards.
        /// <summary>
        /// Kickers are ranks in descending order, used to break ties between hands of the same
        /// type.
        /// </summary>
        public void testKickers() {
            switch(handType) {
                case HandType.STRAIGHT:
                case HandType.FLUSH:
                case HandType.FULLHOUSE:
                case HandType.STRAIGHTFLUSH: {
                        kickers = new int[0];
                        break;
                    }
                case HandType.TWOPAIR: {
                        kickers = new int[1];
                        for(int i = rankCounts.Length-1; i>=0; --i) {
                            // With three pairs the third pair's rank can be the kicker, since it
                            // is the highest remaining rank.
                            if(((i != mostFrequentRank) && (i != secondMostFrequentRank) ) && (rankCounts[i] > 0)) {
                                kickers[0] = i;
                                return;
                            }
                        }
                        throw new Exception("Reached a strange place in HandAnalysis.");
                    }
                default: {
                        int kickerCount = 0;
                        // Count is 5 minus the size of the top group. Example: a pair gives 3
                        // kickers, trips give 2, quads give 1, high card gives 4 besides the top
                        // card.
                        kickers = new int[5 - rankCounts[mostFrequentRank]];
                        for(int i = rankCounts.Length - 1; i>=0; --i) {
                            if(i != mostFrequentRank && rankCounts[i] > 0) {
                                kickers[kickerCount++] = i;
                                if(kickerCount == kickers.Length) {
                                    return;
                                }
                            }
                        }
                        throw new Exception("Reached a strange place in HandAnalysis(2).");
                    }
            }
        }
    }
}
