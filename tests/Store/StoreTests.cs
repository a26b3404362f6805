/*
 * These tests drive the shop, the VIP dialog and sign-in through their buttons, while native
 * modules reached via `MessageBridge` decide the outcome. The store module's `PayNextPurchase`
 * decides whether the next purchase is paid, and the sign-in module's `Account` decides whether
 * sign-in succeeds. Results are checked through the flags in `Products`,
 * `BillingManager.OnPurchased` events and the status text of shop items.
 */
using System.Collections.Generic;
using LORVIVIO;
using LORVIVIO.Backgammon;
using LORVIVIO.UI;
using Native;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Backgammon.Tests
{
    public class StoreTests
    {
        private static string Status(GameObject shopItem)
        {
            // Relies on child order: the third `Text` under a shop item holds its price or its
            // unlocked label.
            return shopItem.GetComponentsInChildren<Text>()[2].text;
        }

        [Fact]
        public void AShopPurchaseTheStoreLeavesUnpaidKeepsTheItemLocked()
        {
            var main = TestApp.Start(ScreenScenes.All);
            var purchases = 0;
            // Counts purchase events, which must stay at zero for an unpaid purchase.
            main.BillingManager.OnPurchased += (sender, e) => purchases++;
            main.GameStateManager.MainMenuStateInstance.UiController.Button_Shop.onClick.Invoke();
            var shop = main.GameStateManager.ShopState.UiController;

            shop.PurchaseThemesItem.GetComponentInChildren<GameActionButton>().onClick.Invoke();
            // No `PayNextPurchase` call was made, so the store leaves this purchase unpaid; two
            // frames give any result time to arrive.
            Host.RunFrames(2);

            // The item still shows its price, not the unlocked label.
            Assert.Equal(Products.GetPrice(Products.UnlockThemes), Status(shop.PurchaseThemesItem));
            Assert.False(Products.ThemesUnlocked);
            Assert.Equal(0, purchases);
        }

        [Fact]
        public void APaidPurchaseUnlocksWhatItsProductCoversAndTheBundleEverythingAfterARestartToo()
        {
            var main = TestApp.Start(ScreenScenes.All);
            var store = MessageBridge.Module<StoreModule>();
            var bought = new List<string>();
            main.BillingManager.OnPurchased += (sender, e) => bought.Add(e.ProductId);
            var menu = main.GameStateManager.MainMenuStateInstance.UiController;
            menu.Button_Shop.onClick.Invoke();
            var shop = main.GameStateManager.ShopState.UiController;

            // Only the next purchase is paid, so the VIP purchase needs its own call below.
            store.PayNextPurchase();
            shop.PurchaseAvatarsItem.GetComponentInChildren<GameActionButton>().onClick.Invoke();
            Host.RunFrames(1);
            Assert.Equal(LORVIVIOLocalization.GetLocalizedText("Shop/Unlocked"), Status(shop.PurchaseAvatarsItem));
            Assert.Equal(Products.GetPrice(Products.RemoveAds), Status(shop.PurchaseAdsItem));
            // The avatars product unlocks avatars only; the ads item still shows its price.
            Assert.Equal((false, true, false), (Products.AdsRemoved, Products.AvatarsUnlocked, Products.ThemesUnlocked));

            shop.BackButton.onClick.Invoke();
            menu = main.GameStateManager.MainMenuStateInstance.UiController;
            menu.Button_VIP.onClick.Invoke();
            store.PayNextPurchase();
            main.DialogStateManager.VipDialog.DialogController.PurchaseButton.onClick.Invoke();
            Host.RunFrames(1);

            // Events arrive in purchase order and carry the product ids.
            Assert.Equal(new[] { Products.UnlockAvatars, Products.VipBundle }, bought);
            TestApp.Restart();
            // After a restart, the ads and themes unlocks of the bundle hold, read from what was
            // saved.
            Assert.True(Products.AdsRemoved && Products.ThemesUnlocked);
        }

        [Fact]
        public void SignInAndOutShowOnTheSettingsScreen()
        {
            var main = TestApp.Start(ScreenScenes.All);
            main.GameStateManager.MainMenuStateInstance.UiController.Button_Settings.onClick.Invoke();
            var settings = main.GameStateManager.SettingsState.UiController;
            var label = settings.GoogleButton.GetComponentInChildren<Text>();

            settings.GoogleButton.onClick.Invoke();
            Host.RunFrames(1);
            // With no account set, the first press fails to sign in.
            Assert.False(main.GameServicesManager.IsConnected);
            // Setting `Account` makes the next sign-in succeed under that name.
            MessageBridge.Module<SignInModule>().Account = "Ann";
            settings.GoogleButton.onClick.Invoke();
            Host.RunFrames(1);
            Assert.Equal(("Ann", LORVIVIOLocalization.GetLocalizedText("Settings/SignOut")), (settings.PlayerNameText.text, label.text));

            settings.GoogleButton.onClick.Invoke();
            Host.RunFrames(1);
            // A press while connected signs out, clearing the name and restoring the Sign In
            // label.
            Assert.Equal((string.Empty, LORVIVIOLocalization.GetLocalizedText("Settings/SignIn")), (settings.PlayerNameText.text, label.text));
        }
    }
}
