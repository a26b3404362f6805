/*
 * Plays the app end to end in a test host. Each test drives the app only through button onClick
 * handlers and the GameplayScenes helpers, and advances time with Pump and Host frames. Results
 * are read from the state manager's current state, the GameModel, the gameplay UI, the clips
 * recorded by the app's AudioSource and the saved settings. StartMatch has already played the
 * opening roll, so most tests begin with a player to move.
 */
using System.Collections.Generic;
using System.Linq;
using LORVIVIO;
using LORVIVIO.Backgammon;
using LORVIVIO.Backgammon.GameLogic.Data;
using LORVIVIO.StateManagement;
using LORVIVIO.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Backgammon.Tests.GameplayScenes;

namespace Backgammon.Tests
{
    public class GameplayTests
    {
        private static bool InGameplay
        {
            get { return App.GameStateManager.CurrentState == App.GameStateManager.GameplayState; }
        }

        private static string[] Played
        {
            // Names of the clips in the AudioSource's PlayedClips list; the tests check whether a
            // clip is present and which one came last.
            get { return App.GetComponent<AudioSource>().PlayedClips.Select(c => c.name).ToArray(); }
        }

        [Fact]
        public void AOnePointMatchAgainstTheAiEndsOnTheGameOverScreen()
        {
            // One player means a match against the AI, played to one point.
            StartMatch(1);
            // A match left earlier with Back is gone once this one ends.
            App.AppSettings.SavedGame = new SavedGameState();
            App.SaveSettings();
            // Plays each human turn until AwaitHuman times out or the screen leaves gameplay; the
            // AI's turns run while AwaitHuman pumps frames.
            while (AwaitHuman() && InGameplay)
            {
                PlayTurn();
            }

            Assert.Same(App.GameStateManager.GameOverState, App.GameStateManager.CurrentState);
            Assert.True(Model.GameOver);
            // In a one-point match exactly one side reaches the target.
            Assert.Equal(1, new[] { Model.GameScore.FirstPlayerScore, Model.GameScore.SecondPlayerScore }.Count(s => s >= 1));
            var screen = App.GameStateManager.GameOverState.UiController;
            Assert.Equal(Model.GameScore.FirstPlayerScore.ToString(), screen.Overall1Text.text);
            Assert.Equal(Model.GameScore.SecondPlayerScore.ToString(), screen.Overall2Text.text);
            Assert.Contains("diceroll", Played);
            // The last clip is lose when the AI won and win otherwise.
            Assert.Equal(Model.gameState.GetWinner() == Model.aiPlayerIndex ? "lose" : "win", Played.Last());

            screen.OkButton.onClick.Invoke();
            Assert.Same(App.GameStateManager.MainMenuStateInstance, App.GameStateManager.CurrentState);
            Assert.Null(TestApp.Restart().AppSettings.SavedGame);
        }

        [Fact]
        public void TwoPlayersEachPlayATurn()
        {
            StartMatch(2);
            // Sound is turned off and the clip list is emptied, so the final Assert.Empty shows
            // that no clip plays while sound is off.
            App.AppSettings.SoundOn = false;
            App.GetComponent<AudioSource>().PlayedClips.Clear();
            var first = Model.gameState.CurrentPlayer;

            PlayTurn();
            Assert.True(AwaitHuman());
            Assert.Equal(ModelState.DiceRoll, Model.modelState);
            // Players are numbered 1 and 2, so 3 - first is the other player.
            Assert.Equal(3 - first, Model.gameState.CurrentPlayer);
            Assert.True(Ui.RollButton.gameObject.activeSelf);
            // No cube in a one-point match.
            Assert.False(Ui.DoubleButton.gameObject.activeSelf);
            PlayTurn();

            Assert.True(AwaitHuman());
            Assert.Equal(first, Model.gameState.CurrentPlayer);
            Assert.Equal(2, Model.RoundMoves);
            // 167 is each side's pip count in the starting position, so both counts being lower
            // shows that each player's checkers moved forward.
            Assert.True(Model.gameState.CalcPip(1) < 167 && Model.gameState.CalcPip(2) < 167);
            Assert.True(BoardShowsModel());
            Assert.Empty(Played);
        }

