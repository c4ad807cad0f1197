using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace PokerClass {

    public class Card {

        /// <summary>
        /// Rank and Suit values are used directly as array indexes in HandAnalysis, so their order
        /// and zero base must stay.
        /// </summary>
        public enum Rank { TWO = 0, THREE = 1, FOUR = 2, FIVE = 3, SIX = 4, SEVEN = 5, EIGHT = 6, NINE = 7, TEN = 8, JACK = 9, QUEEN = 10, KING = 11, ACE = 12 }; //ACE is high > KING
        public Rank rank;
        public static int DECKSIZE = 52;
        public static Rank[] Ranks = { Rank.TWO, Rank.THREE, Rank.FOUR, Rank.FIVE, Rank.SIX, Rank.SEVEN, Rank.EIGHT, Rank.NINE, Rank.TEN, Rank.JACK, Rank.QUEEN, Rank.KING, Rank.ACE };

        public enum Suit { CLUBS = 0, DIAMONDS = 1, HEARTS = 2, SPADES = 3 };
        public Suit suit;
        public static Suit[] Suits = { Suit.CLUBS, Suit.DIAMONDS, Suit.HEARTS, Suit.SPADES };
        public Card(Rank rank, Suit suit) {
            this.rank = rank;
            this.suit = suit;
        }
        public string CardString() {
            return rank + " of " + suit;
        }
        public int SuitInt() {
            return (int)suit;
        }
        public int RankInt() {
            return (int)rank;
        }
        /// <summary>
        /// Ordered deck: grouped by rank from two to ace, suits within each rank in Suits order.
        /// </summary>
        public static List<Card> getAllCards() {
            List<Card> all = new List<Card>();

            //There are 52 cards in the deck.
            //We consider each rank, and for each rank,
            //we add four cards of each suit.
            foreach(Rank rank in Ranks) {
                foreach(Suit suit in Suits) {
                        all.Add(new Card(rank, suit));
                }
            }

            return all;
        }

        public static List<Card> getShuffledCards() {
            List<Card> all = new List<Card>();
            List<Card> shuffled = new List<Card>();
            //There are 52 cards in the deck.
            //We consider each rank, and for each rank,
            //we add four cards of each suit.
            foreach(Rank rank in Ranks) {
                foreach(Suit suit in Suits) {
                    all.Add(new Card(rank, suit));
                }
            }

            //Shuffle
            RandomNumberGenerator picker = RandomNumberGenerator.Create();
            byte[] randomBytes = new byte[4];
            int index = 0;
            while(all.Count > 0) {
                picker.GetBytes(randomBytes);
                index = (int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)all.Count);
                shuffled.Add(all[index]);
                all.RemoveAt(index);
            }
            return shuffled;
        }
    }
}
