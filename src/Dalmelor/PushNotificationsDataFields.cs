/*
 * Fixed string keys for the fields of a push notification's data: id, title, body, promo id,
 * promo-enabled flag and click action.
 */
namespace Dalmelor
{
    public class PushNotificationsDataFields
    {
        public const string Id = "lorvivioId";
        public const string Title = "lorvivioTitle";
        public const string Body = "lorvivioBody";
        public const string PromoId = "lorvivioPromoId";
        public const string PromoEnabled = "lorvivioPromoEnbl";
        public const string ClickAction = "lorvivioClickAction";
    }
}
