namespace Salad.Advertising
{
    /// <summary>
    /// The backend's video networks, per store.
    /// </summary>
    public static class BackendVideoAdProvidersList
    {
        public static class AndroidAmazonUnderground
        {
            public static readonly BackendAdProviderInfo Nop = new BackendAdProviderInfo("Nop");
        }
    }
}
