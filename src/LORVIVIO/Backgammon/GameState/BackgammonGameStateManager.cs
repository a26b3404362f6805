/*
 * Builds one instance of every screen state up front, giving each this manager and the dialog
 * manager. It then routes screen changes, UI actions and per-frame updates to whichever state is
 * current.
 */
using LORVIVIO.Backgammon.DialogState;
using LORVIVIO.StateManagement;
using LORVIVIO.StateManagement.States;

namespace LORVIVIO.Backgammon.GameState
{
    /// <summary>
    /// Holds one instance of each screen state and the current one.
    /// </summary>
    public class BackgammonGameStateManager : StateManager<BaseGameState>
    {
        /// <summary>
        /// This is the same dialog manager the states receive, kept here so auto-clearing dialogs
        /// can be closed on a screen change.
        /// </summary>
        private readonly BackgammonDialogStateManager dialogStateManager;

        public BackgammonGameStateManager(BackgammonDialogStateManager dialogStateManager)
        {
            this.dialogStateManager = dialogStateManager;
            // States are created once and reused, so a state keeps its fields across visits;
            // GameSetupState resets its own on each entry.
            MainMenuStateInstance = new MainMenuState(this, dialogStateManager);
            GameSetupState = new GameSetupState(this, dialogStateManager);
            CustomizeState = new CustomizeState(this, dialogStateManager);
            GameplayState = new GameplayState(this, dialogStateManager);
            GameOverState = new GameOverState(this, dialogStateManager);
            SettingsState = new SettingsState(this, dialogStateManager);
            StatsState = new StatsState(this, dialogStateManager);
            ShopState = new ShopState(this, dialogStateManager);
        }

        public MainMenuState MainMenuStateInstance { get; private set; }

        public GameSetupState GameSetupState { get; private set; }

        public CustomizeState CustomizeState { get; private set; }

        public GameplayState GameplayState { get; private set; }

        public GameOverState GameOverState { get; private set; }

        public SettingsState SettingsState { get; private set; }

        public StatsState StatsState { get; private set; }

        public ShopState ShopState { get; private set; }

        /// <summary>
        /// An open dialog that clears itself is closed first, since the new level replaces its
        /// scene.
        /// </summary>
        public void ChangeState(BaseGameState state, object data = null)
        {
            // Dialogs whose AutoClear returns false stay open across the switch.
            var dialog = dialogStateManager.CurrentState;
            if (dialog != null && dialog.AutoClear())
            {
                dialogStateManager.CloseCurrentDialogIfPresent();
            }
            SwitchTo(state, data);
        }

        public void FireAction(GameAction action, object data = null)
        {
            // Until Main.Start makes the first change there is no current state, so actions and
            // updates are dropped rather than failing.
            if (CurrentState != null)
            {
                CurrentState.OnAction(action, data);
            }
        }

        public void Update()
        {
            if (CurrentState != null)
            {
                CurrentState.Update();
            }
        }
    }
}
