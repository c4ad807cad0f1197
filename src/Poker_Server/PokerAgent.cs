using MyTcp;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using PokerClass;

namespace Poker_Server
{
    public class PokerAgent<T> : Agent<T> where T : IShowable
    {
        public static RoomStatus _room = RoomStatus.Empty; // The game should start in Empty
        public static PokerDynamics<T> _table;
        /// <summary>
        /// This same array becomes backupArr of the table, so seats taken here are seen by a
        /// running round.
        /// </summary>
        public static PokerAgent<T>[] _playerArr = new PokerAgent<T>[9]; // Also locked while a client takes the host's place or a seat
        public static List<Agent<T>> _onlineList; // Contains all the agents created by the Server

        // The start position where dealer button starts at
        public static int _startPos = 8; // last seat -> Shifts with GetNextStartPos() Method

        public PlayerStatus _status = PlayerStatus.Arriving;
        public PlayerAction _action = PlayerAction.BetPlaced;

        public int _seat = 0;
        public int _bet = 0;
        public int _balance = 1000;

        public PokerAgent()
        {
            _onlineList = this._listRef;
        }

        public PokerAgent(T w) : base(w)
        {
            _onlineList = this._listRef;
        }

        // Process the agent main
        // * Defines the PokerAgent's role for every new update for each situation
        public override void ProcessMain(int iRx)
        {
            if (_responseBuffer != null) Array.Clear(_responseBuffer, 0, _responseBuffer.Length);

            switch(_room)
            {
                case (RoomStatus.Empty):
                case (RoomStatus.Waiting):

                    switch (_status)
                    {
                        case (PlayerStatus.Arriving):
                            lock (_playerArr)
                                Arrival();
                            break;
                        case (PlayerStatus.Host):
                            HostWaiting();
                            break;
                        case (PlayerStatus.Spectator):
                            lock (_playerArr)
                                ChooseSeat();
                            break;
                        case (PlayerStatus.Player):
                            PlayerWaiting();
                            break;
                    }

                    break;

                case (RoomStatus.Playing):

                    switch (_status)
                    {
                        case (PlayerStatus.Arriving):
                            lock (_playerArr)
                                Arrival();
                            break;
                        case (PlayerStatus.Spectator):
                            lock (_playerArr)
                                ChooseSeat();

                            // Only an agent that actually got the seat is sent the current table
                            // state.
                            if (_playerArr[_seat] == this)
                                _table.UpdateNewcomer(_seat);
                            break;
                    }

                    // While playing, any message from an agent in Betting is read as its bet.
                    switch (_action)
                    {
                        case (PlayerAction.Betting):
                            Bet();
                            break;
                    }

                    break;
            }

            // Clear current _dataBuffer
            Array.Clear(_dataBuffer, 0, _dataBuffer.Length);
        }

        // Functions which define agent actions
        public void Arrival()
        {
            // Check whether game room is empty
            if (_room == RoomStatus.Empty)
            {
                // * This client is the game host
                _status = PlayerStatus.Host;

                // * The game room is now in Waiting Mode
                _room = RoomStatus.Waiting;

                // * Reset the player array of the new game
                for (int i = 0; (i < 9);i++)
                {
                    // A new host clears seats left from any earlier game.
                    _playerArr[i] = null;
                }

                // * Add the player to the start position
                _playerArr[0] = this;
                
            }
            else if (_room == RoomStatus.Waiting)
            {
                // * This client is a game spectator
                _status = PlayerStatus.Spectator;


                Send(EmptySeats());
            }
            else if (_room == RoomStatus.Playing)
            {
                // * This client is a game spectator
                _status = PlayerStatus.Spectator;
                
                Send(EmptySeats());
            }
        }

