// Stand-in for the phone's game-services sign-in (the native side of the game's
// GameServicesEndpoint). It signs in the account a run or test puts on the phone, and fails when
// there is none. Written from the game's calls only.
using System.Collections.Generic;

namespace Native
{
    public class SignInModule : NativeModule
    {
        /// <summary>
        /// The player name of the account on this phone; null when it has none.
        /// </summary>
        public string Account;

        public override IEnumerable<string> Endpoints
        {
            get { return new[] { "GameServicesEndpoint" }; }
        }

        public override void OnMessage(string endpoint, string action, string data)
        {
            if (action == "signIn")
            {
                Answer(endpoint, Account == null ? "signInFailed" : "signedIn", Account);
            }
            else if (action == "signOut")
            {
                Answer(endpoint, "signedOut", null);
            }
        }
    }
}
