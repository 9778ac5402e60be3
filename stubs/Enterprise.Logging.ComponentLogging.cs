// Stand-in for the product's component logging library (namespace Enterprise.Logging.ComponentLogging): a small replacement written for this layer, not the product's code.
using Enterprise.AI.Interop.Licensing;
using Enterprise.AmPDK.Interop;
using Enterprise.Common.Logging;
using Enterprise.Configuration.Subsets.Logging;
using Enterprise.Eka.Interfaces;

namespace Enterprise.Logging.ComponentLogging
{
    public class ComponentLogger : IComponentIdAwareComponentLogger
    {
        public ComponentLogger(ILogger logger, IEventIdResolverProvider eventIdResolverProvider, string loggingComponentId)
        {
            LoggingComponentId = loggingComponentId;
        }

        public string LoggingComponentId { get; }
    }

    public class ComponentLogger<T> : IComponentIdAwareComponentLogger<T>
    {
        public ComponentLogger(ILogger logger, IEventIdResolverProvider eventIdResolverProvider, string loggingComponentId)
        {
            LoggingComponentId = loggingComponentId;
        }

        public string LoggingComponentId { get; }
    }

    public class ConfigurableComponentMaximumTraceLevelProvider
    {
        public ConfigurableComponentMaximumTraceLevelProvider(EkaTraceLevel maximumTraceLevel)
        {
        }
    }

    public class EkaLoggingSwitcher
    {
        public EkaLoggingSwitcher(LicensingInfrastructure infrastructure, string loggingComponentId, ConfigurableComponentMaximumTraceLevelProvider maximumTraceLevelProvider)
        {
            LoggingComponentId = loggingComponentId;
        }

        public EkaLoggingSwitcher(AntivirusInfrastructure infrastructure, string loggingComponentId, ConfigurableComponentMaximumTraceLevelProvider maximumTraceLevelProvider)
        {
            LoggingComponentId = loggingComponentId;
        }

        public string LoggingComponentId { get; }

        public ILoggerSettingsSubset2 LoggerSettings { get; set; }
    }
}
