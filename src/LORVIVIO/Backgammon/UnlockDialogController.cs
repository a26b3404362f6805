/*
 * Purchase dialog for one product. Purchase and Close map to the Purchase and BackButton dialog
 * actions, and UpdateProductDetails writes the title, description, icon sprite name and price that
 * Products returns for the given id.
 */
using LORVIVIO.Backgammon;
using LORVIVIO.Backgammon.Controller.Dialog;
using LORVIVIO.UI;
using UnityEngine.UI;

namespace LORVIVIO.Backgammon
{
	public class UnlockDialogController : DialogController
	{
		public DialogActionButton PurchaseButton;
		public DialogActionButton CloseButton;
		public AtlasImage Icon;
		public Text TitleText;
		public Text DescriptionText;

		protected override void Awake()
		{
			base.Awake();
			PurchaseButton.RegisterClick(DialogState.DialogAction.Purchase);
			CloseButton.RegisterClick(DialogState.DialogAction.BackButton);
		}

		public void UpdateProductDetails(string productId)
		{
			TitleText.text = Products.GetTitle(productId);
			DescriptionText.text = Products.GetDescription(productId);
			Icon.SetSpriteAndMaterialWithName(Products.GetIcon(productId));
			// The price label is the first Text found under the purchase button.
			PurchaseButton.GetComponentInChildren<Text>().text = Products.GetPrice(productId);
		}
	}
}
