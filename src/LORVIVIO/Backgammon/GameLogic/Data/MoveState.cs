using System.Runtime.Serialization;

namespace LORVIVIO.Backgammon.GameLogic.Data {
    /// <summary>
    /// A move plus the position before it, queued for the board animation.
    /// </summary>
    [DataContract]
    public class MoveState {
        [DataMember]
        public GameModelState gameState { get; private set; }

        /// <summary>
        /// Kept by reference: ApplyMove sets IsHit on it after this entry is queued.
        /// </summary>
        [DataMember]
        public Move move { get; private set; }

        /// <summary>
        /// Copies gameState, since the caller goes on to apply the move to it.
        /// </summary>
        public MoveState(GameModelState gameState, Move move) {
            this.gameState = new GameModelState(gameState);
            this.move = move;
        }
    }
}
