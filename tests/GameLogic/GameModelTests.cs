using System;
using LORVIVIO.Backgammon.GameLogic;
using LORVIVIO.Backgammon.GameLogic.Data;
using Xunit;

namespace Backgammon.Tests
{
    /// <summary>
    /// Scoring and the Crawford round through GameModel.DoNext, in a match against the AI.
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
    }
}
