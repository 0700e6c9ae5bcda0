using System;

namespace HP.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// Logger of one class
    /// </summary>
    public interface ILog
    {
        void Debug(object message);

        void Info(object message);

        void Warn(object message, Exception exception);
    }
}
