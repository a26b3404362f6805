/*
 * Starts the app and checks the main menu's button texts, and how game actions move between
 * screens and close an open dialog.
 */
using LORVIVIO.StateManagement;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Backgammon.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void MainStartsOnTheMainMenuWithItsTexts()
        {
            var main = TestApp.Start();

            var menu = main.GameStateManager.MainMenuStateInstance;
            Assert.Same(menu, main.GameStateManager.CurrentState);
            Assert.Equal("Start game", menu.UiController.Button_Play.GetComponentInChildren<Text>().text);
            Assert.Equal("Rate the game", menu.UiController.Button_Review.GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void AnActionReachesOnlyTheCurrentScreenAndAScreenChangeClosesTheDialog()
        {
            // Starts with ScreenScenes.All, so the review dialog and the statistics screen can be
            // built when their actions fire.
            var main = TestApp.Start(ScreenScenes.All);
            var states = main.GameStateManager;

            states.FireAction(GameAction.Review);
            Assert.Same(main.DialogStateManager.ReviewDialog, main.DialogStateManager.CurrentState);
            // Changing screen while the review dialog is open closes it and leaves no review
            // controller in the scene.
            states.FireAction(GameAction.Stats);
            Assert.Same(states.StatsState, states.CurrentState);
            Assert.Null(main.DialogStateManager.CurrentState);
            Assert.Null(Object.FindObjectOfType<ReviewDialogController>());

            // The main menu's action means nothing to the statistics screen.
            states.FireAction(GameAction.Shop);
            Assert.Same(states.StatsState, states.CurrentState);
        }
    }
}
