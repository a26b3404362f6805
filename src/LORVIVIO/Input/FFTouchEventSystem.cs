/*
 * Clears shared touch pointer data whenever a game or dialog state is entered or about to exit.
 * OnEnable stores the enabled instance in a static field, and Init subscribes that instance's
 * handlers to both state managers, so Init must run after some instance is enabled.
 */
using LORVIVIO.StateManagement;
using LORVIVIO.Backgammon;
using LORVIVIO.Backgammon.GameState;
using LORVIVIO.Backgammon.DialogState;
using UnityEngine;

namespace LORVIVIO.Input
{
    [AddComponentMenu("Event/FF Touch Event System")]
    public class FFTouchEventSystem : UI.TouchEventSystem
    {
        /// <summary>
        /// Holds the most recently enabled instance; it is null until OnEnable first runs.
        /// </summary>
        private static FFTouchEventSystem CurrentFFTouchEventSystem;

        public FFTouchEventSystem() { }

        public static void Init()
        {
            // Each Init call adds these handlers again, so repeated calls clear pointer data more
            // than once per transition.
            Main.Instance.GameStateManager.OnStateEnter += CurrentFFTouchEventSystem.OnGameStateChange;
            Main.Instance.GameStateManager.OnStatePreExit += CurrentFFTouchEventSystem.OnGameStateChange;
            Main.Instance.DialogStateManager.OnStateEnter += CurrentFFTouchEventSystem.OnDialogStateChange;
            Main.Instance.DialogStateManager.OnStatePreExit += CurrentFFTouchEventSystem.OnDialogStateChange;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            CurrentFFTouchEventSystem = this;
        }

        private void OnGameStateChange(BaseGameState state, object data)
        {
            // The state and data arguments are ignored; every transition clears the data the same
            // way.
            UI.TouchEventSystem.ClearPointerData();
        }

        private void OnDialogStateChange(BaseDialogState state, object data)
        {
            UI.TouchEventSystem.ClearPointerData();
        }
    }
}
