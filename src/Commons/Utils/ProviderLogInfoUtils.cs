namespace HP.TouchpointAnalyticsClient.Commons.Utils
{
    /// <summary>
    /// Gives the name that log and event entries are written under
    /// </summary>
    public abstract class ProviderLogInfoUtils
    {
        /// <summary>
        /// name of provider
        /// </summary>
        public abstract string Name { get; }
    }
}
