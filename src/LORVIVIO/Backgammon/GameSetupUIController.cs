/*
 * Drives the game setup screen. Awake wires each button field to a GameAction and fills the
 * localized labels. UpdateButtons redraws the whole screen from TempSettings and the shared
 * AppSettings, and it changes neither of them. TempSettings is assigned from outside and must be
 * set before UpdateButtons runs. The help methods show one rule explanation at a time in a shared
 * panel, and CloseHelp fades everything out before OnTweenEnd deactivates it.
 */
using System.Collections.Generic;
using DG.Tweening;
using LORVIVIO.StateManagement;
using LORVIVIO.StateManagement.Controllers;
using LORVIVIO.UI;
using UnityEngine;
using UnityEngine.UI;

namespace LORVIVIO.Backgammon
{
    public class GameSetupUIController : StateControllerUiBehaviour
    {
        public GameActionButton BackButton;
        public List<DifficultyButton> DifficultyButtons;
        public List<RoundButton> RoundNumButtons;
        public List<GameActionButton> PlayerNumButtons;

        public ToggleButton RuleCrawfordButton;
        public ToggleButton RuleDoublingButton;

        public GameActionButton StartButton;

        public AtlasImage HelpCrawfordButtonImage;
        public AtlasImage HelpDoublingButtonImage;
        public GameActionButton HelpCrawfordButton;
        public GameActionButton HelpDoublingButton;
        public AtlasImage HelpPanel;

        public List<GameActionButton> CustomizeButtons;

        public Text Name1;
        public Text Name2;
        public Text TitleText;
        public Text PlayToText;
        public Text RuleOptionsText;
        public Text CrawfordText;
        public Text DoublingText;
        public Text CrawfordHelpText;
        public Text DoublingHelpText;

        public GameActionButton ThemeButton;

        private static AppSettings Settings => Main.Instance.AppSettings;

        public GameSettings TempSettings { get; set; }

        protected override void Awake()
        {
            base.Awake();

            BackButton.RegisterClick(GameAction.BackButton);

            // List registrations pass each button's list index as the click argument, so list
            // order must match option order. For example, difficulty button i is compared with the
            // AIDifficulty value i, and round button i with AppSettings.RoundOptions[i].
            DifficultyButtons.RegisterButtonClicks(GameAction.SetDifficulty);
            RoundNumButtons.RegisterButtonClicks(GameAction.SetRounds);
            PlayerNumButtons.RegisterButtonClicks(GameAction.SetPlayers);

            CustomizeButtons.RegisterButtonClicks(GameAction.Customize);

            RuleCrawfordButton.RegisterClick(GameAction.ToggleCrawford);
            RuleDoublingButton.RegisterClick(GameAction.ToggleDoubling);

            StartButton.RegisterClick(GameAction.Play);

            HelpCrawfordButton.RegisterClick(GameAction.HelpCrawford);
            HelpDoublingButton.RegisterClick(GameAction.HelpDoubling);

            ThemeButton.RegisterClick(GameAction.Settings);

            TitleText.SetLocalizedText("GameSetup");
            PlayToText.SetLocalizedText("PlayTo");
            RuleOptionsText.SetLocalizedText("RuleOptions");
            CrawfordText.SetLocalizedText("CrawfordRule");
            DoublingText.SetLocalizedText("DoublingCube");
            CrawfordHelpText.SetLocalizedText("CrawfordRuleDescription");
            DoublingHelpText.SetLocalizedText("DoublingCubeDescription");
            DifficultyButtons.SetLocalizedTexts("Easy", "Medium", "Hard", "Expert");
            StartButton.SetLocalizedText("StartGame");
            PlayerNumButtons.SetLocalizedTexts("Setup/OnePlayer", "Setup/TwoPlayers");
            BackButton.SetLocalizedText("BackButton");
        }

