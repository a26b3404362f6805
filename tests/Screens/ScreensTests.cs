/*
 * These tests drive the menu screens by invoking button `onClick` handlers directly on a `Main`
 * from `TestApp.Start`. They then check which state the state managers report, what the UI objects
 * show and, after `TestApp.Restart`, what `AppSettings` kept on disk. `Start` gives each test a
 * fresh data folder, so no settings carry over between tests, while `Restart` reopens the same
 * folder to prove a value was saved rather than only held in memory. `Host.RunFrames` is called
 * wherever a result arrives on a later frame, such as an input dialog reply or a purchase.
 * `OpenEditor` chains main menu, setup and avatar editor for one player.
 */
using System.Linq;
using LORVIVIO.Backgammon;
using LORVIVIO.Backgammon.GameLogic.Data;
using LORVIVIO.Backgammon.GameLogic.Players;
using LORVIVIO.UI;
using Native;
using UnityEngine;
using Xunit;

namespace Backgammon.Tests
{
    public class ScreensTests
    {
        [Fact]
        public void MainMenuKeepsTheSoundChoiceAndOffersResumeOnlyForASavedMatch()
        {
            // Only the screen scenes are registered here; the setup test below adds the gameplay
            // scenes because it starts a match.
            var main = TestApp.Start(ScreenScenes.All);
            var menu = main.GameStateManager.MainMenuStateInstance.UiController;
            // With no saved game, Resume starts hidden.
            Assert.False(menu.Button_Resume.gameObject.activeSelf);

            // The restart at the end expects `SoundOn` to be false, which holds only if this
            // single toggle turned it off and was written to the settings file.
            menu.Button_Sound.onClick.Invoke();
            // `SavedGame` is set only in memory; the round trip through Stats and Back makes the
            // menu show again and re-check it.
            main.AppSettings.SavedGame = new SavedGameState();
            menu.Button_Stats.onClick.Invoke();
            main.GameStateManager.StatsState.UiController.BackButton.onClick.Invoke();

            Assert.True(main.GameStateManager.MainMenuStateInstance.UiController.Button_Resume.gameObject.activeSelf);
            // `Restart` reloads settings from the same folder, so this reads the saved value, not
            // the in-memory one.
            Assert.False(TestApp.Restart().AppSettings.SoundOn);
        }

        [Fact]
        public void SetupChoicesSurviveTheThemeScreenAndStartTheMatch()
        {
            var main = TestApp.Start(ScreenScenes.All.Concat(GameplayScenes.All).ToArray());
            var states = main.GameStateManager;
            states.MainMenuStateInstance.UiController.Button_Play.onClick.Invoke();
            var setup = states.GameSetupState.UiController;
            // A fresh install defaults to the first round option.
            Assert.Equal(AppSettings.RoundOptions[0], setup.TempSettings.ScoreToPlayTo);

            // Per the saved-settings check below, difficulty index 2 gives `AIDifficulty.Hard`,
            // round index 2 gives `RoundOptions[2]`, and player index 1 gives `PlayerCount` 2; the
            // doubling button flips the cube to false.
            setup.DifficultyButtons[2].onClick.Invoke();
            setup.RoundNumButtons[2].onClick.Invoke();
            setup.PlayerNumButtons[1].onClick.Invoke();
            setup.RuleDoublingButton.onClick.Invoke();
            // The chosen round button switches to the selected sprite.
            Assert.Equal("rounds-sel", setup.RoundNumButtons[2].GetComponent<AtlasImage>().sprite.name);
            setup.HelpCrawfordButton.onClick.Invoke();
            Assert.True(setup.CrawfordHelpText.gameObject.activeSelf);
            // The second press closes the help; the panel is checked only after 60 frames, so a
            // close that spans several frames has finished.
            setup.HelpCrawfordButton.onClick.Invoke();
            Host.RunFrames(60);
            Assert.False(setup.HelpPanel.gameObject.activeSelf);

            // A trip to the theme screen and back must keep the unsaved setup choices in
            // `TempSettings`, while `main.AppSettings` still holds the default until Start is
            // pressed.
            setup.ThemeButton.onClick.Invoke();
            states.SettingsState.UiController.BackButton.onClick.Invoke();
            // The controller is fetched again after coming back from the settings state.
            setup = states.GameSetupState.UiController;
            Assert.Equal(AppSettings.RoundOptions[2], setup.TempSettings.ScoreToPlayTo);
            Assert.Equal(AppSettings.RoundOptions[0], main.AppSettings.ScoreToPlayTo);

            // Start commits the temporary choices to the game model and the settings, and moves to
            // gameplay.
            setup.StartButton.onClick.Invoke();
            Assert.Same(states.GameplayState, states.CurrentState);
            Assert.True(main.GameModel.GameInProgress);
            Assert.Equal((AppSettings.RoundOptions[2], 2, false), (main.GameModel.ScoreToPlayTo, main.GameModel.PlayerCount, main.GameModel.DoublingCube));
            // After a restart the committed choices, Hard difficulty included, are read back from
            // disk.
            var saved = TestApp.Restart().AppSettings;
            Assert.Equal((AIDifficulty.Hard, AppSettings.RoundOptions[2], 2, false), (saved.Difficulty, saved.ScoreToPlayTo, saved.PlayerCount, saved.DoublingCube));
        }