        [Fact]
        public void TheTurnPassesToTheAiAfterAShortPause()
        {
            // Against the AI, the human rolls and moves until the model enters LastMoveDelay, the
            // pause before the AI's turn.
            StartMatch(1);
            Assert.True(Pump(() =>
            {
                if (!Ui.Animating && (Model.modelState == ModelState.WaitForMove || Model.modelState == ModelState.DiceRoll && !Model.IsAiTurn))
                {
                    MoveOne();
                }
                return Model.modelState == ModelState.LastMoveDelay;
            }));
            // A copy, so later changes to the model's state cannot alter the snapshot.
            var position = new GameModelState(Model.gameState);

            // Four frames of 0.1 s, 0.4 s in all, still fall inside the pause.
            Host.RunFrames(4, 0.1f);
            Assert.Equal(ModelState.LastMoveDelay, Model.modelState);
            Assert.True(AwaitHuman());
            // By the time the human is asked again, the AI has changed the position.
            Assert.NotEqual(position, Model.gameState);
        }

        [Fact]
        public void TheTutorialGoesFromHelpToItsEndWithTheBoardsButtons()
        {
            TestApp.Start(All);
            // Help asks a question; accepting it opens gameplay in tutorial mode.
            Object.FindObjectOfType<MainMenuUiController>().Button_Help.onClick.Invoke();
            Object.FindObjectOfType<QuestionDialogController>().AcceptButton.onClick.Invoke();
            Assert.True(InGameplay && Ui.TutorialDim.activeSelf && Ui.Tutorial.activeSelf);
            var tap = Ui.Tutorial.GetComponent<GameActionButton>();
            var shown = new List<TutorialStep>();
            var acted = new List<TutorialStep>();

            while (InGameplay)
            {
                // Waits until the tutorial pauses on a text step, or the human is to roll, double
                // or move.
                Assert.True(Pump(() => Model.TutorialPaused || !Ui.Animating && (Ui.RollButton.gameObject.activeSelf ||
                    Ui.DoubleButton.gameObject.activeSelf || Model.modelState == ModelState.WaitForMove)));
                var step = Model.CurrentFlow;
                // The bubble must show the localized text keyed by "Tutorial/" and the step's
                // name.
                Assert.Equal(LORVIVIOLocalization.GetLocalizedText("Tutorial/" + step), Ui.Bubble.Text.text);
                shown.Add(step);
                if (!Model.TutorialPaused)
                {
                    // An acting step waits for its action: neither time nor a tap goes on.
                    tap.onClick.Invoke();
                    // Ten frames of 0.1 s after the tap must leave the step where it was.
                    Host.RunFrames(10, 0.1f);
                    Assert.Equal(step, Model.CurrentFlow);
                    acted.Add(step);
                    // A step that offers the double is answered by doubling and accepting in the
                    // question dialog; any other acting step gets a roll or a move from MoveOne.
                    if (Ui.DoubleButton.gameObject.activeSelf)
                    {
                        Ui.DoubleButton.onClick.Invoke();
                        Object.FindObjectOfType<QuestionDialogController>().AcceptButton.onClick.Invoke();
                        continue;
                    }
                    MoveOne();
                    continue;
                }
                // A paused text step goes on with a tap.
                tap.onClick.Invoke();
            }

            Assert.Same(App.GameStateManager.MainMenuStateInstance, App.GameStateManager.CurrentState);
            Assert.False(App.AppSettings.PlayingTutorial);
            // Distinct keeps first appearances in order, so every TutorialStep but the first enum
            // value must show, in enum order.
            Assert.Equal(System.Enum.GetValues<TutorialStep>().Skip(1), shown.Distinct());
            // The steps that waited for an action, in the order they first came.
            Assert.Equal(new[]
            {
                TutorialStep.InitRoll, TutorialStep.MoveChecker, TutorialStep.GetPiecesOffTheBar, TutorialStep.MovePiecesFromTheBar1,
                TutorialStep.Double, TutorialStep.RollingDiece2, TutorialStep.BearingOffPieces1
            }, acted.Distinct());
        }

