/*
 * Holds one round's per-player counters for doubles rolled, Beat, total dice pips and Round,
 * serialized through DataContract attributes. The constructor starts every counter at zero. In the
 * code shown, GameModel adds each roll's pips to the TotalDice counters and counts doubles rolled.
 */
using System.Runtime.Serialization;
using LORVIVIO.Backgammon.GameLogic.Players;

namespace LORVIVIO.Backgammon.GameLogic.Data {
    [DataContract]
    public class RoundStats  {
        [DataMember]
        public int FirstPlayerDouble { get; set; }

        [DataMember]
        public int SecondPlayerDouble { get; set; }

        [DataMember]
        public int FirstPlayerBeat { get; set; }

        [DataMember]
        public int SecondPlayerBeat { get; set; }

        [DataMember]
        public int FirstPlayerTotalDice { get; set; }

        [DataMember]
        public int SecondPlayerTotalDice { get; set; }

        [DataMember]
        public int FirstPlayerRound { get; set; }

        [DataMember]
        public int SecondPlayerRound { get; set; }

        public RoundStats() {
            FirstPlayerDouble = SecondPlayerDouble = FirstPlayerBeat = SecondPlayerBeat = FirstPlayerTotalDice = SecondPlayerTotalDice = FirstPlayerRound = SecondPlayerRound = 0;
        }
    }
}
