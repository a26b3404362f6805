using System;
using System.Collections.Generic;
using LORVIVIO.Messages;
using UnityEngine;

namespace LORVIVIO.Billing
{
    /// <summary>
    /// The in-app store on the phone's native side. On start the store reports each purchase
    /// already owned; each purchase reported raises OnPurchased, so the screens can refresh.
    /// </summary>
    public class BillingManager : LORVIVIOMessageEndpoint, IBillingListener
    {
        private readonly List<LORVIVIOPurchase> _purchases = new List<LORVIVIOPurchase>();

        public BillingManager() : base("BillingEndpoint")
        {
            SendMessage("init", null);
        }

        public event EventHandler<BillingEventArgs> OnPurchased;

        public bool IsPurchased(string productId)
        {
            return _purchases.Exists(p => p.productId == productId);
        }

        /// <summary>
        /// Starts the store's purchase flow; the outcome arrives later as a purchase or an error.
        /// </summary>
        public void Purchase(string productId)
        {
            SendMessage("purchase", productId);
        }

        protected override void HandleMessage(string action, string data)
        {
            switch (action)
            {
                case "initialized":
                    OnInitialized();
                    break;
                case "error":
                    OnError(data);
                    break;
                case "purchase":
                    OnPurchase(JsonUtility.FromJson<LORVIVIOPurchase>(data));
                    break;
                case "consume":
                    OnConsume(data);
                    break;
            }
        }

        public void OnInitialized()
        {
            Debug.Log("Billing: store ready, " + _purchases.Count + " purchase(s) owned");
        }

        /// <summary>
        /// A refused or cancelled purchase ends here; nothing changes.
        /// </summary>
        public void OnError(string error)
        {
            Debug.Log("Billing: " + error);
        }

        public void OnPurchase(LORVIVIOPurchase purchase)
        {
            _purchases.Add(purchase);
            OnPurchased?.Invoke(this, new BillingEventArgs(purchase.productId));
        }

        /// <summary>
        /// A consumed purchase is no longer owned.
        /// </summary>
        public void OnConsume(string purchaseToken)
        {
            _purchases.RemoveAll(p => p.purchaseToken == purchaseToken);
        }
    }
}
