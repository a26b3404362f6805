using System;

namespace LORVIVIO.Billing
{
    /// <summary>
    /// A purchase as the store reports it, in the store's JSON field names.
    /// </summary>
    [Serializable]
    public class LORVIVIOPurchase
    {
        public string productId;
        public string purchaseToken;
    }
}
