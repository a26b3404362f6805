// Stand-in for the phone's native text-input dialog (the native side of the game's
// InputDialogEndpoint). It keeps the dialog the game shows until a run or test enters a text.
// Written from the game's calls only.
using System;
using System.Collections.Generic;

namespace Native
{
    public class InputDialogModule : NativeModule
    {
        /// <summary>
        /// The parameters (JSON) of the dialog on screen; null when none is shown.
        /// </summary>
        public string Shown { get; private set; }

        public override IEnumerable<string> Endpoints
        {
            get { return new[] { "InputDialogEndpoint" }; }
        }

        public override void OnMessage(string endpoint, string action, string data)
        {
            if (action == "show")
            {
                Shown = data;
            }
        }

        /// <summary>
        /// The player types the text and accepts the dialog on screen.
        /// </summary>
        public void Enter(string text)
        {
            if (Shown == null)
            {
                throw new InvalidOperationException("No input dialog is shown.");
            }
            Shown = null;
            Answer("InputDialogEndpoint", "accept", text);
        }
    }
}