        [Fact]
        public void CustomizedAvatarIsSavedAfterThePromptOnBackAndNamedThroughTheInputDialog()
        {
            var main = TestApp.Start(ScreenScenes.All);
            var states = main.GameStateManager;
            // Index 1 is the second player, whose default name "Player 2" the input request must
            // carry.
            var editor = OpenEditor(main, 1);

            editor.NameButton.onClick.Invoke();
            // The input dialog module records each request sent to it; the request carries the
            // current name as its value.
            var input = MessageBridge.Module<InputDialogModule>();
            Assert.Contains("\"value\":\"Player 2\"", input.Shown);
            // The entered name comes back through the bridge, and one frame delivers it into
            // `AppSettings` while the editor is still open.
            input.Enter("Ann");
            Host.RunFrames(1);
            Assert.Equal("Ann", main.AppSettings.Player2Name);

            editor.FeatureButtons.transform.GetChild(1).GetComponent<GameActionButton>().onClick.Invoke();
            // The first locked option among the first six is found with `IsLocked`, so the test
            // does not depend on which option is locked.
            var locked = Enumerable.Range(0, 6).First(editor.IsLocked);
            editor.OptionButtons.transform.GetChild(locked).GetComponent<GameActionButton>().onClick.Invoke();
            // Tapping a locked option opens the unlock dialog for the avatars product instead of
            // selecting it.
            var unlock = main.DialogStateManager.UnlockDialog;
            Assert.Same(unlock, main.DialogStateManager.CurrentState);
            Assert.Equal(Products.GetTitle(Products.UnlockAvatars), unlock.DialogController.TitleText.text);
            // The dialog is closed without buying, so the option stays locked.
            unlock.DialogController.CloseButton.onClick.Invoke();

            // A picked hair colour shows on the avatar at once.
            editor.FeatureButtons.transform.GetChild(6).GetComponent<GameActionButton>().onClick.Invoke();
            editor.ColorButtons.transform.GetChild(1).GetComponent<GameActionButton>().onClick.Invoke();
            Host.RunFrames(1);
            // Colour button 1 maps through `ColorIndices[1]` to a `HAIR_COLOR` option; its
            // `imageIndex` is the suffix each hair sprite must end with, so an `imageIndex` of 3
            // expects names like "hair-…-3".
            var frame = "-" + AvatarFeature.HAIR_COLOR.Options[CustomizeUIController.ColorIndices[1]].imageIndex;
            Assert.Contains(editor.WorkingAvatar.GetComponentsInChildren<AtlasImage>(), image => image.sprite.name.StartsWith("hair-") && image.sprite.name.EndsWith(frame));

            (editor.WorkingAvatar.IsMale ? editor.FemaleButton : editor.MaleButton).onClick.Invoke();
            // Switching gender makes `AvatarCode` differ from the saved one, which is what makes
            // Back ask before leaving.
            var avatar = editor.WorkingAvatar.AvatarCode;
            Assert.NotEqual(avatar, main.AppSettings.Player2Avatar);
            // With unsaved changes, Back stays on the editor and raises the question dialog;
            // accepting it saves and goes on to setup.
            editor.BackButton.onClick.Invoke();
            Assert.Same(states.CustomizeState, states.CurrentState);
            main.DialogStateManager.QuestionDialog.DialogController.AcceptButton.onClick.Invoke();

            Assert.Same(states.GameSetupState, states.CurrentState);
            // Both the avatar code and the name entered earlier survive a restart.
            var saved = TestApp.Restart().AppSettings;
            Assert.Equal((avatar, "Ann"), (saved.Player2Avatar, saved.Player2Name));
        }

