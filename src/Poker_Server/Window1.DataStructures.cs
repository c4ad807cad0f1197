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
}
