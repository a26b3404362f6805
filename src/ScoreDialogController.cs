/*
 * Score-card dialog. Awake binds Continue to the Continue dialog action and localizes the fixed
 * labels. UpdateScore copies both avatars, the player names and the target score from AppSettings,
 * and both overall scores from GameModel.GameScore. Values are copied once per call, so
 * UpdateScore must run again whenever the scores change.
 */
using LORVIVIO.Backgammon;
using LORVIVIO.Backgammon.Controller.Dialog;
using LORVIVIO.UI;
using UnityEngine.UI;
using DialogState = LORVIVIO.Backgammon.DialogState;

public class ScoreDialogController : DialogController {

	public Text TitleText;

	public Text PlayToText;

	public Text PlayToValueText;

	public Text Player1Text;

	public Text Player2Text;

	public DialogActionButton ContinueButton;

	public AvatarController Avatar1;

	public AvatarController Avatar2;

	public Text Score1;

	public Text Score2;

	AppSettings Settings { get { return Main.Instance.AppSettings; } }

	LORVIVIO.Backgammon.GameLogic.GameModel GameModel { get { return Main.Instance.GameModel; } }

	protected override void Awake()
	{
		base.Awake();
		ContinueButton.RegisterClick(DialogState.DialogAction.Continue);

		Helpers.SetLocalizedText(ContinueButton, "Continue");
		Helpers.SetLocalizedText(TitleText, "ScoreCard");
		Helpers.SetLocalizedText(PlayToText, "PlayTo");
	}

	public void UpdateScore()
	{
		Avatar1.AvatarCode = Settings.Player1Avatar;
		Avatar1.DrawAvatar(false);
		Avatar2.AvatarCode = Settings.Player2Avatar;
		Avatar2.DrawAvatar(false);
		Player1Text.text = Settings.Player1Name;
		Player2Text.text = Settings.Player2Name;

		// These are the overall scores, not the current round's scores shown on the game-over
		// screen.
		Score1.text = GameModel.GameScore.FirstPlayerScore.ToString();
		Score2.text = GameModel.GameScore.SecondPlayerScore.ToString();
		PlayToValueText.text = Settings.ScoreToPlayTo.ToString();
	}
}
