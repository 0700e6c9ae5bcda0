/*
 * Wraps each log4net logger in a private adapter, so callers depend only on the program's own
 * ILog; Debug, Info and Warn pass straight through to it unchanged.
 */
using System;

namespace HP.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// Hands out loggers that write through log4net
    /// </summary>
    public static class LogManager
    {
        public static ILog GetLogger(Type type)
        {
            // A new adapter is made on every call; where the output goes is up to log4net, which
            // Program configures to write to standard error.
            return new Log4NetLog(log4net.LogManager.GetLogger(type));
        }

        private class Log4NetLog : ILog
        {
            private readonly log4net.ILog _log;

            public Log4NetLog(log4net.ILog log)
            {
                _log = log;
            }

            public void Debug(object message)
            {
                _log.Debug(message);
            }

            public void Info(object message)
            {
                _log.Info(message);
            }

            public void Warn(object message, Exception exception)
            {
                _log.Warn(message, exception);
            }
        }
    }
}
