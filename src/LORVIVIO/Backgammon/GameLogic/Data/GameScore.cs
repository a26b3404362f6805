using System.Runtime.Serialization;

namespace LORVIVIO.Backgammon.GameLogic.Data {
    /// <summary>
    /// Match score of both players and the counters of the round in play.
    /// </summary>
    [DataContract]
    public class GameScore {
        [DataMember]
        public int FirstPlayerScore { get; set; }

        [DataMember]
        public int SecondPlayerScore { get; set; }

        /// <summary>
        /// Points each player took in the round in play: the winner's once it ends, 0 otherwise.
        /// </summary>
        [DataMember]
        public int FirstPlayerCurrentRoundScore { get; set; }

        [DataMember]
        public int SecondPlayerCurrentRoundScore { get; set; }

        [DataMember]
        public int FirstPlayerRoundsWin { get; set; }

        [DataMember]
        public int SecondPlayerRoundsWin { get; set; }

        [DataMember]
        public bool IsCrawfordRound { get; set; }

        [DataMember]
        public bool IsCrawfordRoundWasAlready { get; set; }

        [DataMember]
        public RoundStats CurrentRoundStats { get; private set; }

        public void NewRound() {
            CurrentRoundStats = new RoundStats();
            FirstPlayerCurrentRoundScore = 0;
            SecondPlayerCurrentRoundScore = 0;
        }
    }
}
