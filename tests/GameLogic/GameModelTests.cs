using System;
using System.Collections.Generic;
using System.Linq;
using LORVIVIO.Backgammon.GameLogic;
using LORVIVIO.Backgammon.GameLogic.Data;
using LORVIVIO.Backgammon.GameLogic.Players;
using Xunit;

namespace Backgammon.Tests
{
    /// <summary>
    /// Scoring and the Crawford round through GameModel.DoNext, in a match against the AI, and the
    /// AI's level.
    /// </summary>
    public class GameModelTests
    {
        /// <summary>
        /// Player 1 has borne off all fifteen; player 2 has its checkers on the points given (its own
        /// numbering, 0 = borne off), and the cube stands at cube.
        /// </summary>
        private static GameModel RoundWon(int cube, params int[] loserPoints)
        {
            var model = TestApp.Start().GameModel;
            model.NewGame();
            Array.Clear(model.gameState.Checkers1);
            Array.Clear(model.gameState.Checkers2);
            model.gameState.Checkers1[0] = 15;
            model.gameState.Checkers2[6] = 15 - loserPoints.Length;
            foreach (var point in loserPoints)
            {
                model.gameState.Checkers2[point]++;
            }
            model.gameState.DoubleCube = cube;
            return model;
        }

        /// <summary>
        /// Runs the model on from the last move to the end of the round.
        /// </summary>
        private static int Score(GameModel model)
        {
            model.modelState = ModelState.AnimateMove;
            while (model.DoNext())
            {
            }
            Assert.Equal(ModelState.RoundComplete, model.modelState);
            Assert.Equal(0, model.GameScore.SecondPlayerScore);
            return model.GameScore.FirstPlayerScore;
        }

        [Fact]
        public void ARoundScoresTheCubeTimesASingleGammonOrBackgammon()
        {
            Assert.Equal(4, Score(RoundWon(4, 0)));
            Assert.Equal(8, Score(RoundWon(4)));
            // A checker left in the winner's home board.
            Assert.Equal(6, Score(RoundWon(2, 24)));
        }

        [Fact]
        public void ADroppedDoubleScoresTheCubeAsItStands()
        {
            var model = RoundWon(2);
            Array.Clear(model.gameState.Checkers1);
            model.gameState.Checkers1[6] = 15;
            model.gameState.CurrentPlayer = 1;
            model.modelState = ModelState.TakeOrDrop;

            model.DoNext(takeDouble: false);

            Assert.Equal(ModelState.RoundComplete, model.modelState);
            Assert.Equal(2, model.GameScore.FirstPlayerScore);
        }

        [Fact]
        public void ASecondRoundsScoreIsItsWinnersAlone()
        {
            var main = TestApp.Start();
            main.AppSettings.ScoreToPlayTo = 5;
            var model = main.GameModel;
            model.NewGame();
            model.gameState.DroppingPlayer = 1;
            model.EndGame();
            model.NewRound();
            model.gameState.DroppingPlayer = 2;
            model.EndGame();

            Assert.Equal((1, 1), (model.GameScore.FirstPlayerScore, model.GameScore.SecondPlayerScore));
            Assert.Equal((1, 0), (model.GameScore.FirstPlayerCurrentRoundScore, model.GameScore.SecondPlayerCurrentRoundScore));
        }

        [Fact]
        public void TheCrawfordRoundComesOnceAndTheAiDoesNotDoubleInIt()
        {
            var main = TestApp.Start();
            main.AppSettings.ScoreToPlayTo = 5;
            var model = main.GameModel;
            model.NewGame();
            model.GameScore.FirstPlayerScore = 4;

            // The AI, far ahead, offers the cube as its turn comes, but not in the Crawford round.
            foreach (var crawford in new[] { true, false })
            {
                model.NewRound();
                Assert.Equal(crawford, model.GameScore.IsCrawfordRound);
                Array.Clear(model.gameState.Checkers2);
                model.gameState.Checkers2[0] = 14;
                model.gameState.Checkers2[1] = 1;
                model.modelState = ModelState.SwitchToNextPlayer;
                model.DoNext();
                Assert.Equal(crawford ? ModelState.DiceRoll : ModelState.TakeOrDrop, model.modelState);
            }
        }

        [Fact]
        public void ExpertRepeatsItsOpeningMovesAndEasyPlaysOthers()
        {
            var main = TestApp.Start();
            var rolls = from a in Enumerable.Range(1, 6) from b in Enumerable.Range(a + 1, 6 - a) select new List<int> { a, b };
            var played = new List<string>();
            foreach (var level in new[] { AIDifficulty.Expert, AIDifficulty.Expert, AIDifficulty.Easy })
            {
                main.AppSettings.Difficulty = level;
                main.GameModel.NewGame();
                var state = main.GameModel.gameState;
                state.CurrentPlayer = 2;
                played.Add(string.Join(" ", rolls.Select(dice =>
                {
                    state.DiceHops = dice;
                    return string.Join(",", main.GameModel.ai.GetMoveChain(state).Select(m => m.From + "-" + m.To));
                })));
            }

            // Expert always plays the best chain; Easy another three turns in four, so over 15
            // rolls it all but surely differs.
            Assert.Equal(played[0], played[1]);
            Assert.NotEqual(played[0], played[2]);
        }
    }
}
