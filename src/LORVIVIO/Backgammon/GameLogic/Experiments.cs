namespace LORVIVIO.Backgammon.GameLogic {
    /// <summary>
    /// A/B experiment switches read by GameModel.
    /// </summary>
    public static class Experiments {
        /// <summary>
        /// Dice-roll adjustments GameModel.doDiceRoll can apply (GameModel.cs describes each).
        /// </summary>
        public enum RollAdjustment {
            BestOfTwoForPlayer,
            BestOfOnePointFiveForPlayer,
            WorstOfTwoForAI
        }

        /// <summary>
        /// Nothing assigns it, so it holds the enum's default, the first value.
        /// </summary>
        public static RollAdjustment RollAdjustmentExperiment { get; private set; }
    }
}
