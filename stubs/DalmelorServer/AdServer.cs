// Stand-in for the studio's ad and cross-promotion server that the game's Dalmelor library calls:
// sessions with their ad mediation config, the ad request, the promo list and its images, and the
// promo, popup and push logs. An HTTP server on 127.0.0.1 at a free port that answers from the
// data a run or test gives it and records every call. The game reaches it when its
// DALMELOR_SERVER_URL setting is this server's Url.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace DalmelorServer
{
    public class AdServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<string> _requests = new List<string>();
        private long _nextSession = 1000;

        /// <summary>
        /// Starts serving at once.
        /// </summary>
        public AdServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>
        /// Scheme, host and port of the server.
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// The ad mediation config (JSON) every new session is given; none when null.
        /// </summary>
        public string MediationJson { get; set; }

        /// <summary>
        /// The promotions of the promo list.
        /// </summary>
        public List<Promo> Promos { get; } = new List<Promo>();

        /// <summary>
        /// The ad every ad request gets; without one the answer is "no ad".
        /// </summary>
        public Ad Ad { get; set; }

        /// <summary>
        /// The session ids given out, in order.
        /// </summary>
        public List<long> Sessions { get; } = new List<long>();

        /// <summary>
        /// Every call received, in order: path and query, then the body after a space if it has one.
        /// </summary>
        public List<string> Requests
        {
            get
            {
                lock (_requests)
                {
                    return _requests.ToList();
                }
            }
        }

        /// <summary>
        /// The start of a PNG image of that size (signature and header), which is all a texture
        /// reads here.
        /// </summary>
        public static byte[] Png(int width, int height)
        {
            return new byte[]
            {
                0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R',
                0, 0, (byte)(width >> 8), (byte)width, 0, 0, (byte)(height >> 8), (byte)height,
            };
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                try
                {
                    Answer(await _listener.GetContextAsync());
                }
                catch (Exception)
                {
                    // A call dropped by the game, or the server stopped.
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string body = new StreamReader(request.InputStream).ReadToEnd();
            lock (_requests)
            {
                _requests.Add(request.Url.PathAndQuery + (body.Length > 0 ? " " + body : ""));
            }
            byte[] answer = Answer(request.Url.AbsolutePath, request.QueryString);
            if (answer == null)
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
            }
            else
            {
                context.Response.Close(answer, false);
            }
        }

        private byte[] Answer(string path, NameValueCollection query)
        {
            switch (path)
            {
                case "/session":
                    return Text(Session(query["appkey"]));
                case "/adrequest":
                    return Text(AdAnswer(query["session"]));
                case "/promo":
                    return Text(JsonConvert.SerializeObject(new { promos = Promos.Select(p => p.ToWire(Url)) }));
                case "/promolog":
                case "/popuplog":
                case "/push/register":
                case "/push/log":
                    return Text("ok");
            }
            Promo promo = Promos.FirstOrDefault(p => path.StartsWith("/images/" + p.Id + "-"));
            return promo == null ? null : promo.Image(path.Substring(path.LastIndexOf('-') + 1));
        }

        private string Session(string appKey)
        {
            if (string.IsNullOrEmpty(appKey))
            {
                return "session:-1\nerror:no app key";
            }
            long id;
            lock (Sessions)
            {
                id = _nextSession++;
                Sessions.Add(id);
            }
            return "session:" + id + (MediationJson == null ? "" : "\nadDalmelorMediation:" + MediationJson);
        }

        private string AdAnswer(string session)
        {
            long id;
            if (!long.TryParse(session, out id) || !Sessions.Contains(id))
            {
                return "error:unknown session";
            }
            if (Ad == null)
            {
                return "result:0";
            }
            return "result:1\ntype:" + Ad.Type + "\nimage:" + Ad.ImageUrl + "\nurl:" + Ad.ClickUrl + "\nmarketid:" + Ad.MarketId;
        }

        private static byte[] Text(string text)
        {
            return Encoding.UTF8.GetBytes(text + "\n");
        }

        /// <summary>
        /// A promotion; its images are served from this server, a missing one answers 404.
        /// </summary>
        public class Promo
        {
            public long Id;
            public int Priority = 1;
            public string MarketId;
            public string ClickUrl;
            public byte[] GridImage;
            public byte[] LandscapeImage;
            public byte[] PortraitImage;

            /// <summary>
            /// The play button on each orientation's image: JSON {rect[x, y, width, height],
            /// textColor, buttonColor1}.
            /// </summary>
            public string LandscapeButton;
            public string PortraitButton;

            internal object ToWire(string url)
            {
                string images = url + "/images/" + Id + "-";
                return new
                {
                    id = Id, priority = Priority, marketId = MarketId, clickUrl = ClickUrl,
                    gridButton = images + "grid.png", landscape = images + "landscape.png", portrait = images + "portrait.png",
                    landscapeButtonDataJson = LandscapeButton, portraitButtonDataJson = PortraitButton,
                };
            }

            internal byte[] Image(string name)
            {
                return name == "grid.png" ? GridImage : name == "landscape.png" ? LandscapeImage : name == "portrait.png" ? PortraitImage : null;
            }
        }
    }

    /// <summary>
    /// An ad of the ad request: its response type number, image, click URL and store id.
    /// </summary>
    public class Ad
    {
        public int Type;
        public string ImageUrl;
        public string ClickUrl;
        public string MarketId;
    }
}
