using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using LORVIVIO.Backgammon.GameLogic.Players;

namespace LORVIVIO.Backgammon.GameLogic.Data {
    /// <summary>
    /// The game in progress as saved with the settings; GameModel.SaveSettings and LoadSettings copy
    /// it member by member.
    /// </summary>
    [DataContract]
    public class SavedGameState {
        [DataMember]
        public bool GameInProgress { get; set; }

        [DataMember]
        public bool GameOver { get; set; }

        [DataMember]
        public GameModelState gameState { get; set; }

        [DataMember]
        public ModelState modelState { get; set; }

        [DataMember]
        public int ScoreToPlayTo { get; set; }

        [DataMember]
        public bool DoublingCube { get; set; }

        [DataMember]
        public bool CrawfordRule { get; set; }

        [DataMember]
        public GameScore GameScore { get; set; }

        [DataMember]
        public AIDifficulty aiDifficulty { get; set; }

        [DataMember]
        public int aiPlayerIndex { get; set; }

        [DataMember]
        public List<int> CurrentDices { get; set; }

        [DataMember]
        public int PlayerCount { get; set; }

        /// <summary>
        /// Saved through HistoryList, since DataContractSerializer cannot read a Stack back.
        /// </summary>
        public Stack<GameModelState> history { get; set; }

        [DataMember]
        public TimeSpan RoundTime { get; set; }

        [DataMember]
        public int RoundMoves { get; set; }

        /// <summary>
        /// history from top to bottom, as Stack enumerates it; read back bottom first so the top
        /// stays on top.
        /// </summary>
        [DataMember(Name = "history")]
        private List<GameModelState> HistoryList {
            get {
                return history == null ? null : history.ToList();
            }
            set {
                history = value == null ? null : new Stack<GameModelState>(Enumerable.Reverse(value));
            }
        }
    }
}
