// Stand-in for the Asimov logger: hands each call on to log4net.
using System;

namespace Torritix.Asimov.Logger
{
    /// <summary>
    /// A logger for one type.
    /// </summary>
    public interface ILog
    {
        void Debug(string message);

        void Info(string message);

        void Info(string message, Exception exception);

        void Warn(string message);

        void Error(string message);

        void Error(string message, Exception exception);
    }

    /// <summary>
    /// Hands out loggers.
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Returns the logger of the type.
        /// </summary>
        public static ILog GetLogger(Type type)
        {
            return new Log(log4net.LogManager.GetLogger(type));
        }

        private sealed class Log : ILog
        {
            private readonly log4net.ILog _log;

            public Log(log4net.ILog log)
            {
                _log = log;
            }

            public void Debug(string message) => _log.Debug(message);

            public void Info(string message) => _log.Info(message);

            public void Info(string message, Exception exception) => _log.Info(message, exception);

            public void Warn(string message) => _log.Warn(message);

            public void Error(string message) => _log.Error(message);

            public void Error(string message, Exception exception) => _log.Error(message, exception);
        }
    }

    /// <summary>
    /// Outcome recorded in an update history entry.
    /// </summary>
    public enum LogLevel
    {
        Success,
        Failed
    }

    /// <summary>
    /// One entry of the update history.
    /// </summary>
    public class LogEntry
    {
        /// <summary>Outcome.</summary>
        public LogLevel Level { get; set; }

        /// <summary>When it happened.</summary>
        public DateTime Timestamp { get; set; }

        /// <summary>Who recorded it.</summary>
        public string Source { get; set; }

        /// <summary>What happened.</summary>
        public string Message { get; set; }

        /// <summary>Details as "name=value" pairs.</summary>
        public string Data { get; set; }
    }
}
