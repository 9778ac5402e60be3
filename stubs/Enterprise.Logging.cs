// Stand-in for the product's logging library (namespace Enterprise.Logging): a small replacement written for this layer, not the product's code. No log file is written.
using System;
using System.Collections.Generic;
using Enterprise.Common;
using Enterprise.Common.Interop.Interfaces;
using Enterprise.Common.Logging;
using Enterprise.Common.Utilities;
using Enterprise.Configuration.Subsets.Logging;
using Enterprise.Logging.TraceListeners;

namespace Enterprise.Logging
{
    public interface ILogger
    {
    }

    public interface IMemoryLogBufferReader
    {
    }

    public interface IMemoryLogDumper
    {
    }

    public interface IMemoryLogFlusher
    {
    }

    public interface IShouldLogVerboseDescriber
    {
        Func<bool> CreateIsVerboseLoggingEnabledForCategory(string category);
    }

    public class MemoryLogBufferReader : IMemoryLogBufferReader
    {
        public MemoryLogBufferReader()
        {
        }
    }

    public class CommonLogHeader
    {
        public CommonLogHeader(ICurrentTimeProvider currentTimeProvider)
        {
        }
    }

    public class ConfigurableLoggerDecorator : ILogger
    {
        public ConfigurableLoggerDecorator(IShouldLogVerboseDescriber shouldLogVerboseDescriber, ILogger logger, bool shouldWriteOnlyErrors)
        {
        }
    }

    public class DummyEventLogLogger : IEventLogLogger
    {
        public DummyEventLogLogger()
        {
        }
    }

    public class Logger : ILogger
    {
        public Logger(ITraceListener traceListener, bool isEnabled)
        {
        }
    }

    public class LoggerConfiguration
    {
        public LoggerConfiguration()
        {
        }

        public string LogNamePrefix { get; set; }
        public string RelativeLogPath { get; set; }
        public string LogExtensionWithDot { get; set; }
        public bool IsRollByTimeActivated { get; set; }
        public int TimeRollIntervalInDays { get; set; }
        public string InnerLogFolderName { get; set; }
    }

    public static class LoggingConstants
    {
        public static readonly TimeSpan DefaultLogPathFallbackInterval = TimeSpan.FromMinutes(5);
    }

    public static class LoggingHelpers
    {
        public static LoggerConfiguration CreateProductLogsLoggerConfiguration(IPathResolver installationPathResolver, string logFilePrefix)
        {
            return new LoggerConfiguration
            {
                LogNamePrefix = logFilePrefix,
                RelativeLogPath = "Logs",
                LogExtensionWithDot = ".log",
                IsRollByTimeActivated = true,
                TimeRollIntervalInDays = 1,
                InnerLogFolderName = string.Empty
            };
        }
    }

    public class MemoryLogDumper : IMemoryLogDumper
    {
        public MemoryLogDumper()
        {
        }
    }

    public class MemoryLogFlusher : IMemoryLogFlusher
    {
        public MemoryLogFlusher(IMemoryLogDumper memoryLogDumper, IInteropLogger interopLogger, ICurrentTimeProvider currentTimeProvider, TimeSpan minimumFlushInterval)
        {
        }
    }

    public class ShouldLogVerboseDescriber<TSettings> : IShouldLogVerboseDescriber
    {
        public ShouldLogVerboseDescriber()
        {
        }

        public TSettings Configuration { get; set; }

        public Func<bool> CreateIsVerboseLoggingEnabledForCategory(string category)
        {
            return () =>
            {
                var settings = Configuration as ILoggerSettingsSubset2;
                if (settings == null || settings.MaximumLoggingEnabledComponents == null)
                {
                    return false;
                }

                return settings.MaximumLoggingEnabledComponents.Contains(category);
            };
        }
    }

    public static class TextFormatterFactory
    {
        public static object CreateOrdinalProductLogFormatter()
        {
            return new OrdinalProductLogFormatter();
        }

        public static object CreateJsonProductLogFormatter()
        {
            return new JsonProductLogFormatter();
        }

        private sealed class OrdinalProductLogFormatter
        {
        }

        private sealed class JsonProductLogFormatter
        {
        }
    }
}
