namespace Salad.Advertising
{
    /// <summary>
    /// The kinds of ad, as the provider debug dialog lists them.
    /// </summary>
    public enum AdType
    {
        Interstiatial,
        Video,
        Native
    }
}
