using System;
using HP.TouchpointAnalyticsClient.Commons.Objects;
using HP.TouchpointAnalyticsClient.Commons.Objects.Attributes;
using HP.TouchpointAnalyticsClient.Commons.Interfaces;
using Newtonsoft.Json;

namespace HP.TouchpointAnalyticsClient.DataClasses.Processor
{
    /// <summary>
    /// This class is Provides information about Processor
    /// </summary>
    [DataClassKey("7.36")]
    public class ProcessorDataClass : DataClass, IDetectable
    {
        /// <summary>
        /// Class version value
        /// </summary>
        public override string ClassVersion => "5.0";

        /// <summary>
        /// Time the data class was collected
        /// </summary>
        public override DateTime DateTime { get; set; }

        /// <summary>
        /// ID for the data class to use as indication for changes
        /// </summary>
        public string ID => ProcessorId;

        /// <summary>
        /// Detection state of the processor
        /// </summary>
        [JsonProperty("1")]
        public string Detected { get; set; }

        /// <summary>
        /// Name of the processor
        /// </summary>
        [JsonProperty("2")]
        public string Name { get; set; }

        /// <summary>
        /// Product Description
        /// </summary>
        [JsonProperty("3")]
        public string Description { get; set; }

        /// <summary>
        /// Number of physical Cores
        /// </summary>
        [JsonProperty("4")]
        public int Cores { get; set; }

        /// <summary>
        /// Number of Physical core enabled
        /// </summary>
        [JsonProperty("5")]
        public int CoresEnabled { get; set; }

        /// <summary>
        /// Number of logical cores
        /// </summary>
        [JsonProperty("6")]
        public int LogicalProcessor { get; set; }

        /// <summary>
        /// Processor Identifier
        /// </summary>
        [JsonProperty("7")]
        public string ProcessorId { get; set; }

        /// <summary>
        /// Address width of the processor
        /// </summary>
        [JsonProperty("8")]
        public int AddressWidth { get; set; }

        /// <summary>
        /// Data width of the processor
        /// </summary>
        [JsonProperty("9")]
        public int DataWidth { get; set; }

        /// <summary>
        /// Maximum clock speed in megahertz
        /// </summary>
        [JsonProperty("10")]
        public UInt32 MaxClockSpeed { get; set; }

        /// <summary>
        /// Unique identifier of a processor on the system
        /// </summary>
        [JsonProperty("11")]
        public string CPUDeviceID { get; set; }

        /// <summary>
        /// Size of L2 processor cache
        /// </summary>
        [JsonProperty("12")]
        public UInt32 L2CacheSize { get; set; }

        /// <summary>
        /// Size of L3 processor cache
        /// </summary>
        [JsonProperty("13")]
        public UInt32 L3CacheSize { get; set; }

        /// <summary>
        /// Holds "Enable" or "Disable" from Win32_Processor, or the current BIOS option text with
        /// '*' removed. It is empty when neither source gave a value.
        /// </summary>
        [JsonProperty("14")]
        public string VirtualizationFirmwareEnabled { get; set; }

        /// <summary>
        /// Every field except DateTime is compared, so two readings of the same processor taken at
        /// different times are equal. Callers must pass a non-null instance, because other is
        /// dereferenced without a check.
        /// </summary>
        protected bool Equals(ProcessorDataClass other)
        {
            return string.Equals(Name, other.Name) && string.Equals(Description, other.Description) &&
                   Cores.Equals(other.Cores) && CoresEnabled.Equals(other.CoresEnabled) &&
                   LogicalProcessor.Equals(other.LogicalProcessor) && string.Equals(ProcessorId, other.ProcessorId) &&
                   string.Equals(Detected, other.Detected) && AddressWidth.Equals(other.AddressWidth) &&
                   DataWidth.Equals(other.DataWidth) && MaxClockSpeed.Equals(other.MaxClockSpeed) &&
                   string.Equals(CPUDeviceID, other.CPUDeviceID) && L2CacheSize.Equals(other.L2CacheSize) &&
                   L3CacheSize.Equals(other.L3CacheSize)&&
                   string.Equals(VirtualizationFirmwareEnabled, other.VirtualizationFirmwareEnabled);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match, so an instance of a derived class never equals a base instance
            // even when every field matches.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ProcessorDataClass)obj);
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 is meant to wrap around on overflow. Unchecked keeps that from
            // throwing in a checked build.
            unchecked
            {
                // Null and empty strings both hash to 0. Equals still tells them apart, which is
                // allowed, since equal objects still get equal hashes.
                var hashCode = (!string.IsNullOrEmpty(Name) ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (!string.IsNullOrEmpty(Description) ? Description.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Cores.GetHashCode();
                hashCode = (hashCode * 397) ^ CoresEnabled.GetHashCode();
                hashCode = (hashCode * 397) ^ LogicalProcessor.GetHashCode();
                hashCode = (hashCode * 397) ^ (!string.IsNullOrEmpty(ProcessorId) ? ProcessorId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (!string.IsNullOrEmpty(Detected) ? Detected.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ AddressWidth.GetHashCode();
                hashCode = (hashCode * 397) ^ DataWidth.GetHashCode();
                hashCode = (hashCode * 397) ^ MaxClockSpeed.GetHashCode();
                hashCode = (hashCode * 397) ^ (!string.IsNullOrEmpty(CPUDeviceID) ? CPUDeviceID.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ L2CacheSize.GetHashCode();
                hashCode = (hashCode * 397) ^ L3CacheSize.GetHashCode();
                hashCode = (hashCode * 397) ^(!string.IsNullOrEmpty(VirtualizationFirmwareEnabled) ? VirtualizationFirmwareEnabled.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
