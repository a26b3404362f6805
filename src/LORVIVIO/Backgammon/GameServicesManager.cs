using System;
using LORVIVIO.Messages;

namespace LORVIVIO.Backgammon
{
    /// <summary>
    /// The player's sign-in to the game services on the phone's native side. OnConnectionChanged
    /// is raised on each answer, so the screen showing it can refresh.
    /// </summary>
    public class GameServicesManager : LORVIVIOMessageEndpoint
    {
        public GameServicesManager() : base("GameServicesEndpoint")
        {
        }

        public event EventHandler OnConnectionChanged;

        public bool IsConnected { get; private set; }

        public string PlayerName { get; private set; }

        public void SignIn()
        {
            SendMessage("signIn", null);
        }

        public void SignOut()
        {
            SendMessage("signOut", null);
        }

        /// <summary>
        /// "signedIn" carries the player's name; a sign-out or a failed sign-in leaves no player.
        /// </summary>
        protected override void HandleMessage(string action, string data)
        {
            IsConnected = action == "signedIn";
            PlayerName = IsConnected ? data : null;
            OnConnectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
