/*
 * End-of-round screen. Awake binds OK to the BackButton game action and localizes the fixed row
 * labels. UpdateScore copies both avatars and names from AppSettings, picks the "GameOver" or
 * "RoundOver" title from GameModel.GameOver, and fills each player's round score, doubles count,
 * dice total and overall score from GameModel.GameScore. The values are copied once per call and
 * do not track later changes, so UpdateScore has to run again each time the screen is shown.
 */
using LORVIVIO.Backgammon;
using LORVIVIO.EventBus;
using LORVIVIO.Input;
using LORVIVIO.StateManagement;
using LORVIVIO.StateManagement.Controllers;
using LORVIVIO.StateManagement.States;
using LORVIVIO.UI;
using UnityEngine;
using UnityEngine.UI;

namespace LORVIVIO.Backgammon
{
    public class GameOverUIController : StateControllerUiBehaviour
    {
        public GameActionButton OkButton;
		public Text TitleText;
		public Text ScoreText;
		public Text DoublesText;
		public Text DiceText;
		public Text OverallText;
		public AvatarController Player1Avatar;
		public AvatarController Player2Avatar;
		public Text Player1Name;
		public Text Player2Name;
		public Text Score1Text;
		public Text Score2Text;
		public Text Doubles1Text;
		public Text Doubles2Text;
		public Text Dice1Text;
		public Text Dice2Text;
		public Text Overall1Text;
		public Text Overall2Text;

		AppSettings Settings { get { return Main.Instance.AppSettings; } }

		LORVIVIO.Backgammon.GameLogic.GameModel GameModel { get { return Main.Instance.GameModel; } }

        protected override void Awake()
        {
            base.Awake();
            OkButton.RegisterClick(GameAction.BackButton);

			Helpers.SetLocalizedText(OkButton, "Ok");
			Helpers.SetLocalizedText(ScoreText, "RoundScore");
			Helpers.SetLocalizedText(DoublesText, "RoundDoubles");
			Helpers.SetLocalizedText(DiceText, "RoundDiceTotal");
			Helpers.SetLocalizedText(OverallText, "OverallScore");
		}

		public void UpdateScore()
		{
			Player1Avatar.AvatarCode = Settings.Player1Avatar;
			Player1Avatar.DrawAvatar(false);
			Player2Avatar.AvatarCode = Settings.Player2Avatar;
			Player2Avatar.DrawAvatar(false);
			Player1Name.text = Settings.Player1Name;
			Player2Name.text = Settings.Player2Name;

			// The title follows whether the whole game has ended or only the current round.
			TitleText.text = LORVIVIOLocalization.GetLocalizedText(GameModel.GameOver ? "GameOver" : "RoundOver");
            Score1Text.text = GameModel.GameScore.FirstPlayerCurrentRoundScore.ToString();
            Score2Text.text = GameModel.GameScore.SecondPlayerCurrentRoundScore.ToString();
            Doubles1Text.text = GameModel.GameScore.CurrentRoundStats.FirstPlayerDouble.ToString();
            Doubles2Text.text = GameModel.GameScore.CurrentRoundStats.SecondPlayerDouble.ToString();
            Dice1Text.text = GameModel.GameScore.CurrentRoundStats.FirstPlayerTotalDice.ToString();
            Dice2Text.text = GameModel.GameScore.CurrentRoundStats.SecondPlayerTotalDice.ToString();
            Overall1Text.text = GameModel.GameScore.FirstPlayerScore.ToString();
            Overall2Text.text = GameModel.GameScore.SecondPlayerScore.ToString();
		}
    }
}