        [Fact]
        public void PagesAndRandomPicksFollowTheAvatarsGender()
        {
            var editor = OpenEditor(TestApp.Start(ScreenScenes.All), 0);
            // Feature button 4 is the mouth feature in this editor.
            var mouth = editor.FeatureButtons.transform.GetChild(4).GetComponent<GameActionButton>();

            editor.FemaleButton.onClick.Invoke();
            mouth.onClick.Invoke();
            editor.RightButton.onClick.Invoke();
            editor.OptionButtons.transform.GetChild(0).GetComponent<GameActionButton>().onClick.Invoke();
            // Reopening the mouth feature after picking the first option on page 1 lands on that
            // option's page.
            mouth.onClick.Invoke();
            // A female avatar's second mouth page holds the shared mouths; a male one has one page.
            Assert.Equal((1L, 0L, 2), (editor.CurrentPage, editor.SelectedIndex, editor.NumPages));
            editor.MaleButton.onClick.Invoke();
            // Switching to male leaves one page and resets to page 0.
            Assert.Equal((0L, 1), (editor.CurrentPage, editor.NumPages));

            editor.FemaleButton.onClick.Invoke();
            // Twenty random draws lower the chance that a wrong pick slips through; each must
            // avoid male-only clothes and hair for a female avatar.
            for (int i = 0; i < 20; i++)
            {
                editor.ToggleButton.onClick.Invoke();
                foreach (var feature in new[] { AvatarFeature.CLOTHES, AvatarFeature.HAIR })
                {
                    Assert.NotEqual(RandomAvatarIdentity.Male, feature.Options[editor.WorkingAvatar.GetFeatureValue(feature)].identity);
                }
            }
        }

        [Fact]
        public void AnUnchangedRobotAvatarLeavesTheEditorWithoutThePrompt()
        {
            var main = TestApp.Start(ScreenScenes.All);
            var states = main.GameStateManager;
            // Only one bit is set, one position past the sum of all feature bit widths; if the
            // widths summed to 40, the code would be `1L << 41`.
            main.AppSettings.Player1Avatar = 1L << (AvatarController.featureMapToBits.Values.Sum() + 1);

            // With nothing changed, Back goes straight to setup with no question.
            OpenEditor(main, 0).BackButton.onClick.Invoke();
            Assert.Same(states.GameSetupState, states.CurrentState);
        }

