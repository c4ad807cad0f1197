namespace Poker_Server
{
    public enum PlayerStatus
    {
        /// <summary>
        /// Betting is pinned at 7, so values 5 and 6 are unused and BetPlaced is 8.
        /// </summary>
        Arriving, Host, Standing, Player, Spectator, Betting = 7, BetPlaced
    }

    public enum RoomStatus
    {
        Empty, Waiting, Playing
    }

    public enum PlayerAction
    {
        Betting, BetPlaced
    }

    /// <summary>
    /// The first int32 of every message the server sends to a poker client.
    /// </summary>
    public enum ServerMessageHeader
    {
        GAME_STATE = 1, PREFLOP_CARDS, FLOP_CARDS, TURN_RIVER, CLIENT_BET, JACKPOT, WINNER, WIN_CARDS,
        AVAILABLE_PLACES = 10, GET_BET, MONEY_UPDATE = 12, NEWCOMER
    }
}
