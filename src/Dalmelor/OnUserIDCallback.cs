/*
 * Declares a callback delegate that receives a PlatformType and returns nothing.
 */
namespace Dalmelor
{
    internal delegate void OnUserIDCallback(PlatformType platform);
}
