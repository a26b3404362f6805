/*
 * Checks the backgammon rules engine and the save format with xUnit. Positions are built from
 * point,count pairs on 26-slot boards, where index 25 is the bar and 0 holds borne-off checkers.
 * Position and FromBoards turn these into a GameModelState that the tests query through
 * IsMoveValid, PossibleMoves and the win checks. Replay walks a move chain on a copy and asserts
 * that each step is legal before applying it. The chain test also runs the TD AI, whose network
 * comes from the training text that TrainData reads from the output folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using LORVIVIO.Backgammon.GameLogic.Data;
using LORVIVIO.Backgammon.GameLogic.Players;
using Xunit;

namespace Backgammon.Tests {
    public class RulesTests {
        /// <summary>
        /// Player 1 to move. Boards are point,count pairs in each player's own numbering.
        /// </summary>
        private static GameModelState Position(int[] player1, int[] player2, params int[] dice) {
            var state = new GameModelState();
            // Fill clears the board the constructor made, so only the listed points hold checkers;
            // a point listed twice gets the sum of its counts, e.g. {25, 1, 13, 2} gives board[25]
            // = 1 and board[13] = 2.
            Fill(state.Checkers1, player1);
            Fill(state.Checkers2, player2);
            state.DiceHops = new List<int>(dice);
            return state;
        }

        private static void Fill(int[] board, int[] pairs) {
            Array.Clear(board, 0, board.Length);
            for (var i = 0; i < pairs.Length; i += 2) {
                board[pairs[i]] += pairs[i + 1];
            }
        }

        /// <summary>
        /// Applies the chain to a copy, checking each step is legal there, and returns the result.
        /// </summary>
        private static GameModelState Replay(GameModelState state, IEnumerable<Move> chain) {
            var copy = new GameModelState(state);
            foreach (var move in chain) {
                // The message names the failing step as From->To, e.g. 13->10.
                Assert.True(copy.IsMoveValid(move, true), move.From + "->" + move.To);
                copy.ApplyMove(move);
            }
            return copy;
        }

        [Fact]
        public void BarCheckerEntersFirstAndNotOnABlockedPoint() {
            // Entering with 3 would land on 22, which player 2 holds (its point 3).
            var state = Position(new[] { 25, 1, 13, 2 }, new[] { 3, 2 }, 3, 5);

            // The bar checker must move first, and the 3 would land it on the held 22, so entering
            // with the 5 to 25 - 5 = 20 is the one legal single move.
            var moves = PossibleMoves.GetSingleMoves(state);

            var entering = Assert.Single(moves);
            Assert.Equal(25, entering.From);
            Assert.Equal(20, entering.To);
            Assert.False(state.IsMoveValid(new Move(1, 13, 10, 3), true));

            // Once the checker is in, the remaining 3 may play 13->10.
            state.ApplyMove(entering);
            Assert.Contains(PossibleMoves.GetSingleMoves(state), m => m.From == 13 && m.To == 10);
        }

        [Fact]
        public void HittingABlotSendsItToTheBar() {
            // Player 2 has a blot on 10 and a point on 8 (its points 15 and 17).
            var state = Position(new[] { 13, 1 }, new[] { 15, 1, 17, 2 }, 3, 5);
            // 13 - 3 = 10 lands on player 2's single checker at its point 15.
            var hit = new Move(1, 13, 10, 3);

            // 13 - 5 = 8 is player 2's two-checker point at its 17, so the 5 cannot land there.
            Assert.False(state.IsMoveValid(new Move(1, 13, 8, 5), true));
            Assert.True(state.IsMoveValid(hit, true));
            state.ApplyMove(hit);

            Assert.True(hit.IsHit);
            // After the hit, player 2's point 15 is empty, its bar (25) holds the checker, and
            // only the unused 5 remains in DiceHops.
            Assert.Equal(0, state.GetPoint(2, 15));
            Assert.Equal(1, state.GetPoint(2, 25));
            Assert.Equal(new[] { 5 }, state.DiceHops);
        }

        [Fact]
        public void BearingOff() {
            var home = Position(new[] { 5, 1, 3, 2 }, new[] { 1, 2 }, 5, 6);
            // All three checkers are home; the 5 bears off exactly from 5, and the 6 may bear off
            // from 5 because no checker stands higher.
            Assert.True(home.IsMoveValid(new Move(1, 5, 0, 5), true));
            Assert.True(home.IsMoveValid(new Move(1, 5, 0, 6), true));
            // A higher die bears off only from the highest occupied point.
            Assert.False(home.IsMoveValid(new Move(1, 3, 0, 6), true));

            // The checker on 8 is outside the home board, so no checker may bear off yet.
            var notAllHome = Position(new[] { 5, 1, 3, 2, 8, 1 }, new[] { 1, 2 }, 5, 6);
            Assert.False(notAllHome.IsMoveValid(new Move(1, 5, 0, 5), true));

            // A chain may bring the last outside checker home and bear it off: its follow-up step
            // counts the mover as already moved.
            var lastOutside = Position(new[] { 8, 1, 3, 2 }, new[] { 1, 2 }, 3, 5);
            // From 8 with a 3 and a 5 the checker can go 8->5 with the 3 and then 5->0 with the 5,
            // or 8->3 and then 3->0.
            Assert.Contains(PossibleMoves.GetAvilableMoves(8, lastOutside), c => c.Count == 2 && c[1].To == 0);
            var twoOutside = Position(new[] { 8, 1, 9, 1, 3, 2 }, new[] { 1, 2 }, 3, 5);
            // The checker on 9 stays outside after the one on 8 moves, so no chain from 8 ends off
            // the board.
            Assert.DoesNotContain(PossibleMoves.GetAvilableMoves(8, twoOutside), c => c.Last().To == 0);
        }

        [Fact]
        public void TurnWithNoLegalMoveIsComplete() {
            // Player 2 holds all of player 1's entry points (its points 1..6).
            var state = Position(new[] { 25, 1, 13, 2 }, new[] { 1, 2, 2, 2, 3, 2, 4, 2, 5, 2, 6, 2 }, 2, 4);

            // Player 2's points 1..6 are player 1's 24..19, every entry point, so the bar checker
            // cannot enter and, since it must move first, nothing else can move.
            Assert.Empty(PossibleMoves.GetSingleMoves(state));
            Assert.True(state.IsCurrentTurnComplete());
        }

        [Theory]
        [InlineData(new[] { 0, 1, 6, 14 }, false, false)]
        [InlineData(new[] { 6, 15 }, true, false)]
        [InlineData(new[] { 6, 14, 20, 1 }, true, true)]
        [InlineData(new[] { 6, 14, 25, 1 }, true, true)]
        public void GammonAndBackgammon(int[] loser, bool gammon, bool backgammon) {
            // Player 1 has all 15 checkers off and no dice are given. A loser with none off is a
            // gammon. One loser checker on its point 20 (player 1's point 5, in player 1's home)
            // or on the bar adds backgammon.
            var state = Position(new[] { 0, 15 }, loser);

            Assert.Equal(1, state.GetWinner());
            Assert.Equal(gammon, state.IsGammon());
            Assert.Equal(backgammon, state.IsBackgammon());
        }

        [Fact]
        public void DroppedDoubleWinsForTheOtherPlayerWithoutGammon() {
            // From the start position, with player 2 dropping, the win goes to player 1 though no
            // checker is off, and the drop is not scored as a gammon.
            var state = new GameModelState { DroppingPlayer = 2 };

            Assert.Equal(1, state.GetWinner());
            Assert.False(state.IsGammon());
        }

        public static IEnumerable<object[]> ChainPositions() {
            var start = new GameModelState();
            // The start position, first with a 6-5 and then with double 3s, which give four dice.
            yield return new object[] { start.Checkers1, start.Checkers2, new[] { 6, 5 } };
            yield return new object[] { start.Checkers1, start.Checkers2, new[] { 3, 3, 3, 3 } };
            // Entering with the 6 leaves the 5 unplayable (14 and 8 are held); entering with the 5
            // lets 13->7 play the 6, so only that order uses both dice.
            var bar = Position(new[] { 25, 1, 13, 1 }, new[] { 11, 2, 17, 2 });
            // Player 2's points 11 and 17 are player 1's 14 and 8.
            yield return new object[] { bar.Checkers1, bar.Checkers2, new[] { 6, 5 } };
        }

        private static GameModelState FromBoards(int[] checkers1, int[] checkers2, int[] dice) {
            var state = new GameModelState();
            // Copying 26 slots gives each run its own boards, so moves applied in the test never
            // touch the arrays in the member data.
            Array.Copy(checkers1, state.Checkers1, 26);
            Array.Copy(checkers2, state.Checkers2, 26);
            state.DiceHops = new List<int>(dice);
            return state;
        }

        [Theory]
        [MemberData(nameof(ChainPositions))]
        public void ChainsAndTheAIsChainAreLegalAndUseTheDice(int[] checkers1, int[] checkers2, int[] dice) {
            var state = FromBoards(checkers1, checkers2, dice);
            var chains = new Dictionary<GameModelState, List<Move>>();
            // Each entry maps the position a chain ends in to that chain; the search gets a copy
            // so that state stays the start position for Replay.
            PossibleMoves.GetAllPossibleChains(new GameModelState(state), new List<Move>(), ref chains);

            Assert.NotEmpty(chains);
            foreach (var chain in chains) {
                var final = Replay(state, chain.Value);
                Assert.Equal(chain.Key, final);
                // Each move uses exactly one die, so a two-move chain with 6-5 leaves no dice, and
                // a two-move chain with 3-3-3-3 leaves two.
                Assert.Equal(dice.Length - chain.Value.Count, final.DiceHops.Count);
            }

            var ai = new TDPlayer2("TD AI", 1, new NeuralNetwork(TrainData.Text));
            var live = new GameModelState(state);
            var aiChain = ai.GetMoveChain(live);

            // The AI must leave the position it is given unchanged.
            Assert.Equal(state, live);
            // The AI's chain must be as long as the longest legal chain, so it uses as many dice
            // as possible; in the bar position that means entering with the 5.
            Assert.Equal(chains.Values.Max(c => c.Count), aiChain.Count);
            Replay(state, aiChain);
        }

        [Fact]
        public void SavedGameRoundTripsWithHistory() {
            var first = new GameModelState();
            // A position with a bar checker, dice 4-2 and the cube set to 4 with DoublePlayer 2,
            // so non-default values are round-tripped.
            var second = Position(new[] { 25, 1, 6, 14 }, new[] { 0, 3, 6, 12 }, 4, 2);
            second.DoubleCube = 4;
            second.DoublePlayer = 2;
            var score = new GameScore { FirstPlayerScore = 3 };
            score.NewRound();
            score.CurrentRoundStats.FirstPlayerBeat = 2;
            var saved = new SavedGameState {
                gameState = second,
                modelState = ModelState.WaitForMove,
                GameScore = score,
                aiDifficulty = AIDifficulty.Hard,
                CurrentDices = new List<int> { 4, 2 },
                RoundTime = TimeSpan.FromSeconds(83),
                history = new Stack<GameModelState>(new[] { first, second })
            };

            // DataContractSerializer writes the object graph as XML to the stream; rewinding to 0
            // lets ReadObject read it from the start.
            var serializer = new DataContractSerializer(typeof(SavedGameState));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, saved);
            stream.Position = 0;
            var loaded = (SavedGameState) serializer.ReadObject(stream);

            Assert.Equal(second, loaded.gameState);
            Assert.Equal(ModelState.WaitForMove, loaded.modelState);
            Assert.Equal(AIDifficulty.Hard, loaded.aiDifficulty);
            Assert.Equal(3, loaded.GameScore.FirstPlayerScore);
            Assert.Equal(2, loaded.GameScore.CurrentRoundStats.FirstPlayerBeat);
            Assert.Equal(TimeSpan.FromSeconds(83), loaded.RoundTime);
            // A Stack built from {first, second} pushes in that order, leaving second on top;
            // ToArray lists from the top, so the loaded history must read {second, first}.
            Assert.Equal(new[] { second, first }, loaded.history.ToArray());
        }
    }

    internal static class TrainData {
        /// <summary>
        /// src/Resources/TrainData.txt, which the game's project copies to Resources/ in the output.
        /// </summary>
        public static string Text {
            get {
                // The file is read from disk on every access, relative to the test binaries rather
                // than the working directory.
                return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "TrainData.txt"));
            }
        }
    }
}
