/*
 * Wires the licensing side of an out-of-process service. It registers a component logger, a
 * logging aspect, an infrastructure config holder, a persisted logging switcher and a proxy
 * settings switcher, then publishes one licensing provider. Most dependencies are passed around as
 * Func accessors, so the abstract ConfigurationManager and CreateBasesStatus that a derived class
 * supplies are invoked only when a registered factory runs, not while this base constructor
 * executes. The published provider is a chain: a testable decorator over a synchronizing wrapper
 * over an on-request provider. That provider builds a LicensingSubsetStorageBasedContainer from
 * the shared licensingArguments and infrastructure container.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Enterprise.Common.Aop;
using Enterprise.Common.Licensing;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.LiteContainer.EagerInitialization;
using Enterprise.Common.Logging;
using Enterprise.Common.ServiceInfrastructure;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Logging;
using Enterprise.Eka.Interfaces;
using Enterprise.Eka.Interfaces.Licensing;
using Enterprise.Licensing;
using Enterprise.Logging.ComponentLogging;

namespace Enterprise.Containers.Licensing
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "All about containers")]
    public abstract class LicensingCommonOutprocContainer :
        OutprocServiceLiteContainerBase<CommonOutprocServiceContainer>
    {
        /// <summary>
        /// Accessor for the component logger registered first in the constructor; the argument
        /// lambdas built below read this field on each call instead of capturing an instance.
        /// </summary>
        private readonly Func<IComponentIdAwareComponentLogger<LicensingEventType>> _licensingComponentLogger;
        /// <summary>
        /// Holds the accessor returned for the logging switcher; its own registration reads this
        /// field back through a lambda, and the eager initializer calls it.
        /// </summary>
        private readonly Func<object> _licensingLoggingSwitcher;

        protected abstract Func<IConfigurationManager> ConfigurationManager { get; }
        protected abstract IBasesStatus CreateBasesStatus();

        protected LicensingCommonOutprocContainer(
            ILiteContainerContentManager container,
            IEagerObjectsInitializer eagerObjectsInitializer,
            CommonOutprocServiceContainer commonOutprocContainer,
            string licensingLoggingSubsystemName,
            WellKnownAppInfoId baseAppInfoId,
            Func<IConfigurationManager, ProxySettings> proxySettingsGetter)
            : base(container, eagerObjectsInitializer, commonOutprocContainer)
        {
            // Assigned before CreateLicensingContainerArguments runs, because the logger lambda in
            // the arguments dereferences this field whenever it is invoked.
            _licensingComponentLogger = RegisterSingleton(() => commonOutprocContainer.Logging.CreateComponentLogger<LicensingEventType>(licensingLoggingSubsystemName));
            // The aspect applier carries one logging interceptor named "Licensing" and is handed
            // to PublishServices at the end of the constructor.
            var logginAspect = RegisterSingleton<IAspectApplier>(() => new AspectApplier(new[] { CommonOutprocContainer.Logging.CreateLoggingInterceptor("Licensing") }));

            // Built as modifiable from the installation path; the arguments expose only its
            // InfrastructureConfig, read again on each call.
            Func<InfrastructureConfigHolder> infrastructureConfigHolder = RegisterSingleton(() => LicensingInfrastructureConfigHolderFactory.CreateModifiable(commonOutprocContainer.InstallationPathResolver()));
            LicensingContainerArguments licensingArguments = CreateLicensingContainerArguments(
                container,
                CreateBasesStatus,
                proxySettingsGetter,
                infrastructureConfigHolder,
                baseAppInfoId);

            // One infrastructure container is shared by the logging switcher, the proxy switcher
            // and every storage-based container the provider creates.
            LicensingInfrastructureContainer licensingInfrastructureContainer = new LicensingInfrastructureContainer(licensingArguments);
            // The first lambda points back at this same field, the second builds the switcher with
            // a minimal maximum trace level, and the third marks the created switcher's
            // LoggerSettings as a persisted property.
            _licensingLoggingSwitcher = RegisterSingletonWithPersistenceManager(
                () => _licensingLoggingSwitcher,
                () => new EkaLoggingSwitcher(licensingInfrastructureContainer.LicensingInfrastructure(), "Licensing", new ConfigurableComponentMaximumTraceLevelProvider(EkaTraceLevel.Minimal)),
                (configurer, switcher) => configurer.AddPersistedProperty(() => switcher.LoggerSettings));
            // Added to the eager initializer so the switcher is created when eager objects are
            // initialized, even though nothing else in this constructor asks for it.
            EagerObjectsInitializer.Add(() => _licensingLoggingSwitcher());

            // Receives the subset updating notifier, the shared infrastructure and the proxy
            // settings accessor, which re-applies proxySettingsGetter to the current configuration
            // manager on each call.
            Func<LicensingProxySettingsSwitcher> licensingProxySettingsSwitcher = RegisterSingleton(
                () => new LicensingProxySettingsSwitcher(
                          commonOutprocContainer.Configuration.SubsetUpdatingNotifier(),
                          licensingInfrastructureContainer.LicensingInfrastructure(),
                          licensingArguments.ProxySettings,
                          licensingArguments.LicensingComponentLogger()));
            EagerObjectsInitializer.Add(() => licensingProxySettingsSwitcher());

            // The factory lambda receives a lite container and builds a new
            // LicensingSubsetStorageBasedContainer over it; each such container shares
            // licensingInfrastructureContainer and licensingArguments.
            Func<ILicensingProvider> baseLicensingProvider = RegisterSingleton<ILicensingProvider>(
                () => new LicensingProviderSynchronizingWrapper(
                          new ActiveOnRequestLicensingProvider(
                              _licensingComponentLogger(),
                              liteContainer => new LicensingSubsetStorageBasedContainer(liteContainer, licensingInfrastructureContainer, licensingArguments))));

            Func<ILicensingProvider> testableBaseLicensingProvider = RegisterSingleton<ILicensingProvider>(
                () => new TestableLicensingProviderDecorator(baseLicensingProvider()));

            // Only the testable decorator is published, with logginAspect applied; the base
            // provider is reached solely through it.
            container.PublishServices(
                () => new[] { PublishedService.CreatePublishedService(testableBaseLicensingProvider(), true) },
                eagerObjectsInitializer,
                logginAspect,
                CommonOutprocContainer.ComponentLogger);
        }

        /// <summary>
        /// Wraps every dependency in a lambda so values are read at call time: the proxy getter is
        /// applied to a freshly obtained ConfigurationManager on each call, the verbose flag is
        /// true when MaximumLoggingEnabledComponents contains "Licensing", and the localization id
        /// is the product culture's Name, for example "en-US".
        /// </summary>
        private LicensingContainerArguments CreateLicensingContainerArguments(ILiteContainerContentManager containerSetup, Func<IBasesStatus> createBasesStatus, Func<IConfigurationManager, ProxySettings> proxySettingsGetter, Func<InfrastructureConfigHolder> infrastructureConfigHolder, WellKnownAppInfoId appInfoId)
        {
            return new LicensingContainerArguments(
                containerSetup,
                () => CommonOutprocContainer.Infrastructure.ResourceProvider(),
                () => CommonOutprocContainer.InstallationPathResolver(),
                createBasesStatus,
                () => _licensingComponentLogger(),
                () => ConfigurationManager(),
                () => CommonOutprocContainer.CurrentTimeProvider(),
                () => proxySettingsGetter(ConfigurationManager()),
                () => ConfigurationManager().Load<ILoggerSettingsSubset2>().MaximumLoggingEnabledComponents.Contains("Licensing"),
                () => infrastructureConfigHolder().InfrastructureConfig,
                () => CommonOutprocContainer.ProductCulture().Name,
                appInfoId);
        }
    }
}
