/*
 * VIP bundle dialog. Awake binds Purchase and Close to dialog actions. UpdateProductDetails takes
 * the heading and price from the bundle product and lists the bundle's contents using the titles
 * of three other products.
 */
using LORVIVIO.Backgammon.Controller.Dialog;
using LORVIVIO.UI;
using UnityEngine.UI;

public class VipDialogController : DialogController
{
	public DialogActionButton PurchaseButton;
	public DialogActionButton CloseButton;
	public Text TitleText;
	public Text NoAdsText;
	public Text AllAvatarsText;
	public Text AllThemesText;

	LORVIVIO.Billing.BillingManager BillingManager { get { return LORVIVIO.Backgammon.Main.Instance.BillingManager; } }

	protected override void Awake()
	{
		base.Awake();
		PurchaseButton.RegisterClick(LORVIVIO.Backgammon.DialogState.DialogAction.Purchase);
		CloseButton.RegisterClick(LORVIVIO.Backgammon.DialogState.DialogAction.BackButton);
	}

	public void UpdateProductDetails()
	{
		TitleText.text = LORVIVIO.Backgammon.Products.GetTitle("vip_bundle_backgammon");
		// Each feature line shows another product's title rather than a separate localized string.
		NoAdsText.text = LORVIVIO.Backgammon.Products.GetTitle("remove_ads_backgammon");
		AllAvatarsText.text = LORVIVIO.Backgammon.Products.GetTitle("unlock_avatars_backgammon");
		AllThemesText.text = LORVIVIO.Backgammon.Products.GetTitle("unlock_themes_backgammon");
		// The price label is the first Text found under the purchase button.
		PurchaseButton.GetComponentInChildren<Text>().text = LORVIVIO.Backgammon.Products.GetPrice("vip_bundle_backgammon");
	}
}