        [Fact]
        public void QuittingTheTutorialHalfWaySavesNoMatchAndCountsNothing()
        {
            TestApp.Start(All);
            var settings = App.AppSettings;
            // A snapshot of the seven counters, so before and after can be compared as arrays.
            var statistics = new System.Func<int[]>(() => new[]
            {
                settings.GamesPlayed, settings.GamesWins, settings.RoundsPlayed, settings.RoundsWins, settings.Doubles, settings.Gammons,
                settings.Backgammons
            });
            var before = statistics();
            Object.FindObjectOfType<MainMenuUiController>().Button_Help.onClick.Invoke();
            Object.FindObjectOfType<QuestionDialogController>().AcceptButton.onClick.Invoke();
            // MoveOne rolls or moves once, which takes the tutorial on until it pauses.
            MoveOne();
            Assert.True(Pump(() => Model.TutorialPaused));

            Ui.BackButton.onClick.Invoke();
            Assert.Same(App.GameStateManager.MainMenuStateInstance, App.GameStateManager.CurrentState);
            Assert.False(settings.PlayingTutorial);
            // Leaving the tutorial stores no game to resume, so Resume stays hidden.
            Assert.Null(settings.SavedGame);
            Assert.False(Object.FindObjectOfType<MainMenuUiController>().Button_Resume.gameObject.activeSelf);
            Assert.Equal(before, statistics());
        }

        [Fact]
        public void ADoubleCanBeWithdrawnOrOfferedAndDropped()
        {
            // Two players and three points, so the cube is offered.
            StartMatch(2, 3);
            PlayTurn();
            Assert.True(AwaitHuman());
            // After the first turn, the other player is to roll and may double.
            var proposer = Model.gameState.CurrentPlayer;
            Ui.ScoreButton.onClick.Invoke();
            var card = Object.FindObjectOfType<ScoreDialogController>();
            // The score dialog shows both scores at 0 and the target of 3.
            Assert.Equal(("0", "0", "3"), (card.Score1.text, card.Score2.text, card.PlayToValueText.text));
            card.ContinueButton.onClick.Invoke();
            Assert.Null(Object.FindObjectOfType<ScoreDialogController>());

            Ui.DoubleButton.onClick.Invoke();
            // Rejecting the proposer's own question withdraws the offer and leaves the player to
            // roll.
            Object.FindObjectOfType<QuestionDialogController>().RejectButton.onClick.Invoke();
            Assert.Equal(ModelState.DiceRoll, Model.modelState);
            Ui.DoubleButton.onClick.Invoke();
            Object.FindObjectOfType<QuestionDialogController>().AcceptButton.onClick.Invoke();
            // Accepting sends the offer; the opponent's dialog then asks take or drop, and Reject
            // drops.
            Assert.Equal(ModelState.TakeOrDrop, Model.modelState);
            Object.FindObjectOfType<QuestionDialogController>().RejectButton.onClick.Invoke();

            Assert.Same(App.GameStateManager.GameOverState, App.GameStateManager.CurrentState);
            // The round ends but the three-point match does not; the dropped double gives the
            // proposer one point.
            Assert.False(Model.GameOver);
            Assert.Equal(1, proposer == 1 ? Model.GameScore.FirstPlayerScore : Model.GameScore.SecondPlayerScore);
            // The next round starts with its opening roll.
            App.GameStateManager.GameOverState.UiController.OkButton.onClick.Invoke();
            Assert.True(InGameplay);
            Assert.NotNull(Object.FindObjectOfType<InitialRollDialogController>());
        }

