using System;
using LORVIVIO.Messages;
using UnityEngine;

namespace LORVIVIO
{
    /// <summary>
    /// The phone's native text-input dialog: ShowDialog opens it, and the text the player accepts
    /// comes back through OnAccept. A cancelled dialog raises nothing.
    /// </summary>
    public class InputDialogEndpoint : LORVIVIOMessageEndpoint
    {
        public InputDialogEndpoint() : base("InputDialogEndpoint")
        {
        }

        public event EventHandler<OnAcceptEventArgs> OnAccept;

        public void ShowDialog(InputDialogParams parameters)
        {
            SendMessage("show", JsonUtility.ToJson(parameters));
        }

        protected override void HandleMessage(string action, string data)
        {
            if (action == "accept")
            {
                OnAccept?.Invoke(this, new OnAcceptEventArgs(data));
            }
        }

        /// <summary>
        /// What the dialog shows; sent to the native side as JSON with these field names.
        /// </summary>
        [Serializable]
        public class InputDialogParams
        {
            public string title;
            public string value;
            public string acceptLabel;
            public string rejectLabel;
        }

        public class OnAcceptEventArgs : EventArgs
        {
            public OnAcceptEventArgs(string value)
            {
                Value = value;
            }

            public string Value { get; private set; }
        }
    }
}
