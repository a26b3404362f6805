/*
 * Shop screen listing three purchasable items, each keyed by a store product id. Awake gives each
 * item's button a ShopPurchase click carrying its id. UpdateItems fills each item's title and
 * description, and either its price or an unlocked label.
 */
using LORVIVIO.Backgammon;
using LORVIVIO.Billing;
using LORVIVIO.StateManagement;
using LORVIVIO.StateManagement.Controllers;
using LORVIVIO.UI;
using UnityEngine;
using UnityEngine.UI;

public class ShopUIController : StateControllerUiBehaviour
{
    public GameActionButton BackButton;
    public GameObject PurchaseAdsItem;
    public GameObject PurchaseAvatarsItem;
    public GameObject PurchaseThemesItem;
    public Text TitleText;

    private BillingManager BillingManager => Main.Instance.BillingManager;

    protected override void Awake()
    {
        base.Awake();

        BackButton.RegisterClick(GameAction.BackButton);

        RegisterButtonClick(PurchaseAdsItem, "remove_ads_backgammon");
        RegisterButtonClick(PurchaseAvatarsItem, "unlock_avatars_backgammon");
        RegisterButtonClick(PurchaseThemesItem, "unlock_themes_backgammon");

        BackButton.SetLocalizedText("BackButton");
        TitleText.SetLocalizedText("Shop/Title");
    }

    public void UpdateItems()
    {
        UpdateItem(PurchaseAdsItem, "remove_ads_backgammon");
        UpdateItem(PurchaseAvatarsItem, "unlock_avatars_backgammon");
        UpdateItem(PurchaseThemesItem, "unlock_themes_backgammon");
    }

    private void RegisterButtonClick(GameObject item, string productId)
    {
        // The first GameActionButton found under the item receives the click.
        item.GetComponentInChildren<GameActionButton>().RegisterClick(GameAction.ShopPurchase, productId);
    }

    private void UpdateItem(GameObject item, string productId)
    {
        // Relies on each item having at least three Text children in hierarchy order: title,
        // description, then price or status.
        var texts = item.GetComponentsInChildren<Text>();
        texts[0].text = Products.GetTitle(productId);
        texts[1].text = Products.GetDescription(productId);

        // Owning the VIP bundle counts as owning each item, so all three show unlocked.
        if (BillingManager.IsPurchased(productId) || BillingManager.IsPurchased("vip_bundle_backgammon"))
            texts[2].SetLocalizedText("Shop/Unlocked");
        else
            texts[2].text = Products.GetPrice(productId);
    }
}
