namespace Salad.Advertising
{
    /// <summary>
    /// One ad network as a zone uses it: it loads an ad and shows it, finishing the task it was
    /// given with the outcome.
    /// </summary>
    public abstract class AdProvider
    {
        protected AdProvider(BackendAdProviderInfo backendAdProviderInfo)
        {
            BackendAdProviderInfo = backendAdProviderInfo;
        }

        /// <summary>
        /// How the backend's mediation order names this network.
        /// </summary>
        public BackendAdProviderInfo BackendAdProviderInfo { get; private set; }

        public abstract void LoadAd(SaladTask loadTask);

        public abstract void ShowAd(ShowAdTask showTask);
    }

    /// <summary>
    /// An ad network as the backend knows it.
    /// </summary>
    public class BackendAdProviderInfo
    {
        public BackendAdProviderInfo(string providerId)
        {
            ProviderId = providerId;
        }

        public string ProviderId { get; private set; }
    }
}
