using UnityEngine;

namespace LORVIVIO.Messages
{
    /// <summary>
    /// A named channel to the phone's native side: actions with string data go out through the
    /// native message bridge, and the native side's answers come back to HandleMessage.
    /// </summary>
    public abstract class LORVIVIOMessageEndpoint
    {
        private const string BridgeClass = "com.lorvivio.messages.MessageBridge";
        private readonly string _name;
        private readonly AndroidJavaClass _bridge;

        protected LORVIVIOMessageEndpoint(string name)
        {
            _name = name;
            _bridge = new AndroidJavaClass(BridgeClass);
            _bridge.CallStatic("register", name, new Listener(this));
        }

        public void SendMessage(string action, string data)
        {
            _bridge.CallStatic("send", _name, action, data);
        }

        protected abstract void HandleMessage(string action, string data);

        /// <summary>
        /// The Java-side listener the bridge calls with the answers for this endpoint.
        /// </summary>
        private class Listener : AndroidJavaProxy
        {
            private readonly LORVIVIOMessageEndpoint _endpoint;

            public Listener(LORVIVIOMessageEndpoint endpoint) : base("com.lorvivio.messages.MessageListener")
            {
                _endpoint = endpoint;
            }

            public void onMessage(string action, string data)
            {
                _endpoint.HandleMessage(action, data);
            }
        }
    }
}