        public int EmptySeats(ref int[] seats)
        {
            int emptyseats = 0;

            for(int i = 0; (i < 9); i++)
            {
                if (_playerArr[i] == null)
                {
                    emptyseats++;
                }
            }

            seats = new int[emptyseats];

            int index = 0;

            for (int i = 0; (i < 9);i++)
            {
                if (_playerArr[i] == null)
                {
                    seats[index] = i;
                    index++;
                }
            }

            return emptyseats;
        }
        // ::: AVAILABLE_PLACES :::
        // ---------------------------------------------
        // PACKAGE SIZE | byte[(2 + empty_places)*4]
        // HEADER       | 10 :: 4Bytes
        // EmptyPlaces  | empty_places :: 4Bytes
        // Places       | empty_places times :: 4Bytes
        public byte[] EmptySeats()
        {
            int[] _seats = null;
            int number_of_empty_seats = EmptySeats(ref _seats);

            byte[] envelope = new byte[(2 + number_of_empty_seats) * 4];

            Buffer.BlockCopy(BitConverter.GetBytes((int)ServerMessageHeader.AVAILABLE_PLACES), 0, envelope,
                                                                                    0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(number_of_empty_seats), 0, envelope,
                                                                                    4, 4);
            for (int i = 0; i < number_of_empty_seats; i++)
                Buffer.BlockCopy(BitConverter.GetBytes(_seats[i]), 0, envelope,
                                                                            8 + 4 * i, 4);

            return envelope;
        }


        public void ChooseSeat()
        {
            // The seat number is the first 4 bytes, in the machine's byte order.
            int seat = BitConverter.ToInt32(_dataBuffer, 0);

            if (seat < 0 || seat >= _playerArr.Length)
            {
                string invalid = "The seat does not exist";
                this.Send(Encoding.Unicode.GetBytes(invalid));
                return;
            }

            // _seat is set even when the seat is taken, so callers check _playerArr[_seat] == this
            // before treating it as theirs.
            _seat = seat;

            if (_playerArr[_seat] == null)
            {
                _status = PlayerStatus.Player;
                _playerArr[_seat] = this;
            }
            else
            {

                string message = "The seat is occupied";
                this.Send(Encoding.Unicode.GetBytes(message));
            }
        }

        public void PlayerWaiting()
        {

        }

        public void HostWaiting()
        {
            // Only a first byte of 1 starts the game; anything else is ignored.
            byte StartGameFlag = _dataBuffer[0];

            if (StartGameFlag == 1)
            {
                // Check if there are any spectators. Can't start with them
                // Set current Agent instance (globally) to Playing Mode
                if (!CheckSpectator())
                {
                    _room = RoomStatus.Playing;
                    _table = new PokerDynamics<T>(GetNextStartPos(), _playerArr);
                }
            }
        }

        /// <summary>
        /// Moves to the next occupied seat after the last button, wrapping 8 to 0. Needs at least
        /// one occupied seat or it never returns.
        /// </summary>
        public int GetNextStartPos() // Shifting Dealer Button Position
        {   

            while(true)
            {
                if (_startPos < 8) // START POS <= 9
                    _startPos++;
                else
                    _startPos = 0; // START POS = 1

                if (_playerArr[_startPos] != null)
                    return _startPos;
                
                // This is only possible if there are players in the game
            }
        }

        private bool CheckSpectator()
        {
            foreach (PokerAgent<T> p in _listRef)
            {
                if (p._status == PlayerStatus.Spectator)
                    return true;
            }

            return false;
        }


        public void Bet()
        {
            // _bet is written before BetPlaced because the table thread reads _bet as soon as it
            // sees BetPlaced.
            _bet = BitConverter.ToInt32(_dataBuffer, 0);
            _action = PlayerAction.BetPlaced;
        }

        // Inform the client of the pending bet
        public void GetBet()
        {
            // Let the PokerAgent know that it can act now
            _action = PlayerAction.Betting;

            // Inform the PokerAgent that it can act now
            SendWait(BitConverter.GetBytes((int)ServerMessageHeader.GET_BET));
        }

        public override void HandleDisconnection(SocketException se)
        {

        }

        public override string ToString()
        {
            return _seat.ToString();
        }
    }
}
