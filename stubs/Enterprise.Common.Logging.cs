// Stand-in for the product's common logging library (namespace Enterprise.Common.Logging): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.Common.Interop.Interfaces;

namespace Enterprise.Common.Logging
{
    public enum SupportInformationEvent
    {
    }

    public enum EventSeverity
    {
        Debug,
        Info,
        Informational,
        Warning,
        Error,
        Critical
    }

    public interface IComponentLogger
    {
    }

    public interface IComponentLogger<T> : IComponentLogger
    {
    }

    public interface IComponentIdAwareComponentLogger : IComponentLogger
    {
    }

    public interface IComponentIdAwareComponentLogger<T> : IComponentLogger<T>
    {
    }

    public interface IEventIdResolverProvider
    {
    }

    public interface IEventLogLogger
    {
    }

    public interface ISupportInformationLogger
    {
    }

    public interface IVerboseLogger
    {
    }

    public class AnonymizedLoggerDecorator : IComponentLogger
    {
        /// <summary>
        /// The logger and anonymizer are ignored, so this stub decorator anonymizes and logs
        /// nothing.
        /// </summary>
        public AnonymizedLoggerDecorator(IComponentLogger logger, TextAnonymizer anonymizer)
        {
        }
    }

    public class EmptyComponentLogger : IComponentLogger
    {
        public EmptyComponentLogger()
        {
        }
    }

    public class InteropLoggerAdapterForComponentLogger : IInteropLogger
    {
        /// <summary>
        /// The wrapped logger is dropped in this stub, so interop messages go nowhere.
        /// </summary>
        public InteropLoggerAdapterForComponentLogger(IComponentLogger logger)
        {
        }
    }

    public class NullInteropLogger : IInteropLogger
    {
        public NullInteropLogger()
        {
        }
    }

    public class SupportInformationLogger : ISupportInformationLogger
    {
        /// <summary>
        /// The component logger is ignored in this stub; nothing is written.
        /// </summary>
        public SupportInformationLogger(IComponentIdAwareComponentLogger<SupportInformationEvent> logger)
        {
        }
    }

    public class TextAnonymizer
    {
        public TextAnonymizer(IComponentLogger logger)
        {
        }
    }

    public static class LoggingUtils
    {
        private const string InstallationPathPlaceholder = "%InstallationPath%";

        public static string InjectInstallationPathPlaceholder(string path, string installationPath)
        {
            if (path == null)
            {
                return null;
            }

            return path.Replace(InstallationPathPlaceholder, installationPath, StringComparison.OrdinalIgnoreCase);
        }
    }
}

namespace Enterprise.Common.Logging.ComponentAware
{
}
