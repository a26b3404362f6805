/*
 * Runs the match setup screen. Each setup action edits a working GameSettings copy held by the UI
 * controller and redraws the buttons. The help buttons show one help text at a time. Play copies
 * the working choices into AppSettings, saves them, starts a new game and switches to gameplay.
 * The copy travels as state data to the customize and settings screens and comes back through
 * OnEnter, so edits survive those trips, while Back drops them unsaved.
 */
using LORVIVIO.Backgammon.DialogState;
using LORVIVIO.Backgammon.GameLogic.Players;
using LORVIVIO.Backgammon.GameState;
using LORVIVIO.Backgammon.Scenes;
using LORVIVIO.StateManagement;

namespace LORVIVIO.Backgammon
{
    /// <summary>
    /// The match setup. Choices are edited in the UI controller's TempSettings and reach
    /// AppSettings only when the match starts.
    /// </summary>
    public class GameSetupState : CommonGameState<GameSetupStateController, GameSetupUIController>
    {
        // The help text shown, None while both are closed.
        private GameAction _openHelp;

        public GameSetupState(BackgammonGameStateManager stateManager, BackgammonDialogStateManager dialogStateManager)
            : base(stateManager, dialogStateManager)
        {
        }

        public override string Tag
        {
            get { return Scene.GameSetup.ToString(); }
        }

        public override string LevelName
        {
            // The level is named after the tag, so entering this state loads the GameSetup scene.
            get { return Tag; }
        }

        private static AppSettings Settings
        {
            get { return Main.Instance.AppSettings; }
        }

        /// <summary>
        /// The customize and settings screens hand back the choices being edited; from elsewhere
        /// they start as the saved ones.
        /// </summary>
        public override void OnEnter(BaseGameState previousState, object data)
        {
            // This must run first: it loads the scene and finds UiController, which every later
            // line uses.
            base.OnEnter(previousState, data);
            // The freshly loaded scene shows no help text, so the record of the open one is reset
            // to match.
            _openHelp = GameAction.None;
            // Any data that is not a GameSettings, null included, gives a new copy, so edits never
            // touch AppSettings before Play.
            UiController.TempSettings = data as GameSettings ?? new GameSettings
            {
                ScoreToPlayTo = Settings.ScoreToPlayTo,
                Difficulty = Settings.Difficulty,
                PlayerCount = Settings.PlayerCount,
                DoublingCube = Settings.DoublingCube,
                CrawfordRule = Settings.CrawfordRule
            };
            UiController.UpdateButtons();
        }

        public override void OnAction(GameAction gameAction, object data)
        {
            var choices = UiController.TempSettings;
            switch (gameAction)
            {
                case GameAction.SetDifficulty:
                    // data is a boxed int from the UI; any other type makes the cast throw.
                    choices.Difficulty = (AIDifficulty)(int)data;
                    break;
                case GameAction.SetRounds:
                    // data is an index into RoundOptions, so 0 picks its first entry; an index
                    // outside it throws.
                    choices.ScoreToPlayTo = AppSettings.RoundOptions[(int)data];
                    break;
                case GameAction.SetPlayers:
                    // The option index is zero-based: 0 means one player and 1 means two.
                    choices.PlayerCount = (int)data + 1;
                    break;
                case GameAction.ToggleCrawford:
                    choices.CrawfordRule = !choices.CrawfordRule;
                    break;
                case GameAction.ToggleDoubling:
                    choices.DoublingCube = !choices.DoublingCube;
                    break;
                case GameAction.HelpCrawford:
                case GameAction.HelpDoubling:
                    // Help changes no choice, so this returns without redrawing the buttons.
                    ToggleHelp(gameAction);
                    return;
                case GameAction.Customize:
                    // The working choices go along with the int from the UI, so the customize
                    // screen can hand them back.
                    ChangeState(GameStateManager.CustomizeState, new CustomizeStateData(choices, (int)data));
                    return;
                case GameAction.Settings:
                    ChangeState(GameStateManager.SettingsState, choices);
                    return;
                case GameAction.Play:
                    // Only here do the choices reach AppSettings, and they are saved before the
                    // new game starts.
                    Settings.ScoreToPlayTo = choices.ScoreToPlayTo;
                    Settings.Difficulty = choices.Difficulty;
                    Settings.PlayerCount = choices.PlayerCount;
                    Settings.DoublingCube = choices.DoublingCube;
                    Settings.CrawfordRule = choices.CrawfordRule;
                    Main.Instance.SaveSettings();
                    Main.Instance.GameModel.NewGame();
                    ChangeState(GameStateManager.GameplayState);
                    return;
                case GameAction.BackButton:
                    // Nothing is copied over, so leaving here discards the edits.
                    ChangeState(GameStateManager.MainMenuStateInstance);
                    return;
                default:
                    return;
            }
            // Only the five edit cases above reach this line, since each of them breaks out of the
            // switch.
            UiController.UpdateButtons();
        }

        /// <summary>
        /// A help button opens its text, or closes it when that text is the one shown.
        /// </summary>
        private void ToggleHelp(GameAction help)
        {
            // Pressing the help already shown closes it; pressing the other one replaces the
            // record without calling CloseHelp.
            if (_openHelp == help)
            {
                UiController.CloseHelp();
                _openHelp = GameAction.None;
                return;
            }
            if (help == GameAction.HelpCrawford)
            {
                UiController.OpenCrawfordHelp();
            }
            else
            {
                UiController.OpenDoublingHelp();
            }
            _openHelp = help;
        }
    }
}
