using System;

namespace HP.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// Base of every record a provider collects
    /// </summary>
    public abstract class DataClass
    {
        /// <summary>
        /// Version of the record's layout
        /// </summary>
        public abstract string ClassVersion { get; }

        /// <summary>
        /// Time the record was collected
        /// </summary>
        public abstract DateTime DateTime { get; set; }
    }
}
