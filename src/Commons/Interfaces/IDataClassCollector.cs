using HP.TouchpointAnalyticsClient.Commons.Objects;

namespace HP.TouchpointAnalyticsClient.Commons.Interfaces
{
    /// <summary>
    /// Receives the records a provider hands on
    /// </summary>
    public interface IDataClassCollector
    {
        /// <summary>
        /// Takes one new, changed or removed record
        /// </summary>
        void Collect(DataClass dataClass);
    }
}
