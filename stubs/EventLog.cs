// Stand-in for the System.Diagnostics.EventLog package, used off Windows: there is no event log,
// so each entry is written as one line to standard error.
namespace System.Diagnostics
{
    /// <summary>
    /// Severity of an entry; the values are those of the real enum
    /// </summary>
    public enum EventLogEntryType
    {
        Error = 1,
        Warning = 2,
        Information = 4
    }

    /// <summary>
    /// The one call the program makes to the event log
    /// </summary>
    public class EventLog
    {
        public static void WriteEntry(string source, string message, EventLogEntryType type, int eventID)
        {
            Console.Error.WriteLine($"EventLog {source} {type} {eventID}: {message}");
        }
    }
}
