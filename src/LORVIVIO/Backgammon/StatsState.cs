/*
 * Shows the statistics on entry and turns Reset into a yes/no question whose accept arrives back
 * here as StatsDoReset. BackButton always returns to the main menu.
 */
using LORVIVIO.Backgammon.DialogState;
using LORVIVIO.Backgammon.GameState;
using LORVIVIO.Backgammon.Scenes;
using LORVIVIO.StateManagement;

namespace LORVIVIO.Backgammon
{
    /// <summary>
    /// The statistics. Reset asks first; only the question's accept (StatsDoReset) clears them.
    /// </summary>
    public class StatsState : CommonGameState<StatsStateController, StatsUiController>
    {
        public StatsState(BackgammonGameStateManager stateManager, BackgammonDialogStateManager dialogStateManager)
            : base(stateManager, dialogStateManager)
        {
        }

        public override string Tag
        {
            get { return Scene.Stats.ToString(); }
        }

        public override string LevelName
        {
            get { return Tag; }
        }

        public override void OnEnter(BaseGameState previousState, object data)
        {
            base.OnEnter(previousState, data);
            // Refreshed on each entry, so the figures are current whenever the screen is shown.
            UiController.UpdateStats();
        }

        public override void OnAction(GameAction gameAction, object data)
        {
            switch (gameAction)
            {
                case GameAction.StatsReset:
                    Ask(LORVIVIOLocalization.GetLocalizedText("ClearStatsQuestion"), "Yes", "No",
                        GameAction.StatsDoReset, GameAction.None);
                    break;
                case GameAction.StatsDoReset:
                    UiController.ResetStats();
                    // Saved right after the reset, so it is stored and not only shown.
                    Main.Instance.SaveSettings();
                    break;
                case GameAction.BackButton:
                    ChangeState(GameStateManager.MainMenuStateInstance);
                    break;
            }
        }
    }
}
