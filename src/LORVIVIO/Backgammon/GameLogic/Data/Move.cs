using System.Runtime.Serialization;

namespace LORVIVIO.Backgammon.GameLogic.Data {
    /// <summary>
    /// One checker step of Player, in that player's numbering: From 25 enters from the bar, To 0
    /// bears off.
    /// </summary>
    [DataContract]
    public class Move {
        [DataMember]
        public int Player { get; private set; }

        [DataMember]
        public int From { get; private set; }

        [DataMember]
        public int To { get; private set; }

        [DataMember]
        public int DiceUsed { get; private set; }

        /// <summary>
        /// The move sends a single opponent checker to the bar. GameModelState.ApplyMove sets it.
        /// </summary>
        [DataMember]
        public bool IsHit { get; set; }

        public Move(int player, int from, int to, int diceUsed) {
            Player = player;
            From = from;
            To = to;
            DiceUsed = diceUsed;
        }
    }
}
