using System.Management;

namespace HP.TouchpointAnalyticsClient.Commons.Utils
{
    /// <summary>
    /// Tells whether the HP BIOS WMI namespace is installed
    /// </summary>
    public static class CaslUtils
    {
        /// <summary>
        /// True when WMI connects to root\hp\instrumentedbios; asked anew on every call
        /// </summary>
        public static bool CaslPresent
        {
            get
            {
                try
                {
                    new ManagementScope(@"root\hp\instrumentedbios").Connect();
                    return true;
                }
                catch (ManagementException)
                {
                    return false;
                }
            }
        }
    }
}
