using System;
using System.Linq;
using LORVIVIO.Backgammon;
using LORVIVIO.Backgammon.GameLogic;
using LORVIVIO.Backgammon.GameLogic.Data;
using LORVIVIO.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Backgammon.Tests
{
    /// <summary>
    /// The gameplay screen, its dialogs, the game-over screen and the main menu as their controllers
    /// expect them, and the moves of a match played through the screen's buttons.
    /// </summary>
    internal static class GameplayScenes
    {
        public static Main App
        {
            get { return Main.Instance; }
        }

        public static GameModel Model
        {
            get { return App.GameModel; }
        }

        public static GameplayUIController Ui
        {
            get { return App.GameStateManager.GameplayState.UiController; }
        }

        /// <summary>
        /// The gameplay screen, its dialogs and the game-over screen.
        /// </summary>
        public static readonly (string, Action)[] All =
        {
            ("QuestionDialog", () => TestApp.Fill(TestApp.Add<QuestionDialogController>())),
            ("Gameplay", BuildGameplay),
            ("GameOver", () => TestApp.Fill(TestApp.Add<GameOverUIController>())),
            ("InitialRollDialog", () =>
            {
                var dialog = TestApp.Fill(TestApp.Add<InitialRollDialogController>());
                foreach (var badge in new[] { dialog.Player1Order, dialog.Player2Order })
                {
                    TestApp.Add<Text>(badge.AddComponent<AtlasImage>().transform);
                }
            }),
            ("ScoreDialog", () => TestApp.Fill(TestApp.Add<ScoreDialogController>()))
        };

        /// <summary>
        /// A new match entered as the setup screen's Play does, with the opening roll played.
        /// </summary>
        public static void StartMatch(int players, int scoreToPlayTo = 1)
        {
            TestApp.Start(All);
            App.AppSettings.PlayerCount = players;
            App.AppSettings.ScoreToPlayTo = scoreToPlayTo;
            Model.NewGame();
            App.GameStateManager.ChangeState(App.GameStateManager.GameplayState);
            Assert(Pump(() =>
            {
                var dialog = UnityEngine.Object.FindObjectOfType<InitialRollDialogController>();
                if (dialog != null && dialog.RollButton.gameObject.activeSelf)
                {
                    dialog.RollButton.onClick.Invoke();
                }
                return dialog == null;
            }));
        }

        /// <summary>
        /// Frames of a tenth of a second until the condition holds; false if it never does.
        /// </summary>
        public static bool Pump(Func<bool> condition)
        {
            return Host.RunUntil(condition, 20000, 0.1f);
        }

        /// <summary>
        /// Waits until a human is to roll or move, or the screen has left gameplay.
        /// </summary>
        public static bool AwaitHuman()
        {
            return Pump(() => App.GameStateManager.CurrentState != App.GameStateManager.GameplayState ||
                              !Ui.Animating && (Model.modelState == ModelState.WaitForMove ||
                                                Model.modelState == ModelState.DiceRoll && !Model.IsAiTurn));
        }

        /// <summary>
        /// Moves the checker of the first legal single move with the board's buttons, or rolls
        /// when the human is to roll; either starts the animation.
        /// </summary>
        public static void MoveOne()
        {
            if (Ui.RollButton.gameObject.activeSelf)
            {
                Ui.RollButton.onClick.Invoke();
            }
            else
            {
                var move = PossibleMoves.GetSingleMoves(Model.gameState).First();
                var second = Ui.IsSecondPlayer();
                (move.From == 25 ? second ? Ui.Band2 : Ui.Band1 : Ui.checkerButtons[move.From - 1]).onClick.Invoke();
                var target = move.To == 0 ? (second ? Ui.Home2 : Ui.Home1).GetComponent<GameActionButton>()
                    : Ui.FieldButtons[(second ? GameModelState.GetOppositePointNumber(move.To) : move.To) - 1];
                Assert(move.To == 0 || target.gameObject.activeSelf);
                target.onClick.Invoke();
            }
            Assert(Ui.Animating);
        }

        /// <summary>
        /// Plays the human's turn to its end: rolls if asked, then moves until the turn passes.
        /// </summary>
        public static void PlayTurn()
        {
            var player = Model.gameState.CurrentPlayer;
            do
            {
                MoveOne();
            }
            while (AwaitHuman() && Model.modelState == ModelState.WaitForMove && Model.gameState.CurrentPlayer == player &&
                   App.GameStateManager.CurrentState == App.GameStateManager.GameplayState);
        }

        public static bool BoardShowsModel()
        {
            return Enumerable.Range(0, 26).All(f => Ui.checkers1[f].Count == Model.gameState.Checkers1[f] &&
                                                    Ui.checkers2[f].Count == Model.gameState.Checkers2[f]);
        }

        private static void Assert(bool condition)
        {
            Xunit.Assert.True(condition);
        }

        private static void BuildGameplay()
        {
            var ui = TestApp.Add<GameplayUIController>(null, "Gameplay");
            ui.Boards = Enumerable.Range(0, 8).Select(i => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero)).ToList();
            TestApp.Fill(ui);
            ui.Tutorial.AddComponent<GameActionButton>();
            ui.CheckerButtonPrefab.gameObject.AddComponent<CanvasGroup>();
            foreach (var player in new[] { 1, 2 })
            {
                var home = player == 1 ? ui.Home1 : ui.Home2;
                var band = player == 1 ? ui.Band1 : ui.Band2;
                home.gameObject.AddComponent<GameActionButton>();
                home.transform.localPosition = new Vector3(300, 100 * player);
                // Fifteen side pieces, then the highlight shown when bearing off is possible.
                Enumerable.Range(0, 15).ToList().ForEach(i => TestApp.Add<AtlasImage>(home.transform));
                Holder(home, "Highlight");
                band.gameObject.AddComponent<CanvasGroup>();
                band.transform.localPosition = new Vector3(150, 100 * player);
                // The name and the pip count.
                TestApp.Add<Text>((player == 1 ? ui.PlayerIndicator1 : ui.PlayerIndicator2).transform);
                TestApp.Add<Text>((player == 1 ? ui.PlayerIndicator1 : ui.PlayerIndicator2).transform);
                TestApp.Add<Text>((player == 1 ? ui.Band1Indicator : ui.Band2Indicator).transform);
            }
            for (var i = 0; i < 24; i++)
            {
                TestApp.Button<GameActionButton>(ui.Fields.transform).transform.localPosition = new Vector3(10 * i, i < 12 ? 0 : 200);
                TestApp.Add<Text>(TestApp.Add<AtlasImage>(ui.IndicatorsHolder.transform).transform);
            }
            ui.Dice = Enumerable.Range(0, 4).Select(i => TestApp.Fill(TestApp.Add<DiceController>(ui.DiceHolder.transform))).ToList();
            TestApp.Add<AtlasImage>(ui.Backgammon.transform, "Back").color = new Color(1, 1, 1, 0);
            TestApp.Add<AtlasImage>(ui.Backgammon.transform, "Title").color = new Color(1, 1, 1, 0);
        }

        private static GameObject Holder(Component parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
