using System;
using System.Runtime.CompilerServices;

// The tests reach the library's internal ad request, which no game code calls yet.
[assembly: InternalsVisibleTo("Backgammon.Tests")]

namespace Dalmelor
{
    /// <summary>
    /// The ad kinds the ad request asks for; the number is what the server is sent.
    /// </summary>
    public enum DalmelorAdType
    {
        MoreBannerRectangle = 1,
        MoreBanner320_50 = 2,
        MoreInterstitial = 3,
        MoreVideoRectangle = 4,
    }

    /// <summary>
    /// The server's answer type ("type:" line of the ad response).
    /// </summary>
    public enum ResponseType
    {
        StandardWPBanner = 1,
        FallbackToStandardWPBanner = 2,
        AdsHidden = 3,
    }

    public enum AdDalmelorMode
    {
        Advertising,
    }

    /// <summary>
    /// An ad shape the game can show; its name is the wire value.
    /// </summary>
    public sealed class Capability
    {
        public static readonly Capability Banner_WIDTH_3_0__HEIGHT_1_0 = new Capability("Banner_WIDTH_3_0__HEIGHT_1_0");
        public static readonly Capability Banner_WIDTH_6_4__HEIGHT_1_0 = new Capability("Banner_WIDTH_6_4__HEIGHT_1_0");
        public static readonly Capability FullPage_WIDTH_0_1_HEIGHT_0_7 = new Capability("FullPage_WIDTH_0_1_HEIGHT_0_7");
        public static readonly Capability FullPage_WIDTH_0_5_HEIGHT_0_8 = new Capability("FullPage_WIDTH_0_5_HEIGHT_0_8");
        public static readonly Capability FullPage_WIDTH_0_8_HEIGHT_0_3 = new Capability("FullPage_WIDTH_0_8_HEIGHT_0_3");
        public static readonly Capability Video = new Capability("Video");

        private static readonly Capability[] All =
        {
            Banner_WIDTH_3_0__HEIGHT_1_0, Banner_WIDTH_6_4__HEIGHT_1_0, FullPage_WIDTH_0_1_HEIGHT_0_7,
            FullPage_WIDTH_0_5_HEIGHT_0_8, FullPage_WIDTH_0_8_HEIGHT_0_3, Video,
        };

        private readonly string _name;

        private Capability(string name)
        {
            _name = name;
        }

        /// <summary>
        /// The capability with that wire value; null when the value names none.
        /// </summary>
        public static Capability ParseCapabilityString(string value)
        {
            return Array.Find(All, c => c._name == value);
        }

        public override string ToString()
        {
            return _name;
        }
    }

    /// <summary>
    /// The result of one ad request, handed to the requester once with whether an ad came.
    /// </summary>
    public class AdData
    {
        private readonly Action<AdData, bool> _receiver;

        public int SomaPublisherId;
        public int SomaAdSpaceId;

        public AdData(Action<AdData, bool> receiver)
        {
            _receiver = receiver;
        }

        /// <summary>
        /// A failed request; the message says why.
        /// </summary>
        public AdData(string error)
        {
            Error = error;
        }

        public string Error { get; private set; }

        public ResponseType ResponseType { get; set; }

        public string ImageUrl { get; set; }

        public string ClickUrl { get; set; }

        public string MarketId { get; set; }

        public string VelisKey { get; set; }

        public Capability Fallback { get; set; }

        public void Finish()
        {
            _receiver(this, true);
        }

        public void FinishAndFallback(string reason)
        {
            Error = reason;
            _receiver(this, false);
        }
    }
}
