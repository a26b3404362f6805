/*
 * Callback interface for billing events: initialization, error text, purchases, and consumption by
 * purchase token.
 */
namespace LORVIVIO.Billing
{
    public interface IBillingListener
    {
        void OnInitialized();

        void OnError(string error);

        void OnPurchase(LORVIVIOPurchase purchase);
        
        void OnConsume(string purchaseToken);
    }
}
