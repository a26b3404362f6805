namespace Dalmelor
{
    /// <summary>
    /// The store platform the game runs on; its name is what the server is sent.
    /// </summary>
    public enum PlatformType
    {
        AndroidGooglePlay,
        AndroidAmazon,
        Windows8,
        Windows8Emulator,
    }
}
