namespace LORVIVIO.Backgammon
{
    using LORVIVIO.Backgammon.DialogState;
    using LORVIVIO.Backgammon.GameLogic;
    using LORVIVIO.Backgammon.GameState;
    using LORVIVIO.Backgammon.Scenes;
    using LORVIVIO.StateManagement;
    using UnityEngine;

    /// <summary>
    /// The state when the game has been won.
    /// </summary>
    public class GameOverState : CommonGameState<GameOverStateController, GameOverUIController>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GameOverState"/> class.
        /// </summary>
        /// <param name="stateManager">The state manager.</param>
        /// <param name="dialogSateManager">The dialog sate manager.</param>
        public GameOverState(BackgammonGameStateManager stateManager, BackgammonDialogStateManager dialogSateManager)
            : base(stateManager, dialogSateManager)
        {
        }

        /// <summary>
        /// Gets a unique tag to identify this state.
        /// </summary>
        /// <value>
        /// The tag.
        /// </value>
        public override string Tag
        {
            get { return Scene.GameOver.ToString(); }
        }

        /// <summary>
        /// Gets the name of the level.
        /// </summary>
        /// <value>
        /// The name of the level.
        /// </value>
        public override string LevelName
        {
            get { return Tag; }
        }

        /// <summary>
        /// Gets the game model.
        /// </summary>
        private GameModel GameModel
        {
            get { return Main.Instance.GameModel; }
        }

        /// <summary>
        /// Called when this state is being entered.
        /// </summary>
        /// <param name="previousState">The previous state.</param>
        /// <param name="data">The data.</param>
        public override void OnEnter(BaseGameState previousState, object data)
        {
            base.OnEnter(previousState, data);

            // The score is refreshed on entry for both match end and round end.
            UiController.UpdateScore();

            // GameOver set means the whole match ended. Otherwise only a round ended.
            if (GameModel.GameOver)
            {
                // "lose" plays only when the winner index equals the AI player's index. Any other
                // winner plays "win".
                if (GameModel.aiPlayerIndex == GameModel.gameState.GetWinner())
                {
                    SaladAudioSource.Current.PlayAudioClip("lose");
                }
                else
                {
                    SaladAudioSource.Current.PlayAudioClip("win");
                }
            }
            else
            {
                SaladAudioSource.Current.PlayAudioClip("roundover");
            }
        }

        /// <summary>
        /// Called when an action is being taken.
        /// </summary>
        /// <param name="gameAction">The game action.</param>
        /// <param name="data">The data.</param>
        public override void OnAction(GameAction gameAction, object data)
        {
            switch (gameAction)
            {
                case GameAction.BackButton:
                    // After a finished match, Back returns to the main menu. After a round, play
                    // continues.
                    if (GameModel.GameOver)
                    {
                        this.ChangeState(this.GameStateManager.MainMenuStateInstance);
                    }
                    else
                    {
                        // A new round must be started before entering gameplay so it does not
                        // resume the finished round.
                        GameModel.NewRound();
                        this.ChangeState(this.GameStateManager.GameplayState);
                    }
                    break;
            }
        }
    }
}
