using System;
using UnityEngine;

namespace Dalmelor
{
    /// <summary>
    /// One cross-promotion from the server: the promoted game, its images (URLs, and the bytes
    /// once cached) and the play button drawn on each orientation's image. Promos with the same
    /// id are the same promo.
    /// </summary>
    [Serializable]
    public class PromoResult
    {
        public long id;

        /// <summary>
        /// 1 is the top promo; higher numbers are shown less often.
        /// </summary>
        public int priority;

        public string marketId;
        public string clickUrl;
        public string gridButton;
        public string landscape;
        public string portrait;

        /// <summary>
        /// JSON {rect[x, y, width, height], textColor, buttonColor1} of the button on that image.
        /// </summary>
        public string landscapeButtonDataJson;
        public string portraitButtonDataJson;

        [SerializeField] private long _retrievedTicks;

        [NonSerialized] public bool _sentViewLog;
        [NonSerialized] public bool _sentClickLog;
        [NonSerialized] public byte[] gridImageBytes;
        [NonSerialized] public byte[] landscapeImageBytes;
        [NonSerialized] public byte[] portraitImageBytes;

        /// <summary>
        /// Server time of the download; kept in the cache as ticks.
        /// </summary>
        public DateTime _retrievedTime
        {
            get { return new DateTime(_retrievedTicks); }
            set { _retrievedTicks = value.Ticks; }
        }

        /// <summary>
        /// The promos of the server's answer {"promos": [...]}.
        /// </summary>
        public static PromoResult[] DecodeMultiple(string json)
        {
            PromoList list = JsonUtility.FromJson<PromoList>(json);
            return list == null ? null : list.promos;
        }

        /// <summary>
        /// Whether the images the game needs (grid, and each supported orientation's) are loaded.
        /// </summary>
        public bool IsValidToShow(bool landscapeSupported, bool portraitSupported)
        {
            return gridImageBytes != null && (!landscapeSupported || landscapeImageBytes != null) && (!portraitSupported || portraitImageBytes != null);
        }

        public void ResetLoggingFlags()
        {
            _sentViewLog = false;
            _sentClickLog = false;
        }

        public override bool Equals(object obj)
        {
            PromoResult other = obj as PromoResult;
            return other != null && other.id == id;
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        [Serializable]
        private class PromoList
        {
            public PromoResult[] promos;
        }
    }
}
