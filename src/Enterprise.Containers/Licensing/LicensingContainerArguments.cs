/*
 * Carries the dependencies the licensing containers need, mostly as Func accessors that consumers
 * call when they need a value, so values can reflect the current configuration. The shorter
 * constructor uses one configuration manager for both ConfigurationManager and
 * ConfigurationManagerForLocalSettings and builds IsVerboseLoggingEnabled from that manager. The
 * longer constructor stores every argument as given. All properties are get-only and fixed after
 * construction, and AppInfoId is the only plain value rather than an accessor.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.Licensing;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Common.Utilities;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Logging;
using Enterprise.Eka.Interfaces;
using Enterprise.Licensing;

namespace Enterprise.Containers.Licensing
{
    /// <summary>
    /// Passed from LicensingCommonOutprocContainer into the infrastructure and storage-based
    /// containers; nothing is validated, so a null accessor is stored and fails only when invoked.
    /// </summary>
    public class LicensingContainerArguments
    {
        /// <summary>
        /// Suits setups where local settings live in the same configuration store; both
        /// configuration properties then hold the same delegate instance.
        /// </summary>
        public LicensingContainerArguments(
            ILiteContainerContentManager container, 
            Func<IResourceProvider> resourceProvider, 
            Func<IPathResolver> installationPathResolver, 
            Func<IBasesStatus> basesStatus, 
            Func<IComponentLogger<LicensingEventType>> licensingComponentLogger, 
            Func<IConfigurationManager> configurationManager, 
            Func<ICurrentTimeProvider> currentTimeProvider, 
            Func<ProxySettings> proxySettings,
            Func<bool> isVerboseLoggingEnabled,
            Func<AI.Interfaces.InfrastructureConfig> infrastructureConfig,
            Func<string> localizationId,
            Eka.Interfaces.Licensing.WellKnownAppInfoId appInfoId)
        {
            Container = container;
            ResourceProvider = resourceProvider;
            InstallationPathResolver = installationPathResolver;
            BasesStatus = basesStatus;
            LicensingComponentLogger = licensingComponentLogger;
            ConfigurationManager = configurationManager;
            ConfigurationManagerForLocalSettings = configurationManager;
            CurrentTimeProvider = currentTimeProvider;
            ProxySettings = proxySettings;
            // Loads the logger settings subset on every call, so adding or removing "Licensing" in
            // MaximumLoggingEnabledComponents takes effect without rebuilding the arguments.
            IsVerboseLoggingEnabled = () => configurationManager().Load<ILoggerSettingsSubset2>().MaximumLoggingEnabledComponents.Contains("Licensing");
            InfrastructureConfig = infrastructureConfig;
            LocalizationId = localizationId;
            AppInfoId = appInfoId;
        }

        /// <summary>
        /// Lets the caller point ConfigurationManagerForLocalSettings at a separate configuration
        /// manager and supply its own verbose-logging check.
        /// </summary>
        public LicensingContainerArguments(
            ILiteContainerContentManager container,
            Func<IResourceProvider> resourceProvider,
            Func<IPathResolver> installationPathResolver,
            Func<IBasesStatus> basesStatus,
            Func<IComponentLogger<LicensingEventType>> licensingComponentLogger,
            Func<IConfigurationManager> configurationManager,
            Func<IConfigurationManager> configurationManagerForLocalSettings,
            Func<ICurrentTimeProvider> currentTimeProvider,
            Func<ProxySettings> proxySettings,
            Func<bool> isVerboseLoggingEnabled,
            Func<AI.Interfaces.InfrastructureConfig> infrastructureConfig,
            Func<string> localizationId,
            Eka.Interfaces.Licensing.WellKnownAppInfoId appInfoId)
        {
            Container = container;
            ResourceProvider = resourceProvider;
            InstallationPathResolver = installationPathResolver;
            BasesStatus = basesStatus;
            LicensingComponentLogger = licensingComponentLogger;
            ConfigurationManager = configurationManager;
            ConfigurationManagerForLocalSettings = configurationManagerForLocalSettings;
            CurrentTimeProvider = currentTimeProvider;
            ProxySettings = proxySettings;
            IsVerboseLoggingEnabled = isVerboseLoggingEnabled;
            InfrastructureConfig = infrastructureConfig;
            LocalizationId = localizationId;
            AppInfoId = appInfoId;
        }

        #region Properties
        /// <summary>
        /// The content manager that the licensing containers register into; it is held directly,
        /// not behind an accessor.
        /// </summary>
        public ILiteContainerContentManager Container
        {
            get;
        }

        public Func<IResourceProvider> ResourceProvider
        {
            get;
        }

        public Func<IPathResolver> InstallationPathResolver
        {
            get;
        }

        public Func<IBasesStatus> BasesStatus
        {
            get;
        }

        public Func<IComponentLogger<LicensingEventType>> LicensingComponentLogger
        {
            get;
        }

        public Func<IConfigurationManager> ConfigurationManager
        {
            get;
        }

        /// <summary>
        /// Same delegate as ConfigurationManager when built by the first constructor.
        /// </summary>
        public Func<IConfigurationManager> ConfigurationManagerForLocalSettings
        {
            get;
        }

        public Func<ICurrentTimeProvider> CurrentTimeProvider
        {
            get;
        }

        /// <summary>
        /// Evaluated per call; from LicensingCommonOutprocContainer this applies the proxy getter
        /// to a freshly obtained configuration manager.
        /// </summary>
        public Func<ProxySettings> ProxySettings
        {
            get;
        }

        public Func<AI.Interfaces.InfrastructureConfig> InfrastructureConfig
        {
            get;
        }

        /// <summary>
        /// Returns a culture name such as "en-US" when supplied by LicensingCommonOutprocContainer.
        /// </summary>
        public Func<string> LocalizationId
        {
            get;
        }

        public Eka.Interfaces.Licensing.WellKnownAppInfoId AppInfoId
        {
            get;
        }

        public Func<bool> IsVerboseLoggingEnabled
        {
            get;
        }

        #endregion

    }
}
