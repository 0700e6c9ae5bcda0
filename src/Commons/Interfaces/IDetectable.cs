namespace HP.TouchpointAnalyticsClient.Commons.Interfaces
{
    /// <summary>
    /// A record of a device that can be detected and later removed
    /// </summary>
    public interface IDetectable
    {
        /// <summary>
        /// Identifies the same device across runs
        /// </summary>
        string ID { get; }

        /// <summary>
        /// "detected" or "removed"
        /// </summary>
        string Detected { get; set; }
    }
}
