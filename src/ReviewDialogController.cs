/*
 * Review-request dialog. Awake binds Yes to the Review dialog action and No to BackButton, then
 * fills the title, description and both button labels from localization keys.
 */
using LORVIVIO.Backgammon;
using LORVIVIO.Backgammon.Controller.Dialog;
using LORVIVIO.UI;
using UnityEngine.UI;
using DialogState = LORVIVIO.Backgammon.DialogState;

public class ReviewDialogController : DialogController {

	public DialogActionButton YesButton;

	public DialogActionButton NoButton;

	public Text TitleText;

	public Text DescriptionText;

	protected override void Awake()
	{
		base.Awake();
		YesButton.RegisterClick(DialogState.DialogAction.Review);
		NoButton.RegisterClick(DialogState.DialogAction.BackButton);

		Helpers.SetLocalizedText(TitleText, "ReviewTitle");
		Helpers.SetLocalizedText(DescriptionText, "ReviewText");
		Helpers.SetLocalizedText(YesButton, "Yes");
		Helpers.SetLocalizedText(NoButton, "No");
	}
}
