/*
 * Dialog that decides which player moves first. Reset must run before Roll: it draws both avatars,
 * names and the target score, randomizes the dice faces, shows the roll button and hides the order
 * badges and result text. The Roll coroutine spins the dice for one second, then shows the two
 * values from GameModel.CurrentDices. On a tie it re-offers the roll. Otherwise it fades in the
 * badges and a result line, waits three seconds, closes the dialog and fires GamePlayDoNext.
 */
using LORVIVIO;
using LORVIVIO.Backgammon;
using LORVIVIO.Backgammon.Controller.Dialog;
using LORVIVIO.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DialogState = LORVIVIO.Backgammon.DialogState;

public class InitialRollDialogController : DialogController {

	public Text TitleText;

	public Text PlayToText;

	public Text PlayToValueText;

	public Text Player1Text;

	public Text Player2Text;

	public Text ResultText;

	public DialogActionButton RollButton;

	public AvatarController Avatar1;

	public AvatarController Avatar2;

	public DiceController Dice1;

	public DiceController Dice2;

	public GameObject Player1Order;

	public GameObject Player2Order;

	AppSettings Settings { get { return Main.Instance.AppSettings; } }

	LORVIVIO.Backgammon.GameLogic.GameModel GameModel { get { return Main.Instance.GameModel; } }

	protected override void Awake()
	{
		base.Awake();
		RollButton.RegisterClick(DialogState.DialogAction.InitialRoll);

		Helpers.SetLocalizedText(TitleText, "RollToSee");
		Helpers.SetLocalizedText(PlayToText, "PlayTo");
		Helpers.SetLocalizedText(RollButton, "Roll");
	}

	public void Reset()
	{
		Avatar1.AvatarCode = Settings.Player1Avatar;
		Avatar1.DrawAvatar(false);
		Avatar2.AvatarCode = Settings.Player2Avatar;
		Avatar2.DrawAvatar(false);
		PlayToValueText.text = Settings.ScoreToPlayTo.ToString();
		Player1Text.text = Settings.Player1Name;
		Player2Text.text = Settings.Player2Name;

		Dice1.Randomize();
		Dice2.Randomize();
		RollButton.gameObject.SetActive(true);
		Player1Order.SetActive(false);
		Player2Order.SetActive(false);
		ResultText.gameObject.SetActive(false);
	}

	public IEnumerator Roll()
	{
		SaladAudioSource.Current.PlayAudioClip("diceroll");
		Dice1.Rolling = true;
		Dice2.Rolling = true;
		RollButton.gameObject.SetActive(false);

		yield return new WaitForSeconds(1f);
		// The displayed result comes from the model's dice, not from the spinning dice
		// controllers.
		Dice1.Value = GameModel.CurrentDices[0];
		Dice2.Value = GameModel.CurrentDices[1];
		Dice1.Rolling = false;
		Dice2.Rolling = false;

		// A tie picks nobody, so the button returns and the model is advanced with DoNext before
		// the next roll.
		if (Dice1.Value == Dice2.Value)
		{
			// reroll
			RollButton.gameObject.SetActive(true);
			GameModel.DoNext(null, false, false, false);
		}
		else
		{
			string playerName;
			// For example, 5 against 3 gives player 1 the "1st" badge and player 2 the "2nd"
			// badge.
			if (Dice1.Value > Dice2.Value)
			{
				// First player is first
				ShowOrder(Player1Order, true);
				ShowOrder(Player2Order, false);
				playerName = Settings.Player1Name;
			}
			else
			{
				// Second player is first
				ShowOrder(Player1Order, false);
				ShowOrder(Player2Order, true);
				playerName = Settings.Player2Name;
			}

			// Alpha is zeroed before activation so DOFade animates the text from transparent to
			// opaque over one second.
			Vanish(ResultText);
			ResultText.gameObject.SetActive(true);
			ResultText.text = playerName + " " + LORVIVIOLocalization.GetLocalizedText("WillGoFirst").ToLower();
			DG.Tweening.ShortcutExtensions46.DOFade(ResultText, 1f, 1f);

			// The badges and result stay visible for three seconds before the dialog closes and
			// gameplay continues.
			yield return new WaitForSeconds(3f);
			Main.Instance.DialogStateManager.CloseCurrentDialogIfPresent();
			Main.Instance.GameStateManager.FireAction(LORVIVIO.StateManagement.GameAction.GamePlayDoNext);
		}
	}

	void ShowOrder(GameObject badge, bool first)
	{
		// Active first: an inactive badge's Text is not found. Nothing is drawn before the frame
		// ends, so it still fades in from transparent.
		badge.SetActive(true);
		var img = badge.GetComponent<AtlasImage>();
		var text = badge.GetComponentInChildren<Text>();

		Vanish(img);
		Vanish(text);

		if (first)
		{
			img.SetSpriteAndMaterialWithName("gameplay_dialog_first");
			text.text = "1st";
		}
		else
		{
			img.SetSpriteAndMaterialWithName("gameplay_dialog_second");
			text.text = "2nd";
		}
		DG.Tweening.ShortcutExtensions46.DOFade(img, 1f, 0.5f);
		DG.Tweening.ShortcutExtensions46.DOFade(text, 1f, 0.5f);
	}

	/// <summary>
	/// Only the alpha is cleared, keeping the colour, so the fade tweens below restore visibility
	/// without changing the tint.
	/// </summary>
	void Vanish(Text g)
	{
		g.color = new Color(g.color.r, g.color.g, g.color.b, 0f);
	}

	void Vanish(AtlasImage g)
	{
		g.color = new Color(g.color.r, g.color.g, g.color.b, 0f);
	}
}