        public void UpdateButtons()
        {
            // Needs at least two customize buttons, each with an AvatarController child; the first
            // shows player 1's avatar and the second player 2's.
            var avatar1Controller = CustomizeButtons[0].GetComponentInChildren<AvatarController>();
            var avatar2Controller = CustomizeButtons[1].GetComponentInChildren<AvatarController>();
            avatar1Controller.AvatarCode = Settings.Player1Avatar;
            avatar2Controller.AvatarCode = Settings.Player2Avatar;

            avatar1Controller.DrawAvatar();
            avatar2Controller.DrawAvatar();

            // Highlights the button whose option equals the target score. RoundOptions needs at
            // least as many entries as RoundNumButtons, or indexing throws, and a score matching
            // no option highlights nothing.
            for (int i = 0; i < RoundNumButtons.Count; i++)
            {
                RoundNumButtons[i].SetSelected(TempSettings.ScoreToPlayTo == AppSettings.RoundOptions[i]);
            }

            for (int i = 0; i < DifficultyButtons.Count; i++)
            {
                // The enum is cast to int, so an underlying value of 2 selects the third button.
                DifficultyButtons[i].SetSelected((int) TempSettings.Difficulty == i);
            }

            for (int i = 0; i < PlayerNumButtons.Count; i++)
            {
                var img = PlayerNumButtons[i].GetComponent<AtlasImage>();
                // Button i stands for i + 1 players: with PlayerCount 2, index 1 gets players-sel
                // and index 0 gets players-unsel.
                img.SetSpriteAndMaterialWithName(TempSettings.PlayerCount == i + 1 ? "players-sel" : "players-unsel");
                img.SetNativeSize();
            }

            RuleDoublingButton.SetState(TempSettings.DoublingCube
                ? ToggleButton.ToggleButtonState.On
                : ToggleButton.ToggleButtonState.Off);
            // Crawford is only offered with the doubling cube on; otherwise it shows Disabled
            // whatever CrawfordRule holds.
            if (TempSettings.DoublingCube)
            {
                RuleCrawfordButton.SetState(TempSettings.CrawfordRule
                    ? ToggleButton.ToggleButtonState.On
                    : ToggleButton.ToggleButtonState.Off);
            }
            else
            {
                RuleCrawfordButton.SetState(ToggleButton.ToggleButtonState.Disabled);
            }

            // Must stay after the toggle states above, since it overrides them: in a one-point
            // match both rule toggles are Disabled whatever the stored flags say.
            if (TempSettings.ScoreToPlayTo == 1)
            {
                RuleCrawfordButton.SetState(ToggleButton.ToggleButtonState.Disabled);
                RuleDoublingButton.SetState(ToggleButton.ToggleButtonState.Disabled);
            }

            // Indices 1 to 3 pick AtlasImages by hierarchy order under ThemeButton, so reordering
            // its children changes which image gets which sprite. Settings are zero-based and
            // sprite names one-based: Background 0 gives back1, and Player1Piece 4 gives checker05
            // through the 00 format.
            ThemeButton.GetComponentsInChildren<AtlasImage>()[1]
                .SetSpriteAndMaterialWithName($"back{Settings.Background + 1}");
            ThemeButton.GetComponentsInChildren<AtlasImage>()[2]
                .SetSpriteAndMaterialWithName($"checker{Settings.Player1Piece + 1:00}");
            ThemeButton.GetComponentsInChildren<AtlasImage>()[3]
                .SetSpriteAndMaterialWithName($"checker{Settings.Player2Piece + 1:00}");
        }
        
        public void OpenCrawfordHelp()
        {
            // Only the Crawford text stays active and its icon becomes a close icon. The panel is
            // activated before its fade, since an inactive object is never drawn.
            HelpDoublingButtonImage.SetSpriteAndMaterialWithName("help_question_mark");
            HelpCrawfordButtonImage.SetSpriteAndMaterialWithName("help_close");
            HelpPanel.gameObject.SetActive(true);
            DoublingHelpText.gameObject.SetActive(false);
            CrawfordHelpText.gameObject.SetActive(true);
            Helpers.Fade(HelpPanel, 1f, 0.5f);
            Helpers.Fade(CrawfordHelpText, 1f, 0.5f);
        }
        
        public void OpenDoublingHelp()
        {
            HelpCrawfordButtonImage.SetSpriteAndMaterialWithName("help_question_mark");
            HelpDoublingButtonImage.SetSpriteAndMaterialWithName("help_close");
            HelpPanel.gameObject.SetActive(true);
            CrawfordHelpText.gameObject.SetActive(false);
            DoublingHelpText.gameObject.SetActive(true);
            Helpers.Fade(HelpPanel, 1f, 0.5f);
            Helpers.Fade(DoublingHelpText, 1f, 0.5f);
        }

        public void CloseHelp()
        {
            // Each fade is given OnTweenEnd, so deactivation waits for the fade instead of cutting
            // it off; OnTweenEnd only deactivates, so running it more than once changes nothing.
            Helpers.Fade(HelpPanel, 0, 0.5f, OnTweenEnd);
            Helpers.Fade(CrawfordHelpText, 0, 0.5f, OnTweenEnd);
            Helpers.Fade(DoublingHelpText, 0, 0.5f, OnTweenEnd);
            HelpCrawfordButtonImage.SetSpriteAndMaterialWithName("help_question_mark");
            HelpDoublingButtonImage.SetSpriteAndMaterialWithName("help_question_mark");
        }
        
        private void OnTweenEnd()
        {
            HelpPanel.gameObject.SetActive(false);
            CrawfordHelpText.gameObject.SetActive(false);
            DoublingHelpText.gameObject.SetActive(false);
        }
    }
}
