using System;
using LORVIVIO.Backgammon.DialogState;
using LORVIVIO.Backgammon.GameState;
using LORVIVIO.Backgammon.Scenes;
using LORVIVIO.StateManagement;

namespace LORVIVIO.Backgammon
{
    /// <summary>
    /// The theme screen: the board background and the checkers of both players, and the sign-in
    /// to the game services. Back returns to the screen it came from, with the data it was given.
    /// </summary>
    public class SettingsState : CommonGameState<SettingsStateController, SettingsUIController>
    {
        private BaseGameState _returnState;
        private object _returnData;

        public SettingsState(BackgammonGameStateManager stateManager, BackgammonDialogStateManager dialogStateManager)
            : base(stateManager, dialogStateManager)
        {
        }

        public override string Tag
        {
            get { return Scene.Settings.ToString(); }
        }

        public override string LevelName
        {
            get { return Tag; }
        }

        private static AppSettings Settings
        {
            get { return Main.Instance.AppSettings; }
        }

        public override void OnEnter(BaseGameState previousState, object data)
        {
            base.OnEnter(previousState, data);
            _returnState = previousState;
            _returnData = data;
            UiController.UpdateButtons();

            // Removed in OnExit, so they refresh only this screen while it is shown.
            Main.Instance.BillingManager.OnPurchased += Refresh;
            Main.Instance.GameServicesManager.OnConnectionChanged += Refresh;
        }

        public override void OnExit(BaseGameState nextState, object data)
        {
            Main.Instance.BillingManager.OnPurchased -= Refresh;
            Main.Instance.GameServicesManager.OnConnectionChanged -= Refresh;
            base.OnExit(nextState, data);
        }

        public override void OnAction(GameAction gameAction, object data)
        {
            switch (gameAction)
            {
                case GameAction.SettingsScrollBack:
                    UiController.backOffset += (int)data;
                    break;
                case GameAction.SettingsScrollPiece:
                    UiController.pieceOffset += (int)data;
                    break;
                case GameAction.SettingsSelectBack:
                    var background = (int)data + UiController.backOffset;
                    if (!Unlock(background))
                    {
                        Settings.Background = background;
                        Main.Instance.SaveSettings();
                    }
                    break;
                case GameAction.SettingsSelectPiece:
                    // The picked checker goes to player 1, and player 1's former checker to
                    // player 2, so the two players never share one.
                    var piece = (int)data + UiController.pieceOffset;
                    if (!Unlock(piece) && piece != Settings.Player1Piece)
                    {
                        Settings.Player2Piece = Settings.Player1Piece;
                        Settings.Player1Piece = piece;
                        Main.Instance.SaveSettings();
                    }
                    break;
                case GameAction.SettingsGoogle:
                    if (Main.Instance.GameServicesManager.IsConnected)
                    {
                        Main.Instance.GameServicesManager.SignOut();
                    }
                    else
                    {
                        Main.Instance.GameServicesManager.SignIn();
                    }
                    return;
                case GameAction.BackButton:
                    ChangeState(_returnState, _returnData);
                    return;
                default:
                    return;
            }
            UiController.UpdateButtons();
        }

        /// <summary>
        /// A locked item opens the dialog that sells the themes instead of being picked.
        /// </summary>
        private bool Unlock(int index)
        {
            if (!UiController.IsItemLocked(index))
            {
                return false;
            }
            DialogStateManager.OpenDialog(DialogStateManager.UnlockDialog, Products.UnlockThemes);
            return true;
        }

        private void Refresh(object sender, EventArgs e)
        {
            UiController.UpdateButtons();
        }
    }
}
