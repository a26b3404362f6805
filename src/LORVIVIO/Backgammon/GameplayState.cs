namespace LORVIVIO.Backgammon
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using LORVIVIO.Backgammon.DialogState;
    using LORVIVIO.Backgammon.GameLogic;
    using LORVIVIO.Backgammon.GameLogic.Data;
    using LORVIVIO.Backgammon.GameState;
    using LORVIVIO.Backgammon.Scenes;
    using LORVIVIO.StateManagement;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// The match on the board. On entering and on each GamePlayDoNext it acts on
    /// GameModel.modelState: it advances the model itself, or starts the animation or waits for the
    /// input that advances it.
    /// </summary>
    public class GameplayState : CommonGameState<GameplayStateController, GameplayUIController>
    {
        /// <summary>
        /// The point of the selected checker in the current player's numbering, -1 for none, and
        /// the chains it can move.
        /// </summary>
        private int selected = -1;
        private List<List<Move>> chains;

        /// <summary>
        /// The animation of the double or celebration, or the pause, the model is in has been played.
        /// </summary>
        private bool animated;

        /// <summary>
        /// The tutorial's script, and the rolls made in its current step.
        /// </summary>
        private TutorialScript script;
        private int rolls;

        public GameplayState(BackgammonGameStateManager stateManager, BackgammonDialogStateManager dialogStateManager)
            : base(stateManager, dialogStateManager)
        {
        }

        public override string Tag
        {
            get { return Scene.Gameplay.ToString(); }
        }

        public override string LevelName
        {
            get { return Tag; }
        }

        private GameModel GameModel
        {
            get { return Main.Instance.GameModel; }
        }

        private AppSettings Settings
        {
            get { return Main.Instance.AppSettings; }
        }

        /// <summary>
        /// The human about to roll may offer the cube instead, as the model lets the AI.
        /// </summary>
        private bool CanDouble
        {
            get
            {
                return GameModel.modelState == ModelState.DiceRoll && !GameModel.IsAiTurn && GameModel.DoublingCube &&
                       !GameModel.GameScore.IsCrawfordRound && GameModel.gameState.CanDouble(GameModel.gameState.CurrentPlayer);
            }
        }

        /// <summary>
        /// Continues the match the model holds. A roll left half-way is finished first, since the
        /// model already holds its dice.
        /// </summary>
        public override void OnEnter(BaseGameState previousState, object data)
        {
            base.OnEnter(previousState, data);
            UiController.Board.GetComponent<Image>().sprite = UiController.Boards[Settings.Background];
            animated = false;
            UiController.TutorialDim.SetActive(Settings.PlayingTutorial);
            UiController.Tutorial.SetActive(Settings.PlayingTutorial);
            UiController.Bubble.gameObject.SetActive(Settings.PlayingTutorial);
            if (Settings.PlayingTutorial)
            {
                script = JsonUtility.FromJson<TutorialScript>(Resources.Load<TextAsset>("Tutorial").text);
                rolls = 0;
                // The buttons a step asks for stand above the dim.
                UiController.RollButton.transform.SetParent(UiController.TutorialDim.transform);
                UiController.DoubleButton.transform.SetParent(UiController.TutorialDim.transform);
            }
            UiController.UpdateBoardState();
            if (Settings.Rolling)
            {
                Roll();
            }
            else
            {
                Act();
            }
        }

        public override void OnAction(GameAction gameAction, object data)
        {
            switch (gameAction)
            {
                case GameAction.GamePlayDoNext:
                    Act();
                    break;
                case GameAction.GamePlayRoll:
                    // It shows while the human is to roll; in the tutorial, only in a step that
                    // asks for the roll, the opening roll too.
                    if (UiController.RollButton.gameObject.activeSelf)
                    {
                        Roll();
                    }
                    break;
                case GameAction.GamePlayDouble:
                    if (CanDouble)
                    {
                        GameModel.DoNext(doublePropose: true);
                        Act();
                    }
                    break;
                case GameAction.GamePlayConfirmDouble:
                case GameAction.GamePlayCancelDouble:
                    if (GameModel.modelState == ModelState.ConfirmDouble)
                    {
                        GameModel.DoNext(confirmDouble: gameAction == GameAction.GamePlayConfirmDouble);
                        Act();
                    }
                    break;
                case GameAction.GamePlayAcceptDouble:
                case GameAction.GamePlayRejectDouble:
                    if (GameModel.modelState == ModelState.TakeOrDrop)
                    {
                        GameModel.DoNext(takeDouble: gameAction == GameAction.GamePlayAcceptDouble);
                        Act();
                    }
                    break;
                case GameAction.GamePlayChecker:
                    Select((int)data);
                    break;
                case GameAction.GamePlayBand:
                    // The bar's button stands for the checker on the bar.
                    Select(25);
                    break;
                case GameAction.GamePlayField:
                    // Field buttons are numbered from player 1's side.
                    var point = (int)data;
                    MoveTo(UiController.IsSecondPlayer() ? GameModelState.GetOppositePointNumber(point) : point);
                    break;
                case GameAction.GamePlayHome:
                    MoveTo(0);
                    break;
                case GameAction.GamePlayUndo:
                    if (GameModel.modelState == ModelState.WaitForMove && GameModel.history.Count > 0)
                    {
                        GameModel.Undo();
                        Act();
                    }
                    break;
                case GameAction.GamePlayScore:
                    DialogStateManager.OpenDialog(DialogStateManager.ScoreDialog);
                    break;
                case GameAction.BackButton:
                    // Kept for the main menu's Resume, across restarts too.
                    var saved = new SavedGameState();
                    GameModel.SaveSettings(saved);
                    Settings.SavedGame = saved;
                    Main.Instance.SaveSettings();
                    ChangeState(GameStateManager.MainMenuStateInstance);
                    break;
                case GameAction.GamePlayContinue:
                    if (GameModel.TutorialPaused && GameModel.CurrentFlow == TutorialStep.Finish)
                    {
                        QuitTutorial();
                    }
                    else if (GameModel.TutorialPaused)
                    {
                        NextStep();
                        Act();
                    }
                    break;
                case GameAction.TutorialQuit:
                    QuitTutorial();
                    break;
            }
        }

        /// <summary>
        /// One step of the match for the model state, as GameModel.DoNext describes it.
        /// </summary>
        private void Act()
        {
            selected = -1;
            UiController.RollButton.gameObject.SetActive(GameModel.modelState == ModelState.DiceRoll && !GameModel.IsAiTurn);
            UiController.DoubleButton.gameObject.SetActive(CanDouble);
            if (Settings.PlayingTutorial && Tutor())
            {
                return;
            }
            switch (GameModel.modelState)
            {
                case ModelState.InitialRoll:
                    // The dialog shows this roll, and on equal dice rolls the model again itself.
                    // The tutorial's opening roll waits for the Roll button instead.
                    if (!Settings.PlayingTutorial)
                    {
                        GameModel.DoNext();
                        DialogStateManager.OpenDialog(DialogStateManager.InitialRollDialog);
                    }
                    break;
                case ModelState.DisplayWhoFirst:
                case ModelState.AiTakeDouble:
                case ModelState.AiDropDouble:
                    GameModel.DoNext();
                    Act();
                    break;
                case ModelState.DiceRoll:
                    UiController.UpdateBoardState();
                    if (GameModel.IsAiTurn)
                    {
                        Roll();
                    }
                    break;
                case ModelState.AnimateDouble:
                case ModelState.GammonCelebration:
                case ModelState.BackgammonCelebration:
                case ModelState.SwitchToNextPlayer:
                case ModelState.LastMoveDelay:
                    // These animations, and the pause in which the last move stays in sight
                    // before the turn passes, end with GamePlayDoNext in the same model state.
                    if (animated)
                    {
                        animated = false;
                        GameModel.DoNext();
                        Act();
                    }
                    else if (GameModel.modelState == ModelState.SwitchToNextPlayer || GameModel.modelState == ModelState.LastMoveDelay)
                    {
                        animated = true;
                        UiController.StartCoroutine(Pause());
                    }
                    else if (GameModel.modelState == ModelState.AnimateDouble)
                    {
                        animated = true;
                        UiController.AnimateDouble();
                    }
                    else
                    {
                        animated = true;
                        UiController.StartCoroutine(UiController.AnimateBackgammon(GameModel.modelState == ModelState.BackgammonCelebration));
                    }
                    break;
                case ModelState.AnimateMove:
                    // Shows the dice of the moves too, which the opening roll has not. Ends by
                    // advancing the model and GamePlayDoNext.
                    UiController.UpdateBoardState();
                    UiController.AnimateMove();
                    break;
                case ModelState.WaitForMove:
                    UiController.UpdateBoardState();
                    UiController.HideHighlights();
                    UiController.HighlightMoves();
                    break;
                case ModelState.ConfirmDouble:
                    Ask(LORVIVIOLocalization.GetLocalizedText("ConfirmDouble"), "Yes", "No",
                        GameAction.GamePlayConfirmDouble, GameAction.GamePlayCancelDouble);
                    break;
                case ModelState.TakeOrDrop:
                    // The current player offers the cube to the other.
                    var name = GameModel.gameState.CurrentPlayer == 1 ? Settings.Player1Name : Settings.Player2Name;
                    Ask(name + " " + LORVIVIOLocalization.GetLocalizedText("OffersDouble"), "Take", "Drop",
                        GameAction.GamePlayAcceptDouble, GameAction.GamePlayRejectDouble);
                    break;
                case ModelState.RoundComplete:
                    if (GameModel.GameOver)
                    {
                        Settings.SavedGame = null;
                        Main.Instance.SaveSettings();
                    }
                    ChangeState(GameStateManager.GameOverState);
                    break;
            }
        }

        /// <summary>
        /// The roll animation advances the model once and ends with GamePlayDoNext.
        /// </summary>
        private void Roll()
        {
            UiController.RollButton.gameObject.SetActive(false);
            UiController.DoubleButton.gameObject.SetActive(false);
            if (Settings.PlayingTutorial)
            {
                RollTutorialDice();
            }
            UiController.StartCoroutine(UiController.Roll());
        }

        /// <summary>
        /// The tutorial's step of the match: once the player has done what the current step asks,
        /// the next step; its text, and the buttons it asks for. A step that only explains holds
        /// the match until a tap goes on; true while it does.
        /// </summary>
        private bool Tutor()
        {
            var action = Step.Action;
            if (action == "Roll" && GameModel.modelState == ModelState.WaitForMove && !GameModel.IsAiTurn ||
                action == "Move" && GameModel.modelState == ModelState.LastMoveDelay ||
                action == "Double" && GameModel.gameState.DoubleCube > 1)
            {
                NextStep();
                action = Step.Action;
            }
            UiController.Bubble.SetText("Tutorial/" + GameModel.CurrentFlow);
            UiController.RollButton.gameObject.SetActive(action == "Roll" && (GameModel.modelState == ModelState.InitialRoll ||
                                                                              GameModel.modelState == ModelState.DiceRoll && !GameModel.IsAiTurn));
            UiController.DoubleButton.gameObject.SetActive(action == "Double" && CanDouble);
            GameModel.TutorialPaused = action == null;
            return GameModel.TutorialPaused;
        }

        /// <summary>
        /// The current step's entry in the script; an empty one for a step that only explains.
        /// </summary>
        private TutorialScript.Step Step
        {
            get { return script.Steps.FirstOrDefault(s => s.Name == GameModel.CurrentFlow.ToString()) ?? new TutorialScript.Step(); }
        }

        /// <summary>
        /// Goes to the next step and sets the board it shows, if any.
        /// </summary>
        private void NextStep()
        {
            GameModel.CurrentFlow++;
            rolls = 0;
            var step = Step;
            if (step.Checkers1 != null)
            {
                step.Checkers1.CopyTo(GameModel.gameState.Checkers1, 0);
                step.Checkers2.CopyTo(GameModel.gameState.Checkers2, 0);
                UiController.UpdateBoardState();
            }
        }

        /// <summary>
        /// Rolls the step's next dice and plays on from them as the model does after a roll; the
        /// opening roll gives player 1 the first turn.
        /// </summary>
        private void RollTutorialDice()
        {
            var dice = Step.Dice.Skip(2 * rolls++).Take(2).ToList();
            if (dice[0] == dice[1])
            {
                dice.AddRange(dice);
            }
            if (GameModel.modelState == ModelState.InitialRoll)
            {
                GameModel.gameState.CurrentPlayer = 1;
            }
            GameModel.gameState.DiceHops = dice;
            GameModel.CurrentDices.Clear();
            GameModel.CurrentDices.AddRange(dice);
            GameModel.history.Clear();
            GameModel.doAnimateDouble();
        }

        /// <summary>
        /// Ends the tutorial on the main menu, with no match saved for Resume and none of its
        /// moves or rolls left for the match Resume loads.
        /// </summary>
        private void QuitTutorial()
        {
            Settings.PlayingTutorial = false;
            Settings.PendingMoves.Clear();
            Settings.Rolling = false;
            ChangeState(GameStateManager.MainMenuStateInstance);
        }

        private static IEnumerator Pause()
        {
            yield return new WaitForSeconds(0.5f);
            Main.Instance.GameStateManager.FireAction(GameAction.GamePlayDoNext);
        }

        /// <summary>
        /// Selects the checker on the point (the board, -1, selects none) and shows where it can
        /// go.
        /// </summary>
        private void Select(int point)
        {
            if (GameModel.modelState != ModelState.WaitForMove)
            {
                return;
            }
            UiController.HideHighlights();
            UiController.HighlightMoves(point);
            selected = point;
            if (point != -1)
            {
                chains = PossibleMoves.GetAvilableMoves(point, GameModel.gameState);
                UiController.HighlightFields(PossibleMoves.FlatMovesTo(chains));
            }
        }

        /// <summary>
        /// Moves the selected checker to the point (0 bears off) by the shortest of its chains
        /// that ends there, one model step per move, then animates the moves.
        /// </summary>
        private void MoveTo(int point)
        {
            var chain = selected == -1 ? null : chains.Where(c => c.Last().To == point).OrderBy(c => c.Count).FirstOrDefault();
            if (chain == null)
            {
                return;
            }
            UiController.HideHighlights();
            foreach (var move in chain)
            {
                // The move before left the model in AnimateMove; its step returns it to
                // WaitForMove, since the chain goes on.
                if (GameModel.modelState == ModelState.AnimateMove)
                {
                    GameModel.DoNext();
                }
                GameModel.DoNext(move);
            }
            Act();
        }
    }
}