        [Fact]
        public void ABackgammonIsCelebratedAndScoresThree()
        {
            StartMatch(2);
            var winner = Model.gameState.CurrentPlayer;
            // own and other are the model's live board arrays, so editing them changes the
            // position directly.
            var own = winner == 1 ? Model.gameState.Checkers1 : Model.gameState.Checkers2;
            var other = winner == 1 ? Model.gameState.Checkers2 : Model.gameState.Checkers1;
            System.Array.Clear(own);
            System.Array.Clear(other);
            // The winner has 14 checkers off and one on its point 1, so any die of the rolled pair
            // bears it off and ends the game.
            own[0] = 14;
            own[1] = 1;
            // None of the other player's checkers are off and all sit on its point 24, on the
            // winner's side, so the win is a backgammon.
            other[24] = 15;
            App.GameStateManager.FireAction(GameAction.GamePlayDoNext);

            MoveOne();
            // Index 1 is taken as the Title image, which BuildGameplay adds after Back.
            var title = Ui.Backgammon.GetComponentsInChildren<AtlasImage>()[1];
            Assert.True(Pump(() => title.sprite != null && title.sprite.name == "celeb_backgammon"));
            Assert.True(Pump(() => App.GameStateManager.CurrentState == App.GameStateManager.GameOverState));
            // A backgammon at the starting cube scores three points.
            Assert.Equal(3, winner == 1 ? Model.GameScore.FirstPlayerScore : Model.GameScore.SecondPlayerScore);
        }

        [Fact]
        public void BackThenResumeRestoresThePosition()
        {
            StartMatch(1, 3);
            Assert.True(AwaitHuman());
            var position = new GameModelState(Model.gameState);
            var step = Model.modelState;

            // The second pass restarts the app before resuming, so the position must survive a
            // restart.
            foreach (var restart in new[] { false, true })
            {
                Ui.BackButton.onClick.Invoke();
                Assert.Same(App.GameStateManager.MainMenuStateInstance, App.GameStateManager.CurrentState);
                if (restart)
                {
                    TestApp.Restart();
                }
                // Setting the background before Resume checks that the board sprite follows the
                // current setting, Boards[5].
                App.AppSettings.Background = 5;
                Object.FindObjectOfType<MainMenuUiController>().Button_Resume.onClick.Invoke();

                Assert.True(InGameplay);
                Assert.Same(Ui.Boards[5], Ui.Board.GetComponent<Image>().sprite);
                Assert.Equal(position, Model.gameState);
                Assert.Equal(step, Model.modelState);
                Assert.True(BoardShowsModel());
            }
        }

        [Fact]
        public void FieldClicksNeedASelectedCheckerAndUndoNeedsAMove()
        {
            StartMatch(2);
            var start = new GameModelState(Model.gameState);
            // Undo with no move played and field clicks with no checker selected must change
            // nothing.
            Ui.UndoButton.onClick.Invoke();
            Ui.FieldButtons.ForEach(f => f.onClick.Invoke());
            // Selects the checker of the first legal single move.
            Ui.checkerButtons[PossibleMoves.GetSingleMoves(Model.gameState)[0].From - 1].onClick.Invoke();
            // The bare board drops the selection.
            Ui.Board.onClick.Invoke();
            Ui.FieldButtons.ForEach(f => f.onClick.Invoke());
            Assert.Equal(ModelState.WaitForMove, Model.modelState);
            Assert.Equal(start, Model.gameState);

            // The opening roll has been played, so MoveOne makes a move rather than rolling.
            MoveOne();
            Assert.True(AwaitHuman());
            Assert.NotEqual(start, Model.gameState);
            // Undo restores the position from before the move and the waiting-for-move state.
            Ui.UndoButton.onClick.Invoke();
            Assert.Equal(start, Model.gameState);
            Assert.Equal(ModelState.WaitForMove, Model.modelState);
            Assert.True(BoardShowsModel());
        }
    }
}
