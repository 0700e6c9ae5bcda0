using System.Diagnostics;

namespace HP.TouchpointAnalyticsClient.Commons.Utils
{
    /// <summary>
    /// Writes entries to the Application event log
    /// </summary>
    public static class EventLogUtils
    {
        private const string Source = "TouchpointAnalyticsClient";

        /// <summary>
        /// Writes the entry with the code as its event id
        /// </summary>
        public static void WriteEntryInEvents(string message, EventLogEntryType type, WindowsEventCodes code)
        {
            EventLog.WriteEntry(Source, message, type, (int)code);
        }

        /// <summary>
        /// Writes the entry under the provider's name, only when type is at least as severe as
        /// minimumType (Error, then Warning, then Information, in rising enum values)
        /// </summary>
        public static void WriteEntryInEvents(string message, EventLogEntryType type, WindowsEventCodes code,
            string providerName, EventLogEntryType minimumType)
        {
            if (type <= minimumType)
            {
                WriteEntryInEvents($"{providerName}: {message}", type, code);
            }
        }
    }
}
