/*
 * Maps each store product id to its localization key stem, atlas icon name and displayed price.
 * Ownership is answered from the billing manager's reported purchases, and owning the VIP bundle
 * counts as owning any product. Titles and descriptions are built from the stem, for example
 * "Products/RemoveAds" and "Products/RemoveAdsDescription".
 */
using System.Collections.Generic;

namespace LORVIVIO.Backgammon
{
    /// <summary>
    /// The store's catalogue and what each product unlocks. The VIP bundle unlocks everything the
    /// other three do.
    /// </summary>
    public static class Products
    {
        /// <summary>
        /// These ids are the Catalogue keys and the values passed to the billing manager.
        /// </summary>
        public const string RemoveAds = "remove_ads_backgammon";
        public const string UnlockAvatars = "unlock_avatars_backgammon";
        public const string UnlockThemes = "unlock_themes_backgammon";
        public const string VipBundle = "vip_bundle_backgammon";

        /// <summary>
        /// Per product: the name in its localization keys, its atlas icon and its price.
        /// </summary>
        private static readonly Dictionary<string, (string Name, string Icon, string Price)> Catalogue =
            new Dictionary<string, (string, string, string)>
            {
                { RemoveAds, ("RemoveAds", "shop-noads", "$1.99") },
                { UnlockAvatars, ("UnlockAvatars", "shop-avatars", "$0.99") },
                { UnlockThemes, ("UnlockThemes", "shop-themes", "$0.99") },
                { VipBundle, ("VipBundle", "shop-vip", "$2.99") }
            };

        public static bool AdsRemoved
        {
            get { return Owns(RemoveAds); }
        }

        public static bool AvatarsUnlocked
        {
            get { return Owns(UnlockAvatars); }
        }

        public static bool ThemesUnlocked
        {
            get { return Owns(UnlockThemes); }
        }

        public static string GetTitle(string productId)
        {
            return LORVIVIOLocalization.GetLocalizedText("Products/" + Catalogue[productId].Name);
        }

        public static string GetDescription(string productId)
        {
            return LORVIVIOLocalization.GetLocalizedText("Products/" + Catalogue[productId].Name + "Description");
        }

        public static string GetIcon(string productId)
        {
            return Catalogue[productId].Icon;
        }

        public static string GetPrice(string productId)
        {
            return Catalogue[productId].Price;
        }

        private static bool Owns(string productId)
        {
            var billing = Main.Instance.BillingManager;
            // Reads the billing manager's in-memory purchases, so this stays false until the store
            // has reported them.
            return billing.IsPurchased(productId) || billing.IsPurchased(VipBundle);
        }
    }
}
