using System.Collections.Generic;
using LORVIVIO.Backgammon.GameLogic.Data;

namespace LORVIVIO.Backgammon.GameLogic.Players {
    /// <summary>
    /// The computer opponent's decisions. The states passed in are the live game state, so they must
    /// not be changed.
    /// </summary>
    public abstract class AIPlayer {
        /// <summary>
        /// The whole move sequence for the dice in state, to be applied in order. It is a finished
        /// list, because the caller applies each move to state while going through it.
        /// </summary>
        public abstract List<Move> GetMoveChain(GameModelState state);

        public abstract bool ShouldProposeDoubling(GameModelState state, GameScore score);

        public abstract bool ShouldTakeDoubling(GameModelState state, GameScore score);
    }
}
