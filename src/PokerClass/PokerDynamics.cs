using MyTcp;
using Poker_Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace PokerClass
{
    // Control Poker actions

    public class PokerDynamics<T> where T : IShowable
    {
        /// <summary>
        /// tableState++ moves through these in declared order, and the values are sent to clients
        /// as ints in GAME_STATE, so the order is part of the protocol.
        /// </summary>
        public enum TableState
        {
            INIT,
            PREFLOP_DEAL,
            PREFLOP_BET,
            FLOP_DEAL,
            FLOP_BET,
            TURN_DEAL,
            TURN_BET,
            RIVER_DEAL,
            RIVER_BET,
            FINAL,
            END
        }

        // Game State and deck related properties
        public TableState tableState = TableState.INIT;
        public Card[] board;
        public Card[][] hole = new Card[9][];
        Card[][] playerHands = new Card[9][];
        public List<Card> shuffledDeck;

        // Used for blinds
        public static int SMALLBLIND = 10;
        public static int BIGBLIND = 20;

        /// <summary>
        /// players is nulled as seats fold or lose the showdown. backupArr is the caller's array
        /// itself, so it keeps every seated agent, including ones who sit down mid-round, for
        /// balances and broadcasts.
        /// </summary>
        public PokerAgent<T>[] players;
        public PokerAgent<T>[] backupArr;

        // Dealer Button moves in a post flop betting round
        public int numberOfPlayers = 0;
        public bool awaitAct; // bet action
        public int seatToAct;
        public int dealerButton; // post flop betting round START
        public int[] inPot = new int[9]; // All indices = 0 -> Seat No = Index
        public bool[] played = new bool[9]; // All indices = False -> Seat No = Index


        // Related to jackpot and pot size
        public int jackPot = 0;
        public int currentBet = 0;


        public PokerDynamics(int dealerButtonInput, PokerAgent<T>[] playersInput)
        {
            dealerButton = dealerButtonInput;

            // Copy the given array into players and backupArr array
            backupArr = playersInput;
            // A shallow clone holds the same agents, but nulling an entry here leaves backupArr
            // untouched. Seats taken later are never dealt in.
            players = (PokerAgent<T>[])playersInput.Clone();


            // Receives the array of PokerAgents from the server
            Thread gameThread = new Thread(PokerCore);
            gameThread.Start();
        }
        
        public void PokerCore()
        {
            // Each stage handler advances tableState itself. givePrice and givePrices jump
            // straight to END, which ends the loop.
            while (tableState != TableState.END) // Hold on to this value
            {
                if (!awaitAct)
                {
                    switch(tableState)
                    {
                        case TableState.INIT:
                            dealCard();
                            break;

                        case TableState.PREFLOP_DEAL:
                            notifyCards();
                            break;

                        case TableState.PREFLOP_BET:
                            takeBets();
                            break;

                        case TableState.FLOP_DEAL:
                            notifyCards();
                            break;

                        case TableState.FLOP_BET:
                            takeBets();
                            break;

                        case TableState.TURN_DEAL:
                            notifyCards();
                            break;

                        case TableState.TURN_BET:
                            takeBets();
                            break;

                        case TableState.RIVER_DEAL:
                            notifyCards();
                            break;

                        case TableState.RIVER_BET:
                            takeBets();
                            break;

                        case TableState.FINAL:
                            determineWinner();
                            break;

                        default:
                            break;
                        
                    }
                }
            }

            endRound();
        }

        /// <summary>
        /// Deals two hole cards per occupied seat in seat order, then all five board cards up
        /// front; they are revealed stage by stage. Example: 4 players take 8 cards plus 5, 13 in
        /// all.
        /// </summary>
        public void dealCard()
        {
            // How many players are there?
            foreach(PokerAgent<T> pokerAgent in players)
            {
                if (pokerAgent != null)
                    numberOfPlayers += 1;
            }

            // Update Players Money 
            UpdateBalance();

            // Notify Players which state we are in
            SendTableState();

            // Shuffle cards
            shuffledDeck = Card.getShuffledCards();

            // Assign cards to players
            for (int i = 0; i < 9; i++)
            {
                if (players[i] != null)
                {
                    hole[i] = new Card[2];
                    hole[i][0] = shuffledDeck[0];
                    hole[i][1] = shuffledDeck[1];

                    // Removing dealt cards keeps index 0 as the next card to deal.
                    shuffledDeck.RemoveRange(0, 2);
                }
            }

            board = new Card[5];
            board[0] = shuffledDeck[0];
            board[1] = shuffledDeck[1];
            board[2] = shuffledDeck[2];
            board[3] = shuffledDeck[3];
            board[4] = shuffledDeck[4];

            shuffledDeck.RemoveRange(0, 5);


            // * End of stage 1/9 - Stop here
            tableState++;
        }

        public void notifyCards()
        {
            // Notify agents threads which state we are in
            SendTableState();

            switch (tableState)
            {
                // Notify players of the cards they hold
                case TableState.PREFLOP_DEAL:
                    for (int i = 0; i < 9; i++)
                    {
                        if (players[i] != null)
                        {
                            SendHole(i);
                        }
                    }
                    break;

                // Notify All of the current table cards
                case TableState.FLOP_DEAL:
                    BoardThree();
                    break;

                // Notify All of the current table cards
                case TableState.TURN_DEAL:
                    BoardOne(3);
                    break;

                // Notify All of the current table cards
                case TableState.RIVER_DEAL:
                    BoardOne(4);
                    break;

                // An unexpected state is reported, but tableState still advances.
                default:
                    processError();
                    break;
            }

            tableState++;
        }

        public void takeBets()
        {
            // Notify agents threads which state we are in
            SendTableState();

            switch(tableState)
            {
                // pre-flop: blinds + next player gets a bet
                case TableState.PREFLOP_BET:


                    // Who is supposed to put the small blind?
                    // A. Find the next player 
                    seatToAct = (dealerButton + 1) % 9;
                    // Skips empty seats. At least one occupied seat is required, or this never
                    // ends.
                    while (players[seatToAct] == null)
                    // everytime this loop is entered. the player has not put the blind
                        seatToAct = (seatToAct + 1) % 9;

                    // B. Put the blind (we do not wait for her to choose)
                    inPot[seatToAct] = SMALLBLIND;
                    jackPot += SMALLBLIND;
                    backupArr[seatToAct]._balance -= SMALLBLIND;


                    // C. Let server know about it
                    SendBet(seatToAct, inPot[seatToAct],
                        backupArr[seatToAct]._balance);

                    // Who is supposed to put the big blind?
                    // A. Find the next player
                    seatToAct = (seatToAct + 1) % 9;
                    while (players[seatToAct] == null)
                        seatToAct = (seatToAct + 1) % 9;

                    // B. Put the BIGblind (we do not wait for her to choose)
                    inPot[seatToAct] = BIGBLIND;
                    jackPot += BIGBLIND;
                    backupArr[seatToAct]._balance -= BIGBLIND;

                    // C. Let server know about it
                    SendBet(seatToAct, inPot[seatToAct],
                        backupArr[seatToAct]._balance);


                    // BigBlind is the current bet
                    currentBet = BIGBLIND;

                    // Find the next player - who is up to act 
                    seatToAct = (seatToAct + 1) % 9;

                    // We can get a bet now!
                    takeABet();
                    break;


                // post-flop: Start at the small blind
                case TableState.FLOP_BET:
                case TableState.TURN_BET:
                case TableState.RIVER_BET:

                    // Post-flop action starts at the first occupied seat after the button, with no
                    // blinds.
                    seatToAct = (dealerButton + 1) % 9;
                    while (players[seatToAct] == null)
                        // everytime this loop is entered. the player has not put the blind
                        seatToAct = (seatToAct + 1) % 9;

                    // zero bet ensures that the current player has
                    // at least one chance to bet (if there is no current bet)
                    currentBet = 0;
                    takeABet();

                    break;
                default:
                    processError();
                    break;
            }

            // takeABet can end the round early through checkPrematureWinner, which sets END.
            // Advancing past END would give a state the main loop never stops at, so the stage
            // only advances when the round is still running.
            if(tableState != TableState.END)
            {
                tableState++;
                SendJackpot();
            }


            // * End of stage 2/9 - End of stage 4/9 - End of stage 6/9 - End of stage 8/9 - Stop here
        }

        /// <summary>
        /// Cycles seats until every remaining player has acted at least once and has exactly
        /// currentBet in. A zero bet against a nonzero currentBet is a fold, a zero bet against
        /// zero is a check, and a bet below currentBet is asked for again.
        /// </summary>
        public void takeABet()
        {
            // While its my chance
            while (tableState != TableState.END)
            {

                // Is there a player there?
                if (players[seatToAct] != null)
                {


                    // is her bet matched?
                   if ((inPot[seatToAct] != currentBet || played[seatToAct] == false)) // She can still change her mind
                    {
                        players[seatToAct].GetBet();

                        // Wait on bet to be placed
                        while (players[seatToAct]._action != PlayerAction.BetPlaced) ;
                            // Possible improvement here. Rather than slowing down the local thread
                            // *we could have a timer hold a queue of updates which needs to be send
                            // *with according to capacity

                        int bet = players[seatToAct]._bet;

                        // No need to match the bet, she can choose fold or check ( betting zero)
                        // bet = 0 if she joins the current bet
                        if (bet == 0 && currentBet != 0)
                        {

                            // get player info and pass it to the clients
                            SendBet(seatToAct, bet, backupArr[seatToAct]._balance);
                            // Folding nulls the seat in players only; chips already added to
                            // jackPot stay in the pot and backupArr keeps the agent for
                            // broadcasts.
                            players[seatToAct] = null; // remove from the game                       
                            checkPrematureWinner();
                        }
                        else if (bet >= currentBet) // players bet must be at least the currentBet
                        {
                            // A bet is the player's total for this round, not an increment, so
                            // only the difference is charged. Example: small blind with inPot 10
                            // answers 20 against currentBet 20 and pays 10 more.
                            jackPot += (bet - inPot[seatToAct]);
                            backupArr[seatToAct]._balance -= (bet - inPot[seatToAct]);

                            SendBet(seatToAct, bet, backupArr[seatToAct]._balance);
                            
                            // Only bets of at least currentBet reach here, so currentBet never
                            // drops. A raise leaves the others with inPot below it, and they are
                            // asked again.
                            this.currentBet = bet;
                            inPot[seatToAct] = bet;
                            played[seatToAct] = true;
                        }
                        else
                        {
                            // Ask the same player again
                            continue;
                        }
                    }
                    else
                    {
                        // Every bet is matched
                        break;
                    }
                }

                // Find the next player - who is still in the game
                seatToAct = (seatToAct + 1) % 9; 
            }

            // Reset bet array
            for (int i = 0; i < 9; i++)
            {
                // Blinds sit in inPot, so this reset also clears them before the next betting
                // round.
                inPot[i] = 0;
                played[i] = false;
            }
        }

        public void checkPrematureWinner()
        {
            // Find out whether there is a premature winner
            // ---------------------------------------------
            // (only if there is a premature winner is this check losing its charme)

            // Start Count Positive
            int count_positive = 0;

            foreach (PokerAgent<T> s in players)
            {
                if (s != null)
                    count_positive += 1;
            }


            if (count_positive == 1)
            {
                foreach (PokerAgent<T> s in players)
                {
                    if (s != null)
                        givePrice(s);
                }
            }
        }

        public void determineWinner()
        {
            // Notify agents threads which state we are in
            SendTableState();

            // // Construct the board for each player
            for (int i = 0; i < 9; i++)
            {
                // the player has not folded yet
                if (players[i] != null)
                {
                    playerHands[i] = new Card[7];

                    // Copy the player cards into the array of hands
                    playerHands[i][0] = hole[i][0];
                    playerHands[i][1] = hole[i][1];

                    // Copy board cards into the player's hands
                    for (int j = 0; j < 5; j++)
                    {
                        playerHands[i][j + 2] = board[j];
                    }
                }
            }

            // Determine winning player
            for (int i = 0; i < 9; i++)
            {
                // Every pair of remaining hands is compared once, and the loser is removed. Ties
                // keep both, so all survivors share the pot.
                for (int j = i+1; j < 9; j++)
                {
                    // Both players are still in the game
                    if(players[i] != null && players[j] != null)
                    {
                        switch(determineWinner(playerHands[i],playerHands[j]))
                        {
                            case 0:
                                players[j] = null;
                                break;
                            case 1:
                                players[i] = null;
                                break;
                            default:
                                break; 
                        }
                    }
                }
            }

            givePrices();
        }

        /// <summary>
        /// Returns 0 if hand1 wins, 1 if hand2 wins, -1 on a tie.
        /// </summary>
        public static int determineWinner(Card[] hand1, Card[] hand2)
        {
            // Determine the type of the highest poker hand that 
            // both players can construct
            HandAnalysis h1 = new HandAnalysis(hand1);
            HandAnalysis h2 = new HandAnalysis(hand2);

            // 1. highest poker hand wins 
            if (h1.handType > h2.handType)
            {
                return 0;
            }

            if (h2.handType > h1.handType)
            {
                return 1;
            }

            // Both have the same poker hand

            // 2. Check Straight, then straight flush    
            if (h1.handType == HandAnalysis.HandType.STRAIGHT || 
                h1.handType == HandAnalysis.HandType.STRAIGHTFLUSH)
            {
                // The player with higher card wins
                if (h1.straightHighCard > h2.straightHighCard)
                {
                    return 0;
                }

                if (h2.straightHighCard > h1.straightHighCard)
                {
                    return 1;
                }

                // Straight and Flush are non-distinguishable
                return -1;
            }

            // 3. Check Flush
            if (h1.handType == HandAnalysis.HandType.FLUSH)
            {
                int flushRank = 0;

                // Walks ranks from ACE down. The first rank held by only one hand decides, and
                // five shared ranks are a tie. The last branch is reached only when h1 lacks the
                // rank.
                for (int i = (int)Card.Rank.ACE; i >= 0; --i) // Start from the ace
                {
                    // Both have higher Ace
                    if (h1.flushRanks[i] == true && h2.flushRanks[i] == true)
                    {
                        flushRank++;

                        // Both have Flush Ace
                        if (flushRank == 5)
                        {
                            return -1;
                        }
                    }

                    // First has higher Ace 
                    else if (h1.flushRanks[i] == true && h2.flushRanks[i] == false)
                    {
                        return 0;
                    }

                    // second has higher Ace        
                    else if (h2.flushRanks[i] == true)
                    {
                        return 1;
                    }
                }

                return -1;
            }

            // 4. Check High Card, Pair, 3-of-a-kind, 4-of-a-kind
            if (h1.handType == HandAnalysis.HandType.HIGHCARD || 
                h1.handType == HandAnalysis.HandType.PAIR ||
                h1.handType == HandAnalysis.HandType.THREEOFAKIND ||
                h1.handType == HandAnalysis.HandType.FOUROFAKIND)
            {
                // The player only wins if she has all the cards that the other player
                // has plus other cards which are more valuable
                if (h1.mostFrequentRank > h2.mostFrequentRank) // achieved by examining only 5 cards
                {
                    return 0;
                }

                if (h2.mostFrequentRank > h1.mostFrequentRank)
                {
                    return 1;
                }

                return kickerTest(h1, h2);
            }

            // 5. Check Two Pair and Full House
            if (h1.handType == HandAnalysis.HandType.TWOPAIR || 
                h1.handType == HandAnalysis.HandType.FULLHOUSE)
            {
                // The player only wins if she has all the cards that the other player
                // has plus other cards which are more valuable
                if (h1.mostFrequentRank > h2.mostFrequentRank)
                {
                    return 0;
                }

                if (h2.mostFrequentRank > h1.mostFrequentRank)
                {
                    return 1;
                }

                // For two pair this is the lower pair, e.g. kings and fives beats kings and fours.
                if (h1.secondMostFrequentRank > h2.secondMostFrequentRank)
                {
                    return 0;
                }

                if (h2.secondMostFrequentRank > h1.secondMostFrequentRank)
                {
                    return 1;
                }

                return kickerTest(h1, h2);
            }

            // Kickers are equally ranked - Both are candidate hands
            return -1;
        }

        // Compare the kickers of both hands, the bigger kicker wins
        public static int kickerTest(HandAnalysis h1, HandAnalysis h2)
        {
            // Index 0 is compared first. h2.kickers must be at least as long as h1.kickers.
            for (int i = 0; i < h1.kickers.Length; i++)
            {

                if (h1.kickers[i] > h2.kickers[i])
                {
                    return 0;
                }

                if (h1.kickers[i] < h2.kickers[i])
                {
                    return 1;
                }
            }

            // If both the current poker hand and the kickers are equally ranked
            // ------------------------------------------------
            // Both hands are candidate hands -> Split Pot
            return -1;
        }

        /// <summary>
        /// Single winner takes the whole pot. The pot is broadcast before it is zeroed so clients
        /// see the amount won.
        /// </summary>
        public void givePrice(PokerAgent<T> winner)
        {
            
            // We found the winner
            SendWinner(winner._seat);
            SendJackpot();
            // Give price to the player
            backupArr[winner._seat]._balance += jackPot;
            jackPot = 0;

            // End the Round
            tableState = TableState.END;

        }

        /// <summary>
        /// Splits the pot evenly among the players left after the showdown. Example: pot 100 with 3
        /// winners pays 33 each, and the 1 left over goes to the first winner after the button.
        /// </summary>
        public void givePrices()
        {
            int activePlayers = 0;
            foreach(PokerAgent<T> s in players)
            {
                if (s != null)
                    activePlayers += 1;
            }
            int[] winners = new int[activePlayers];

            int j = 0;
            foreach(PokerAgent<T> s in players)
            {
                if (s != null)
                {
                    winners[j] = s._seat;
                    j++;
                }
            }

            // Survivors all tied, and differing hand types never tie, so the last survivor's hand
            // type stands for every winner.
            HandAnalysis h = null;
            // Give price to the player
            for (int i = 0; i < 9; i++)
            {
                if (players[i] != null)
                {
                    h = new HandAnalysis(playerHands[i]);
                    backupArr[i]._balance += jackPot / activePlayers;
                }
            }
            // The odd chips of a split pot go to the first winner after the dealer button
            int oddChipSeat = (dealerButton + 1) % 9;
            while (players[oddChipSeat] == null)
                oddChipSeat = (oddChipSeat + 1) % 9;
            backupArr[oddChipSeat]._balance += jackPot % activePlayers;

            WinnerHole(winners, activePlayers, h.handType);
            // Update pot size and money
            SendJackpot();
            // Zeroed only after SendJackpot so clients receive the amount just paid.
            jackPot = 0;

            // End the Round
            tableState = TableState.END;
        }

        // Clean everything and wait for a legit POKER_START message
        public void endRound()
        {
            UpdateBalance();
            SendTableState();
            // _room is shared by all agents, so this lets the host start the next round.
            PokerAgent<T>._room = RoomStatus.Waiting;
        }

        public PokerAgent<T> getAliveAgent()
        {
            foreach (PokerAgent<T> player in players)
            {
                if (player != null)
                    return player;
            }

            return null;
        }

        // Send Error Message
        public void processError()
        {
            // showMessage ignores the seat and always writes to the window of the agent in seat 0.
            showMessage("An error has occured at " + tableState.ToString(), 9);
        }

        public void showMessage(string message, int seat)
        {
            backupArr[0]._windowRef.ShowMessage(message);
        }

        /// <summary>
        /// Goes through backupArr, so folded players and mid-round arrivals still receive table
        /// messages.
        /// </summary>
        public void SendAll(byte[] message)
        {
            foreach (PokerAgent<T> agent in backupArr)
            {
                if (agent != null)
                    agent.SendWait(message);
            }
        }

        /// <summary>
        /// All messages are 4-byte ints in the machine's byte order; WINNER is header plus seat, 8
        /// bytes.
        /// </summary>
        public void SendWinner(int seat)
        {
            byte[] WinnerMsg = new byte[8];

            Buffer.BlockCopy(BitConverter.GetBytes((int)ServerMessageHeader.WINNER), 0, WinnerMsg, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(seat), 0, WinnerMsg, 4, 4);

            SendAll(WinnerMsg);
        }

        /// <summary>
        /// FLOP_CARDS: header, then suit and rank for board 0..2, 28 bytes.
        /// </summary>
        public void BoardThree()
        {
            // Each card contains 2 integers
            byte[] TableCards = new byte[(3 * 2 * 4) + 4];

            Buffer.BlockCopy(BitConverter.GetBytes((int)ServerMessageHeader.FLOP_CARDS), 0, TableCards, 0, 4);

            for (int i = 0; i < 3; i++)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(board[i].SuitInt()), 0, TableCards, 4 + (8 * i), 4);
                Buffer.BlockCopy(BitConverter.GetBytes(board[i].RankInt()), 0, TableCards, 8 + (8 * i), 4);
            }

            SendAll(TableCards);
        }

        /// <summary>
        /// TURN_RIVER: header, suit, rank, 12 bytes. card is 3 for the turn and 4 for the river.
        /// </summary>
        public void BoardOne(int card)
        {
            // Each card contains 2 integers
            byte[] TableCards = new byte[(1 * 2 * 4) + 4];

            Buffer.BlockCopy(BitConverter.GetBytes((int)ServerMessageHeader.TURN_RIVER), 0, TableCards, 0, 4);

            Buffer.BlockCopy(BitConverter.GetBytes(board[card].SuitInt()), 0, TableCards, 4, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(board[card].RankInt()), 0, TableCards, 8, 4);

            SendAll(TableCards);
        }

        /// <summary>
        /// PREFLOP_CARDS, 20 bytes, goes only to this seat's agent.
        /// </summary>
        public void SendHole(int seat)
        {
            // Each card contains 2 integers
            byte[] PlayerHole = new byte[(2 * 2 * 4) + 4];

            Buffer.BlockCopy(BitConverter.GetBytes((int)ServerMessageHeader.PREFLOP_CARDS), 0, PlayerHole, 0, 4);

            for (int i = 0; i < 2; i++)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(hole[seat][i].SuitInt()), 0, PlayerHole, 4 + (8 * i), 4);
                Buffer.BlockCopy(BitConverter.GetBytes(hole[seat][i].RankInt()), 0, PlayerHole, 8 + (8 * i), 4);
            }

            players[seat].SendWait(PlayerHole);
        }

        /// <summary>
        /// WIN_CARDS: header, count, hand type, then 20 bytes per winner (seat, suit, rank, suit,
        /// rank). Example: 2 winners give 52 bytes.
        /// </summary>
        public void WinnerHole(int[] winners, int num, HandAnalysis.HandType htype)
        {
            // Each card contains 2 integers
            byte[] PlayerHole = new byte[12 + (20 * num)];

            Buffer.BlockCopy(BitConverter.GetBytes((int)ServerMessageHeader.WIN_CARDS), 0, PlayerHole, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(num), 0, PlayerHole, 4, 4);
            Buffer.BlockCopy(BitConverter.GetBytes((int)htype), 0, PlayerHole, 8, 4);

            for(int i = 0; i < num; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    Buffer.BlockCopy(BitConverter.GetBytes(winners[i]), 0, PlayerHole, 12 + (20 * i), 4);
                    Buffer.BlockCopy(BitConverter.GetBytes(hole[winners[i]][j].SuitInt()), 0, PlayerHole, 16 + (20*i)+ (8 * j), 4);
                    Buffer.BlockCopy(BitConverter.GetBytes(hole[winners[i]][j].RankInt()), 0, PlayerHole, 20 + (20*i)+ (8 * j), 4);
                }
            }
            
            SendAll(PlayerHole);
        }

        /// <summary>
        /// CLIENT_BET, 16 bytes: seat, amount in the pot this round (0 on a fold), remaining
        /// balance.
        /// </summary>
        public void SendBet(int seat, int pot, int currentMoney)
        {
            byte[] ClientBet = new byte[(2 + 2) * 4];

            Buffer.BlockCopy(BitConverter.GetBytes((int)ServerMessageHeader.CLIENT_BET), 0, ClientBet, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(seat), 0, ClientBet, 4, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(pot), 0, ClientBet, 8, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(currentMoney), 0, ClientBet, 12, 4);

            SendAll(ClientBet);
        }

        public void SendJackpot()
        {
            byte[] Jackpot = new byte[8];

            Buffer.BlockCopy(BitConverter.GetBytes((int)ServerMessageHeader.JACKPOT), 0, Jackpot, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(jackPot), 0, Jackpot, 4, 4);

            SendAll(Jackpot);
        }

        public void SendTableState()
        {
            byte[] StateNotification = new byte[4 + 4];

            Buffer.BlockCopy(BitConverter.GetBytes((int)ServerMessageHeader.GAME_STATE), 0, StateNotification, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes((int)tableState), 0, StateNotification, 4, 4);

            SendAll(StateNotification);
        }

        // ::: MONEY_UPDATE :::
        // ---------------------------------------------
        // PACKAGE SIZE | byte[(2 + (2 * number_of_players)) * 4]
        // HEADER       | 12
        // NumberOfClients |1
        // Client N     | 1 :: 4 + 4
        public void UpdateBalance()
        {
            // Every seated agent, a newcomer too; the field counts only those dealt in.
            int numberOfPlayers = backupArr.Count(agent => agent != null);
            byte[] BalanceUpdate = new byte[8 + (8 * numberOfPlayers)];

            Buffer.BlockCopy(BitConverter.GetBytes((int)ServerMessageHeader.MONEY_UPDATE), 0, BalanceUpdate,
                                                                                    0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(numberOfPlayers), 0, BalanceUpdate,
                                                                                4, 4);

            int j = 0;
            foreach (PokerAgent<T> agent in backupArr)
            {

                if (agent != null)
                {
                    Buffer.BlockCopy(BitConverter.GetBytes(agent._seat), 0, BalanceUpdate, 8 + (8 * j), 4);
                    Buffer.BlockCopy(BitConverter.GetBytes(agent._balance), 0, BalanceUpdate, 12 + (8 * j), 4);
                    j++;
                }
            }

            SendAll(BalanceUpdate);
        }

        /// <summary>
        /// Sends a player seated mid-round all balances and the board cards already shown. RIVER
        /// stages, FINAL and END fall to the default of five.
        /// </summary>
        public void UpdateNewcomer(int seat)
        {
            int NumberOfInTableCards = 0;

            switch (tableState)
            {
                case TableState.INIT:
                case TableState.PREFLOP_DEAL:
                case TableState.PREFLOP_BET:
                    NumberOfInTableCards = 0;
                    break;
                case TableState.FLOP_DEAL:
                case TableState.FLOP_BET:
                    NumberOfInTableCards = 3;
                    break;
                case TableState.TURN_DEAL:
                case TableState.TURN_BET:
                    NumberOfInTableCards = 4;
                    break;
                case TableState.FINAL:
                default:
                    NumberOfInTableCards = 5;
                    break;
            }

            // ::: NEWCOMER :::
            // Every seated agent, the newcomer too; the field counts only those dealt in.
            int numberOfPlayers = backupArr.Count(agent => agent != null);
            // Example: 4 seated agents on the flop give 8 + 32 + 4 + 24 = 68 bytes.
            byte[] NewcomerUpdate = new byte[8 + (8 * numberOfPlayers) + 4 + (8 * NumberOfInTableCards)];

            Buffer.BlockCopy(BitConverter.GetBytes((int)ServerMessageHeader.NEWCOMER), 0, NewcomerUpdate,
                                                                                    0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(numberOfPlayers), 0, NewcomerUpdate,
                                                                                4, 4);

            // Update Balance
            int j = 0;
            foreach (PokerAgent<T> agent in backupArr)
            {

                if (agent != null)
                {
                    Buffer.BlockCopy(BitConverter.GetBytes(agent._seat), 0, NewcomerUpdate, 8 + (8 * j), 4);
                    Buffer.BlockCopy(BitConverter.GetBytes(agent._balance), 0, NewcomerUpdate, 12 + (8 * j), 4);
                    j++;
                }

            }

            // Update Card State
            Buffer.BlockCopy(BitConverter.GetBytes(NumberOfInTableCards), 0, NewcomerUpdate, 8 + (8 * numberOfPlayers), 4);

            // In order to deliver cards on the spectator's side, they have to be dealt in the server
            for (int i = 0; i < NumberOfInTableCards; i++)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(board[i].SuitInt()), 0, NewcomerUpdate, 12 + (8 * numberOfPlayers) + (8 * i), 4);
                Buffer.BlockCopy(BitConverter.GetBytes(board[i].RankInt()), 0, NewcomerUpdate, 16 + (8 * numberOfPlayers) + (8 * i), 4);
            }

            // Sent without waiting: this runs on the newcomer's own receive thread.
            backupArr[seat].Send(NewcomerUpdate);
        }
    }
}
