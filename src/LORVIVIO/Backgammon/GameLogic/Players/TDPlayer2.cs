using System;
using System.Collections.Generic;
using System.Linq;
using LORVIVIO.Backgammon.GameLogic.Data;

namespace LORVIVIO.Backgammon.GameLogic.Players {
    /// <summary>
    /// Plays the move chain whose final position the network rates best, below Expert now and then
    /// another, and handles the cube with fixed win-chance thresholds.
    /// </summary>
    public class TDPlayer2 : AIPlayer {
        private const double ProposeDoublingChance = 0.7;
        private const double TakeDoublingChance = 0.25;

        private readonly int playerIndex;
        private readonly NeuralNetwork network;
        private readonly Random random = new Random();

        /// <summary>
        /// The match's level. Below Expert a turn plays another of the rated chains, at random, a
        /// quarter of the time for each level down: Hard one turn in four, Easy three in four.
        /// </summary>
        public AIDifficulty Difficulty = AIDifficulty.Expert;

        /// <summary>
        /// name is only a label and is not kept.
        /// </summary>
        public TDPlayer2(string name, int playerIndex, NeuralNetwork network) {
            this.playerIndex = playerIndex;
            this.network = network;
        }

        public override List<Move> GetMoveChain(GameModelState state) {
            double winChance;
            var chains = new List<List<Move>>();
            var best = FindBestChain(state, out winChance, chains);
            if (chains.Count > 1 && random.NextDouble() < (AIDifficulty.Expert - Difficulty) / 4.0) {
                chains.Remove(best);
                return chains[random.Next(chains.Count)];
            }
            return best;
        }

        /// <summary>
        /// The best win chance the player to move in state can reach with its dice.
        /// </summary>
        public double getOpponentMaxChanceToWin(GameModelState state) {
            double winChance;
            FindBestChain(state, out winChance);
            return winChance;
        }

        public override bool ShouldProposeDoubling(GameModelState state, GameScore score) {
            return network.GetWinChance(state, playerIndex) >= ProposeDoublingChance;
        }

        public override bool ShouldTakeDoubling(GameModelState state, GameScore score) {
            return network.GetWinChance(state, playerIndex) >= TakeDoublingChance;
        }

        /// <summary>
        /// The chain the player to move rates best, with that rating. Applies the standard rule:
        /// only chains that play the most dice count, and when just one of two different dice can be
        /// played, the higher one. Each chain that counts is added to rated, when given.
        /// </summary>
        private List<Move> FindBestChain(GameModelState state, out double winChance, List<List<Move>> rated = null) {
            var chains = new Dictionary<GameModelState, List<Move>>();
            PossibleMoves.GetAllPossibleChains(new GameModelState(state), new List<Move>(), ref chains);

            var most = chains.Values.Max(c => c.Count);
            var candidates = chains.Where(c => c.Value.Count == most).ToList();
            if (most == 1) {
                var highest = candidates.Max(c => c.Value[0].DiceUsed);
                candidates = candidates.Where(c => c.Value[0].DiceUsed == highest).ToList();
            }

            List<Move> best = null;
            winChance = double.MinValue;
            foreach (var candidate in candidates) {
                var chance = network.GetWinChance(candidate.Key, state.CurrentPlayer);
                rated?.Add(candidate.Value);
                if (chance > winChance) {
                    winChance = chance;
                    best = candidate.Value;
                }
            }
            return best;
        }
    }
}