        [Fact]
        public void PickedBackgroundAndCheckersAreKeptAndALockedThemeIsSoldThroughTheUnlockDialog()
        {
            var main = TestApp.Start(ScreenScenes.All);
            main.GameStateManager.MainMenuStateInstance.UiController.Button_Settings.onClick.Invoke();
            var settings = main.GameStateManager.SettingsState.UiController;
            // A fresh install gives player 2 a checker of its own.
            var marker = settings.PieceButtons[1].transform.GetComponentInChildrenWithTag<AtlasImage>("star");
            Assert.True(marker.enabled);
            // "checker-sel2" is the marker sprite for the second player's checker.
            Assert.Equal("checker-sel2", marker.sprite.name);

            settings.BackButtons[2].onClick.Invoke();
            settings.PieceButtons[3].onClick.Invoke();
            // The selected background shows its star mark.
            Assert.True(settings.BackButtons[2].transform.GetComponentInChildrenWithTag<AtlasImage>("star").enabled);
            // Paging right brings background 3 into view, and it is locked.
            settings.BackRightButton.onClick.Invoke();
            Assert.True(settings.BackButtons[3].transform.GetComponentInChildrenWithTag<AtlasImage>("lock").enabled);
            // Tapping a locked theme opens the unlock dialog instead of selecting it.
            settings.BackButtons[3].onClick.Invoke();

            var unlock = main.DialogStateManager.UnlockDialog;
            Assert.Same(unlock, main.DialogStateManager.CurrentState);
            Assert.Equal(Products.GetTitle(Products.UnlockThemes), unlock.DialogController.TitleText.text);
            // The store module completes only the next purchase as paid; without this call the
            // purchase stays unpaid, as a store test checks.
            MessageBridge.Module<StoreModule>().PayNextPurchase();
            unlock.DialogController.PurchaseButton.onClick.Invoke();
            // One frame lets the purchase result reach the settings screen, which then clears the
            // lock.
            Host.RunFrames(1);
            Assert.False(settings.BackButtons[3].transform.GetComponentInChildrenWithTag<AtlasImage>("lock").enabled);
            settings.BackButton.onClick.Invoke();
            Assert.Same(main.GameStateManager.MainMenuStateInstance, main.GameStateManager.CurrentState);
            var saved = TestApp.Restart().AppSettings;
            // Background stays 2, so unlocking theme 3 did not select it.
            Assert.Equal((2, 3, 0), (saved.Background, saved.Player1Piece, saved.Player2Piece));
        }

        [Fact]
        public void StatisticsAreClearedOnlyWhenTheQuestionIsAccepted()
        {
            var main = TestApp.Start(ScreenScenes.All);
            main.AppSettings.GamesPlayed = 4;
            main.AppSettings.GamesWins = 3;
            // Saving before opening Stats makes the screen read 4 played and 3 won, and 3 / 4
            // shows as "75%".
            main.SaveSettings();
            main.GameStateManager.MainMenuStateInstance.UiController.Button_Stats.onClick.Invoke();
            var stats = main.GameStateManager.StatsState.UiController;
            var question = main.DialogStateManager.QuestionDialog;
            Assert.Equal("75%", stats.WonGamesRatioText.text);

            stats.ResetButton.onClick.Invoke();
            question.DialogController.RejectButton.onClick.Invoke();
            // Rejecting the question leaves the played count at 4.
            Assert.Equal("4", stats.PlayedGamesCountText.text);
            stats.ResetButton.onClick.Invoke();
            question.DialogController.AcceptButton.onClick.Invoke();

            Assert.Equal("0", stats.PlayedGamesCountText.text);
            // Accepting zeroes the counts on screen and in the saved settings.
            Assert.Equal(0, TestApp.Restart().AppSettings.GamesWins);
        }

        [Fact]
        public void ReviewYesOpensTheStorePageAndNoOnlyCloses()
        {
            var main = TestApp.Start(ScreenScenes.All);
            var menu = main.GameStateManager.MainMenuStateInstance.UiController;
            var review = main.DialogStateManager.ReviewDialog;

            menu.Button_Review.onClick.Invoke();
            review.DialogController.NoButton.onClick.Invoke();
            // No closes the review dialog and leaves no dialog current.
            Assert.Null(main.DialogStateManager.CurrentState);
            menu.Button_Review.onClick.Invoke();
            review.DialogController.YesButton.onClick.Invoke();

            Assert.Null(main.DialogStateManager.CurrentState);
            // Over both presses exactly one URL was opened: the store page built from the app
            // identifier, so No opened nothing.
            Assert.Equal(new[] { "market://details?id=" + Application.identifier }, Application.OpenedURLs);
        }

        /// <summary>
        /// From the main menu through the setup screen to the avatar editor of the player.
        /// </summary>
        private static CustomizeUIController OpenEditor(Main main, int player)
        {
            // Play leads to the setup screen, whose customize buttons are indexed by player.
            main.GameStateManager.MainMenuStateInstance.UiController.Button_Play.onClick.Invoke();
            main.GameStateManager.GameSetupState.UiController.CustomizeButtons[player].onClick.Invoke();
            return main.GameStateManager.CustomizeState.UiController;
        }
    }
}
