using System.Collections.Generic;

namespace Salad.Advertising
{
    /// <summary>
    /// One place in the game that shows ads: it keeps an ad loaded from the provider its selector
    /// picks, trying the next one when a load fails or outlives its task, and loads the next ad
    /// once one is shown.
    /// </summary>
    public abstract class AdZone
    {
        private readonly List<AdProvider> _providers = new List<AdProvider>();
        private AdProvider _provider;
        private LoadAdTask _loadTask;

        public abstract IProviderSelector ProviderSelector { get; }

        public bool AdAvailable
        {
            get { return _loadTask != null && _loadTask.Finished && _loadTask.Result; }
        }

        public void RegisterProvider(AdProvider provider)
        {
            _providers.Add(provider);
        }

        /// <summary>
        /// Runs the pending load down; without one, or after a failed one, starts a load with the
        /// next provider, and asks again on later updates while the selector names none.
        /// </summary>
        public void Update(float gameTime)
        {
            if (_loadTask != null && !_loadTask.Finished)
            {
                _loadTask.Update(gameTime);
            }
            else if (!AdAvailable)
            {
                _provider = ProviderSelector.SelectNext(_providers, _provider);
                _loadTask = null;
                if (_provider != null)
                {
                    _loadTask = new LoadAdTask();
                    _provider.LoadAd(_loadTask);
                }
            }
        }

        /// <summary>
        /// Drops the loaded or loading ad; the next update loads again.
        /// </summary>
        public void Invalidate()
        {
            _loadTask = null;
        }

        /// <summary>
        /// Shows the loaded ad; the provider finishes the task. The next ad loads afterwards.
        /// </summary>
        public void Show(ShowAdTask task)
        {
            _loadTask = null;
            _provider.ShowAd(task);
        }
    }
}
