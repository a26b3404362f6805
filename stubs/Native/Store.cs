// Stand-in for the phone's app store (the in-app billing service the game's BillingEndpoint
// reaches on the native side). It answers unpaid: nothing is owned and every purchase is
// cancelled. Only a test's own call (PayNextPurchase) makes it take a payment; what is bought
// stays with the phone's store account, beside the app's data, so a restarted game learns it.
// Written from the game's calls only.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Native
{
    public class StoreModule : NativeModule
    {
        private bool payNext;

        public override IEnumerable<string> Endpoints
        {
            get { return new[] { "BillingEndpoint" }; }
        }

        private static string Account
        {
            get { return Path.Combine(Path.GetDirectoryName(Application.persistentDataPath), "store-account.txt"); }
        }

        /// <summary>
        /// The next purchase is paid and completes.
        /// </summary>
        public void PayNextPurchase()
        {
            payNext = true;
        }

        /// <summary>
        /// "init" reports the purchases owned, then that the store is ready; "purchase" (data: the
        /// product id) completes only when paid.
        /// </summary>
        public override void OnMessage(string endpoint, string action, string data)
        {
            if (action == "init")
            {
                foreach (var id in File.Exists(Account) ? File.ReadAllLines(Account) : new string[0])
                {
                    Answer(endpoint, "purchase", Purchase(id));
                }
                Answer(endpoint, "initialized", null);
            }
            else if (action == "purchase" && !payNext)
            {
                Answer(endpoint, "error", "Purchase of " + data + " cancelled: no payment");
            }
            else if (action == "purchase")
            {
                payNext = false;
                Directory.CreateDirectory(Path.GetDirectoryName(Account));
                File.AppendAllLines(Account, new[] { data });
                Answer(endpoint, "purchase", Purchase(data));
            }
        }

        private static string Purchase(string productId)
        {
            return "{\"productId\":\"" + productId + "\",\"purchaseToken\":\"token-" + productId + "\"}";
        }
    }
}
