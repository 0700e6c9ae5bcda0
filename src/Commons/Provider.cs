using System;
using System.Collections.Generic;
using System.Linq;
using HP.TouchpointAnalyticsClient.Commons.Interfaces;
using HP.TouchpointAnalyticsClient.Commons.Objects;

namespace HP.TouchpointAnalyticsClient.Commons
{
    /// <summary>
    /// Base of every provider: collects its records and hands on what changed since the last run
    /// </summary>
    public abstract class Provider
    {
        /// <summary>
        /// name of provider
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Type of the records this provider collects
        /// </summary>
        public abstract Type DataClassType { get; }

        /// <summary>
        /// Event code written when the provider fails
        /// </summary>
        public abstract WindowsEventCodes DefaultErrorCode { get; }

        /// <summary>
        /// Collects the current records and hands on what changed
        /// </summary>
        public abstract void CollectNewDataClasses(ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector);

        /// <summary>
        /// Hands on each new record with no equal among the last run's, and each record of the last
        /// run whose ID is gone, marked removed; then keeps the new records for the next run.
        /// </summary>
        protected void MergeAndCollectDataclasses<T>(List<T> dataClasses, ProviderStateFile providerStateFile,
            IDataClassCollector dataClassCollector) where T : DataClass, IDetectable
        {
            var previous = providerStateFile.ReadDataClasses<T>();

            foreach (var dataClass in dataClasses.Where(item => !previous.Contains(item)))
            {
                dataClassCollector.Collect(dataClass);
            }

            foreach (var removed in previous.Where(old => dataClasses.All(item => item.ID != old.ID)))
            {
                removed.Detected = "removed";
                dataClassCollector.Collect(removed);
            }

            providerStateFile.WriteDataClasses(dataClasses);
        }
    }
}
