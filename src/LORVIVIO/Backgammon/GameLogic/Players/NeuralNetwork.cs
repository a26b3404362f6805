using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LORVIVIO.Backgammon.GameLogic.Data;

namespace LORVIVIO.Backgammon.GameLogic.Players {
    /// <summary>
    /// Feed-forward network of sigmoid units that rates a position as a win chance. The weights come
    /// from the TrainData text: after comment lines starting with '#', the first line gives the layer
    /// sizes (the input layer must match the ten inputs of Encode), then each unit of the later
    /// layers takes one line: its bias, then one weight per unit of the layer before.
    /// </summary>
    public class NeuralNetwork {
        /// <summary>
        /// Holds one input of the encoded position.
        /// </summary>
        private class InputUnit : Unit {
            public double Value;

            public void recompute() {
            }

            public double getValue() {
                return Value;
            }
        }

        private class SigmoidUnit : Unit {
            private readonly List<Unit> inputs;
            private readonly double bias;
            private readonly double[] weights;
            private double value;

            public SigmoidUnit(List<Unit> inputs, double bias, double[] weights) {
                this.inputs = inputs;
                this.bias = bias;
                this.weights = weights;
            }

            public void recompute() {
                var sum = bias;
                for (var i = 0; i < inputs.Count; i++) {
                    sum += weights[i] * inputs[i].getValue();
                }
                value = 1 / (1 + Math.Exp(-sum));
            }

            public double getValue() {
                return value;
            }
        }

        private readonly List<InputUnit> inputs = new List<InputUnit>();
        /// <summary>
        /// Units after the input layer, layer by layer, so recomputing in order feeds each layer.
        /// </summary>
        private readonly List<Unit> units = new List<Unit>();
        private readonly Unit output;

        public NeuralNetwork(string trainData) {
            var lines = trainData.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Trim())
                .Where(l => l.Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray())
                .ToList();

            var sizes = lines[0].Select(n => (int) n).ToArray();
            var previous = new List<Unit>();
            for (var i = 0; i < sizes[0]; i++) {
                var input = new InputUnit();
                inputs.Add(input);
                previous.Add(input);
            }

            var line = 1;
            for (var layer = 1; layer < sizes.Length; layer++) {
                var current = new List<Unit>();
                for (var i = 0; i < sizes[layer]; i++) {
                    var numbers = lines[line++];
                    current.Add(new SigmoidUnit(previous, numbers[0], numbers.Skip(1).ToArray()));
                }
                units.AddRange(current);
                previous = current;
            }
            output = previous[0];
        }

        /// <summary>
        /// The network's chance that player wins from state, rated as if player has just moved.
        /// </summary>
        public double GetWinChance(GameModelState state, int player) {
            var encoded = Encode(state, player);
            for (var i = 0; i < inputs.Count; i++) {
                inputs[i].Value = encoded[i];
            }
            foreach (var unit in units) {
                unit.recompute();
            }
            return output.getValue();
        }

        /// <summary>
        /// Five inputs for player, then the same five for the opponent: pips / 100, checkers borne
        /// off / 15, blots an opponent checker 1 to 12 pips behind can hit, made points with an
        /// opponent checker somewhere behind them, checkers on the bar. Blots and points are
        /// contact features, so both are 0 in a pure race.
        /// </summary>
        private static double[] Encode(GameModelState state, int player) {
            var result = new List<double>();
            foreach (var side in new[] { player, 3 - player }) {
                var blots = 0;
                var points = 0;
                for (var p = 1; p <= 24; p++) {
                    var count = state.GetPoint(side, p);
                    if (count == 1 && OpponentBehind(state, side, p, 12)) {
                        blots++;
                    }
                    else if (count >= 2 && OpponentBehind(state, side, p, 24)) {
                        points++;
                    }
                }
                result.Add(state.CalcPip(side) / 100.0);
                result.Add(state.GetPoint(side, 0) / 15.0);
                result.Add(blots);
                result.Add(points);
                result.Add(state.GetPoint(side, 25));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Whether the opponent of side has a checker at most range pips short of side's point, so it
        /// still moves toward that point. The opponent's bar counts as side's point 0.
        /// </summary>
        private static bool OpponentBehind(GameModelState state, int side, int point, int range) {
            for (var q = Math.Max(0, point - range); q < point; q++) {
                var opponentPoint = q == 0 ? 25 : GameModelState.GetOppositePointNumber(q);
                if (state.GetPoint(3 - side, opponentPoint) > 0) {
                    return true;
                }
            }
            return false;
        }
    }
}
