/*
 * Yes/no dialog that maps its two buttons to the Accept and Reject dialog actions. MessageText is
 * not written by this class.
 */
using LORVIVIO.Backgammon;
using LORVIVIO.Backgammon.Controller.Dialog;
using LORVIVIO.UI;
using UnityEngine.UI;
using DialogState = LORVIVIO.Backgammon.DialogState;

public class QuestionDialogController : DialogController
{
	public Text MessageText;
	public DialogActionButton AcceptButton;
	public DialogActionButton RejectButton;

	protected override void Awake()
	{
		base.Awake();
		AcceptButton.RegisterClick(DialogState.DialogAction.Accept);
		RejectButton.RegisterClick(DialogState.DialogAction.Reject);
	}
}
