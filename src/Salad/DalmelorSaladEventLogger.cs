namespace Salad
{
    /// <summary>
    /// Names the app in the analytics that the Dalmelor library's reports go along with.
    /// </summary>
    public static class DalmelorSaladEventLogger
    {
        public static void SetAppNameAndVersion(string appName)
        {
            SaladAnalytics.Instance.SetUserProperty("app_name", appName);
        }
    }
}
