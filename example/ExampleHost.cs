/*
 * Builds a single-process example of the product's service side. One ExampleHost object answers
 * settings requests and serves as many host services. A root LiteContainer publishes three of
 * those services at a pipe endpoint for the current process, and a common service container is
 * then built over that root. ExampleServiceSide creates the licensing, licensing consumption,
 * updater, antivirus, anti-spam, KSN and service facade containers on request. Each of these
 * containers is built over the same root, eager objects initializer and common container. The host
 * instance is the same one wherever a container asks for it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Enterprise.AI.Interfaces;
using Enterprise.Common.Aop;
using Enterprise.Common.Ksn;
using Enterprise.Common.Licensing;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.LiteContainer.EagerInitialization;
using Enterprise.Common.Localizing;
using Enterprise.Common.OutprocInfrastructure;
using Enterprise.Common.Logging;
using Enterprise.Common.PostMortemDebugging;
using Enterprise.Common.ServiceInfrastructure;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Common.Services.Wcf;
using Enterprise.Common.Services;
using Enterprise.Common.Threading;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Logging;
using Enterprise.Configuration.Subsets.Miscellaneous;
using Enterprise.Configuration.Subsets.Subsets;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Configuration.Transport;
using Enterprise.Containers.Antispam;
using Enterprise.Containers.Antivirus;
using Enterprise.Containers.Ksn;
using Enterprise.Containers.Licensing;
using Enterprise.Containers.Updater;
using Enterprise.Eka.Interfaces.Licensing;
using Enterprise.Ksc.Integration.Interfaces;
using Enterprise.Logging.TraceListeners;
using Enterprise.Scanning.Antivirus;
using Enterprise.UpdaterFacade;

namespace Enterprise.Containers.Example
{
    // The host's part: the settings it serves to the service side and its services whose interfaces have no members.
    public sealed class ExampleHost : ISettingsService, IProductFolders, IInstallationIdentitySubset, IDebuggingSettings, ILoggerSettingsSubset2, ILoggerFolderSettingsSubset,
        IKsnStateChangeNotifier, IProcessCrashStatisticsSender, IEventIdResolverProvider, IProcessCrashHandler, IProcessFailureEventSaver, IResourceProviderFactory, IBasesStatus,
        ITimeoutingExecuter, IReadWriteGuard, IGuard, ICrashDumpCreator, ISpecificComponentFailureStatisticsSender, IProductSpecificKscEventsNotifier<KscEventSettingsFactoryBase>
    {
        /// <summary>
        /// Path.GetFullPath makes the folder absolute once, against the current directory, so later
        /// Path.Combine results do not shift if the working directory changes; a null or empty
        /// argument throws here.
        /// </summary>
        public ExampleHost(string dataFolderPath)
        {
            DataFolderPath = Path.GetFullPath(dataFolderPath);
        }

        public string DataFolderPath { get; }
        /// <summary>
        /// A fresh Guid is generated for each host instance, so every run of the process reports a
        /// different installation identifier.
        /// </summary>
        public Guid InstallationIdentifier { get; } = Guid.NewGuid();
        public bool CreateCrashDumpOnUnhandledExceptions { get; set; } = true;
        public bool IsSafeScanModeEnabled { get; set; }
        /// <summary>
        /// Starts empty, so no component gets maximum logging until a caller adds its identifier to
        /// the collection.
        /// </summary>
        public ICollection<string> MaximumLoggingEnabledComponents { get; } = new List<string>();
        /// <summary>
        /// Yields a relative path with the %InstallationPath% segment followed by Logs, joined with
        /// the platform separator; nothing in this class expands the placeholder.
        /// </summary>
        public string LogsFolderPath { get; set; } = Path.Combine("%InstallationPath%", "Logs");

        /// <summary>
        /// Serves every settings subset from the host itself: for example,
        /// typeof(ILoggerSettingsSubset2) returns this instance because the host implements it,
        /// while any type the host does not implement returns null instead of throwing.
        /// </summary>
        public object LoadSubset(Type subsetType)
        {
            return subsetType.IsInstanceOfType(this) ? this : null;
        }

        /// <summary>
        /// The culture argument is not consulted, so every call, for any culture, returns a new
        /// ResourceProvider.
        /// </summary>
        public IResourceProvider CreateResourceProvider(CultureInfo culture)
        {
            return new ResourceProvider();
        }
    }

    // The service process's common container, as the product's service processes subclass it.
    public sealed class ExampleServiceContainer : CommonOutprocServiceContainer
    {
        /// <summary>
        /// The base receives the host directly and again through several lambdas, so all of those
        /// dependencies resolve to one ExampleHost. The memory policy lambda ignores its argument
        /// and returns the default policy. The last lambda ignores the statistics sender and
        /// failure event saver and returns the host.
        /// </summary>
        public ExampleServiceContainer(ILiteContainerContentManager container, IEagerObjectsInitializer eagerObjectsInitializer, ExampleHost host, Func<IWcfServiceEndpointDescriber> hostServiceEndpointDescriber)
            : base(container, eagerObjectsInitializer, host, hostServiceEndpointDescriber, new[] { typeof(IProductFolders) }, () => host, "Example", "example",
                _ => MemoryUsageLimitationPolicyFactory.GetDefaultPolicy(), (statisticsSender, failureEventSaver) => host, false)
        {
            // Kept as the concrete type so that CreateProcessFailureEventSaver here and
            // ExampleLicensingContainer.CreateBasesStatus can return this same host instance.
            Host = host;
        }

        public ExampleHost Host { get; }

        protected override string GetObjectStoreFolder()
        {
            // The folder name is resolved by the container's data path resolver, so the object
            // store sits under whatever root that resolver maps relative names onto.
            return DataPathResolver().Resolve("objectstore");
        }

        protected override IComponentLogger CreateNormalLoggerForLoggingInterceptor(string loggingComponentId)
        {
            // The logging interceptor gets an ordinary component logger for the given identifier,
            // built by the base's CreateComponentLogger.
            return CreateComponentLogger(loggingComponentId);
        }

        protected override string GetUnhandledExceptionText()
        {
            return "Unhandled exception in the example service";
        }

        protected override ITraceListener GetEventLogTraceListener()
        {
            return new NothingDoingTraceListener();
        }

        protected override IProcessFailureEventSaver CreateProcessFailureEventSaver()
        {
            // Failure events go to the host passed to the constructor, which is the same instance
            // the base already got through its failure-saver lambda.
            return Host;
        }
    }

    // The service side over one root container: the host publishes its services at the endpoint of this process, then the common container is built over it.
    public sealed class ExampleServiceSide
    {
        /// <summary>
        /// The order here matters. The host, root and eager initializer must exist before
        /// PublishServices uses them. Endpoint is assigned before Common is built, so the endpoint
        /// lambda returns the describer even if the base constructor invokes it immediately.
        /// </summary>
        public ExampleServiceSide(string dataFolderPath)
        {
            Host = new ExampleHost(dataFolderPath);
            Root = new LiteContainer();
            EagerObjectsInitializer = new EagerObjectsInitializer();
            // The describer is derived from the current process with NetLocalSystemAndAdmins pipe
            // security; Program builds a second describer for the same process with Local
            // security.
            Endpoint = new ServiceProviderFromProcess().CreateEndpointDescriberForProcess(Process.GetCurrentProcess(), WcfServicePipeSecurityType.NetLocalSystemAndAdmins);
            // Publishes the host under three service interfaces. The list is built by a lambda,
            // the AspectApplier gets an empty interceptor factory array, and the logger factory
            // yields an EmptyComponentLogger.
            Root.PublishServices(
                () => new[]
                {
                    PublishedService.CreatePublishedService<ISettingsService>(Host, true),
                    PublishedService.CreatePublishedService<IKsnStateChangeNotifier>(Host, true),
                    PublishedService.CreatePublishedService<IProcessCrashStatisticsSender>(Host, true)
                },
                EagerObjectsInitializer, () => new AspectApplier(new Func<object, IMethodInterceptor>[0]), () => new EmptyComponentLogger());
            Common = new ExampleServiceContainer(Root, EagerObjectsInitializer, Host, () => Endpoint);
        }

        public ExampleHost Host { get; }
        public LiteContainer Root { get; }
        public EagerObjectsInitializer EagerObjectsInitializer { get; }
        public IWcfServiceEndpointDescriber Endpoint { get; }
        public ExampleServiceContainer Common { get; }
        /// <summary>
        /// This single instance is shared by the updater, antivirus, anti-spam and KSN containers,
        /// and by every KsnPathProvider that CreateKsnPathProvider makes.
        /// </summary>
        public KsnProductInfo KsnProductInfo { get; } = new KsnProductInfo("Example");

        public ExampleLicensingContainer CreateLicensing(Func<IConfigurationManager, ProxySettings> proxySettingsGetter)
        {
            return new ExampleLicensingContainer(Root, EagerObjectsInitializer, Common, proxySettingsGetter);
        }

        /// <summary>
        /// The licensing provider comes from the caller's factory rather than from this side, so
        /// the consumer can be pointed at the provider served through the endpoint, as Program
        /// does.
        /// </summary>
        public LicensingConsumptionContainer CreateLicensingConsumption(Func<ILicensingProvider> nonCachingLicensingProvider)
        {
            return new LicensingConsumptionContainer(Root, nonCachingLicensingProvider, Common.DelayedJobExecuter, () => null, new[] { typeof(ILoggerSettingsSubset2) },
                Common.ConfigurationManager, () => Common.Logging.CreateComponentLogger<LicensingEventType>("LicensingConsumer"), Common.JobExecuter, EagerObjectsInitializer);
        }

        public UpdaterContainer CreateUpdater(ProductSpecificUpdaterConfiguration updaterConfiguration)
        {
            // The KSN and cache folders are passed as lambdas returning relative paths, and the
            // pqueue folder as a plain relative string; the permission checker is built with false
            // here, whereas CreateKsn builds it with true.
            return new UpdaterContainer(Root, EagerObjectsInitializer, Common, () => updaterConfiguration, KsnProductInfo, ProductVersion, () => "bases\\ksn\\", () => "bases\\cache\\",
                "bases\\updater\\pqueue\\", () => new KsnStatisticsPermissionCheckerStub(false), CreateKsnPathProvider, () => Host);
        }

        public AntivirusScannerContainer CreateAntivirusScanner(string productVersionForKsn, Func<IProductAntivirusScanner, IProductAntivirusScanner> wrapScanner)
        {
            return new AntivirusScannerContainer(Root, Common, Common.ComponentLogger, KsnProductInfo, productVersionForKsn, wrapScanner, "Antivirus", EagerObjectsInitializer,
                () => new KsnStatisticsPermissionCheckerStub(false), CreateKsnPathProvider, () => Host);
        }

        public ExampleKasContainer CreateAntispam()
        {
            return new ExampleKasContainer(Root, EagerObjectsInitializer, Common, KsnProductInfo, () => new KsnStatisticsPermissionCheckerStub(false), CreateKsnPathProvider, () => Host);
        }

        public KsnContainer CreateKsn()
        {
            // Unlike the other factories, this one resolves KSN paths itself. The two KSN folders
            // go through the common data path resolver when each lambda is invoked. The pqueue
            // folder is combined immediately under DataFolderPath; for example, a data folder of
            // C:\data gives C:\data\bases\ksn\pqueue.
            return new KsnContainer(Root, Common, KsnProductInfo, ProductVersion, () => new KsnStatisticsPermissionCheckerStub(true), () => Common.DataPathResolver().Resolve("bases\\ksn\\"),
                () => Common.DataPathResolver().Resolve("bases\\ksn\\cache\\"), Path.Combine(Host.DataFolderPath, "bases", "ksn", "pqueue"), CreateKsnPathProvider);
        }

        public CommonOutprocServiceFacadeContainer CreateFacade(string componentName, string serviceExecutableName, CommonOutprocServiceFacadeSettings settings, Func<MemoryUsageLimitationPolicy> memoryUsageLimitationPolicy, string basesRelativePath = "")
        {
            // basesRelativePath.Length > 0 sets the flag after the second componentName, so
            // "bases\\av\\bases\\" gives true and the default empty string gives false. A null
            // path would throw before the container is built, and every host lambda returns the
            // same ExampleHost.
            return new CommonOutprocServiceFacadeContainer(Root, EagerObjectsInitializer, Common.JobExecuter, Common.DelayedJobExecuter, Common.CurrentTimeProvider, () => Host,
                Common.ConfigurationManager, () => Common.Logging.CreateComponentLogger<ScannerFallbackModeEvents>(componentName),
                () => Common.Logging.CreateComponentLogger<ProcessServiceInstanceControllerEvents>(componentName), () => Common.Logging.CreateComponentLogger<ProcessLifeCycleEvents>(componentName),
                () => Host, () => Host, () => Host, Common.Logging.LoggingAspectApplier, componentName, serviceExecutableName, settings, memoryUsageLimitationPolicy,
                Common.SupportInformationLogger, () => default(OutprocTimeoutBehaviour), () => Host, Common.Infrastructure.ResourceProvider, componentName, basesRelativePath.Length > 0, false,
                () => Host, () => Host, () => Host, basesRelativePath);
        }

        /// <summary>
        /// The same version string is passed to both the updater and KSN containers.
        /// </summary>
        private const string ProductVersion = "1.0.0.0";

        /// <summary>
        /// Passed as a method group to the updater, antivirus, anti-spam and KSN factories, so each
        /// KSN path provider pairs the path it is given with the shared KsnProductInfo.
        /// </summary>
        private KsnPathProvider CreateKsnPathProvider(string ksnDataPath)
        {
            return new KsnPathProvider(ksnDataPath, KsnProductInfo);
        }
    }

    /// <summary>
    /// A licensing container that takes its configuration manager from the common container and
    /// reports bases status through the host.
    /// </summary>
    public sealed class ExampleLicensingContainer : LicensingCommonOutprocContainer
    {
        public ExampleLicensingContainer(ILiteContainerContentManager container, IEagerObjectsInitializer eagerObjectsInitializer, ExampleServiceContainer commonOutprocContainer,
            Func<IConfigurationManager, ProxySettings> proxySettingsGetter)
            : base(container, eagerObjectsInitializer, commonOutprocContainer, "Licensing", WellKnownAppInfoId.Default, proxySettingsGetter)
        {
        }

        protected override Func<IConfigurationManager> ConfigurationManager
        {
            // Forwards the common container's configuration manager factory, so licensing reads
            // the same configuration as the rest of the service.
            get { return CommonOutprocContainer.ConfigurationManager; }
        }

        protected override IBasesStatus CreateBasesStatus()
        {
            // The cast holds as long as CommonOutprocContainer returns the ExampleServiceContainer
            // given to the constructor; the returned host implements IBasesStatus.
            return ((ExampleServiceContainer)CommonOutprocContainer).Host;
        }
    }

    /// <summary>
    /// Passes every constructor argument unchanged to KasCommonContainer.
    /// </summary>
    public sealed class ExampleKasContainer : KasCommonContainer
    {
        public ExampleKasContainer(ILiteContainerContentManager container, IEagerObjectsInitializer eagerObjectsInitializer, CommonOutprocServiceContainer commonContainer, KsnProductInfo ksnProductInfo,
            Func<IKsnStatisticsPermissionChecker> ksnStatisticsPermissionChecker, Func<string, KsnPathProvider> ksnPathProviderCreator, Func<IKsnStateChangeNotifier> ksnStateChangeNotifier)
            : base(container, eagerObjectsInitializer, commonContainer, ksnProductInfo, ksnStatisticsPermissionChecker, ksnPathProviderCreator, ksnStateChangeNotifier)
        {
        }
    }
}
