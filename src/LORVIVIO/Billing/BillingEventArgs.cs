using System;

namespace LORVIVIO.Billing
{
    /// <summary>
    /// The product a finished purchase bought.
    /// </summary>
    public class BillingEventArgs : EventArgs
    {
        public BillingEventArgs(string productId)
        {
            ProductId = productId;
        }

        public string ProductId { get; private set; }
    }
}
