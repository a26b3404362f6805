using System;
using UnityEngine;

namespace Dalmelor
{
    /// <summary>
    /// A popup ad: its image and where a click leads; shown at most once a day while valid.
    /// </summary>
    [Serializable]
    public class PopupResult
    {
        public long id;
        public string marketId;
        public string clickUrl;
        public string imageKey;

        /// <summary>
        /// Unix time in seconds after which the popup is stale; 0 for none.
        /// </summary>
        public long validUntil;

        [SerializeField] private long _lastShownTicks;

        [NonSerialized] public byte[] imageBytes;

        public bool IsStillValidForCache()
        {
            return validUntil == 0 || DateTimeOffset.UtcNow.ToUnixTimeSeconds() < validUntil;
        }

        public bool IsStillValidToShowToUser()
        {
            return imageBytes != null && IsStillValidForCache() && DateTime.UtcNow.Ticks - _lastShownTicks >= TimeSpan.TicksPerDay;
        }

        public void MarkWasShownToUser()
        {
            _lastShownTicks = DateTime.UtcNow.Ticks;
        }
    }
}
