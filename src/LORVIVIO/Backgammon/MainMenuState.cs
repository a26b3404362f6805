/*
 * Turns each menu action into a screen change through the game state manager or a dialog opened
 * through the dialog state manager. Resuming copies the saved match from the app settings into the
 * shared game model before switching to gameplay. Help asks a yes/no question, and its accept
 * comes back to OnAction as TutorialDialogAccept. The app settings are read through Main.Instance
 * on each access.
 */
using LORVIVIO.Backgammon.DialogState;
using LORVIVIO.Backgammon.GameLogic.Data;
using LORVIVIO.Backgammon.GameLogic.Players;
using LORVIVIO.Backgammon.GameState;
using LORVIVIO.Backgammon.Scenes;
using LORVIVIO.StateManagement;

namespace LORVIVIO.Backgammon
{
    /// <summary>
    /// The main menu: it leads to the other screens and dialogs, resumes a saved match and
    /// switches the sound.
    /// </summary>
    public class MainMenuState : CommonGameState<MainMenuStateController, MainMenuUiController>
    {
        public MainMenuState(BackgammonGameStateManager stateManager, BackgammonDialogStateManager dialogStateManager)
            : base(stateManager, dialogStateManager)
        {
        }

        /// <summary>
        /// The name of Scene.MainMenu, "MainMenu"; LevelName returns the same string.
        /// </summary>
        public override string Tag
        {
            get { return Scene.MainMenu.ToString(); }
        }

        public override string LevelName
        {
            get { return Tag; }
        }

        private static AppSettings Settings
        {
            get { return Main.Instance.AppSettings; }
        }

        /// <summary>
        /// Resume shows only while a match left with Back is saved.
        /// </summary>
        public override void OnEnter(BaseGameState previousState, object data)
        {
            base.OnEnter(previousState, data);
            // Checked on each entry, so the button follows the saved match's state whenever the
            // menu is shown again.
            UiController.Button_Resume.gameObject.SetActive(Settings.SavedGame != null);
        }

        public override void OnAction(GameAction gameAction, object data)
        {
            switch (gameAction)
            {
                case GameAction.Play:
                    ChangeState(GameStateManager.GameSetupState);
                    break;
                case GameAction.Resume:
                    // Repeats the check behind the button's visibility, so a Resume action with no
                    // saved match does nothing.
                    if (Settings.SavedGame != null)
                    {
                        // Loaded before the state change, so the model already holds the resumed
                        // match when the gameplay state is entered.
                        Main.Instance.GameModel.LoadSettings(Settings.SavedGame);
                        ChangeState(GameStateManager.GameplayState);
                    }
                    break;
                case GameAction.Shop:
                    ChangeState(GameStateManager.ShopState);
                    break;
                case GameAction.Settings:
                    ChangeState(GameStateManager.SettingsState);
                    break;
                case GameAction.Stats:
                    ChangeState(GameStateManager.StatsState);
                    break;
                case GameAction.VIP:
                    DialogStateManager.OpenDialog(DialogStateManager.VipDialog);
                    break;
                case GameAction.Review:
                    DialogStateManager.OpenDialog(DialogStateManager.ReviewDialog);
                    break;
                case GameAction.Grid:
                    DialogStateManager.OpenDialog(DialogStateManager.CrossPromoDialog);
                    break;
                case GameAction.ProvidersDebug:
                    DialogStateManager.OpenDialog(DialogStateManager.ProviderSelectorDialog);
                    break;
                case GameAction.Help:
                    // The answer returns here as TutorialDialogAccept or TutorialDialogReject.
                    // Reject has no case, so it does nothing. The question is localized, but "Yes"
                    // and "No" are passed as they stand.
                    Ask(LORVIVIOLocalization.GetLocalizedText("TutorialQuestion"), "Yes", "No",
                        GameAction.TutorialDialogAccept, GameAction.TutorialDialogReject);
                    break;
                case GameAction.TutorialDialogAccept:
                    StartTutorial();
                    break;
                case GameAction.Sound:
                    // Saved at once so the choice persists.
                    Settings.SoundOn = !Settings.SoundOn;
                    Main.Instance.SaveSettings();
                    break;
            }
        }

        /// <summary>
        /// The tutorial's match: one player against the computer at its best, with the cube, from
        /// the first step; the setup screen's choices stay as they are.
        /// </summary>
        private void StartTutorial()
        {
            var model = Main.Instance.GameModel;
            // The setup screen's values are kept so NewGame sees one player at Expert and they can
            // be put back afterwards. For example, a count of 2 is kept, NewGame runs with 1, and
            // 2 is restored.
            var players = Settings.PlayerCount;
            var difficulty = Settings.Difficulty;
            Settings.PlayerCount = 1;
            Settings.Difficulty = AIDifficulty.Expert;
            // Unlike the count and the difficulty, this flag is left set after NewGame.
            Settings.PlayingTutorial = true;
            model.NewGame();
            Settings.PlayerCount = players;
            Settings.Difficulty = difficulty;
            // Set after NewGame, so whatever NewGame chose for them is replaced.
            model.DoublingCube = true;
            model.GameScore.IsCrawfordRound = false;
            // The tutorial flow begins at its first step, the initial roll.
            model.CurrentFlow = TutorialStep.InitRoll;
            ChangeState(GameStateManager.GameplayState);
        }
    }
}
