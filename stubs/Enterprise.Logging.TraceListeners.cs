// Stand-in for the product's trace listeners library (namespace Enterprise.Logging.TraceListeners): a small replacement written for this layer, not the product's code. No log file is written.
using System.Text;
using Enterprise.Common;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Configuration.Subsets.Logging;
using Enterprise.Configuration.Subsets.Miscellaneous;

namespace Enterprise.Logging.TraceListeners
{
    public interface ITraceListener
    {
    }

    public class AggregateTraceListener : ITraceListener
    {
        public AggregateTraceListener(ITraceListener[] traceListeners)
        {
        }
    }

    public class ConfigurableRollingFileTraceListener : ITraceListener
    {
        public ConfigurableRollingFileTraceListener(LoggerConfiguration loggerConfiguration,
            object formatter,
            object logHeader,
            ICurrentTimeProvider currentTimeProvider,
            Encoding encoding,
            IComponentLogger componentLogger,
            FallbackManager fallbackManager,
            IResourceProvider resourceProvider,
            string installationPath)
        {
        }

        public ILoggerFolderSettingsSubset LoggerFolderSettingsSubset { get; set; }

        public IDebuggingSettings DebuggingSettings { get; set; }
    }

    public class NothingDoingTraceListener : ITraceListener
    {
        public NothingDoingTraceListener()
        {
        }
    }

    public class PostMortemAnalysisFacilitatingTraceListener : ITraceListener
    {
        public PostMortemAnalysisFacilitatingTraceListener(object formatter)
        {
        }
    }
}
