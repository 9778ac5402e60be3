/*
 * Builds the out-of-process antivirus scanning service by registering its parts as singletons in a
 * lite container and then publishing the resulting scanner. Construction runs in a fixed order:
 * object cache, persistent-queue folders, infrastructure config, tracer, infrastructure, exclusion
 * checker, logging switcher, scanner core, and finally the product scanner. Most parts are lambdas
 * that read this class's fields or other registrations only when they run. They therefore depend
 * on those fields being assigned by the time the singleton is first resolved. The product scanner
 * runs a test scan on creation and is then wrapped twice before it is published.
 */
using System;
using System.Linq.Expressions;
using Enterprise.AI.Interfaces;
using Enterprise.AmPDK.Interfaces;
using Enterprise.AmPDK.Interop;
using Enterprise.Common;
using Enterprise.Common.EkaCache;
using Enterprise.Common.EkaEnviroments;
using Enterprise.Common.EkaTracer;
using Enterprise.Common.Interop.Interfaces;
using Enterprise.Common.Ksn;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.LiteContainer.EagerInitialization;
using Enterprise.Common.Logging;
using Enterprise.Common.Services.Wcf;
using Enterprise.Common.ServiceInfrastructure;
using Enterprise.Common.Utilities;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Logging;
using Enterprise.Configuration.Subsets.Miscellaneous;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Eka.Interfaces;
using Enterprise.Logging.ComponentLogging;
using Enterprise.Scanning.Antivirus;

namespace Enterprise.Containers.Antivirus
{
    /// <summary>
    /// Container for the antivirus service process; its registrations draw shared services from the
    /// common out-of-process container.
    /// </summary>
    public class AntivirusScannerContainer : OutprocServiceLiteContainerBase<CommonOutprocServiceContainer>
    {
        public Func<AntivirusInfrastructure> InfrastructureFacade { get; }

        private readonly Func<string, KsnPathProvider> _ksnPathProviderCreator;
        private readonly Func<string> _basesFolder;
        private readonly Func<IKsnStatisticsPermissionChecker> _ksnStatisticsPermissionChecker;
        private readonly Func<TimeSpan> _additionalScanForceTimeout;
        private readonly Func<AntivirusExclusionChecker> _antivirusExclusionChecker;
        private readonly Func<EkaLoggingSwitcher> _antivirusLoggingSwitcher;
        private readonly Func<IProductAntivirusScanner> _antivirusScanner;
        private readonly Func<int> _maximumHangThreadsCount;
        private readonly KsnProductInfo _ksnProductInfo;
        private readonly string _productVersionForKsn;
        private readonly Func<TempFoldersManager> _persistentQueueFoldersManager;
        private readonly Func<IEkaTracer> _ekaTracerAdapter;

        /// <summary>
        /// Convenience overload that publishes the product scanner unwrapped, using the identity
        /// function scanner =&gt; scanner. It also builds each KsnPathProvider from the given data
        /// path and ksnProductInfo.
        /// </summary>
        public AntivirusScannerContainer(ILiteContainerContentManager container, CommonOutprocServiceContainer commonOutprocContainer, Func<IComponentLogger> logger, KsnProductInfo ksnProductInfo, string productVersionForKsn, string loggingComponentId, IEagerObjectsInitializer eagerObjectsInitializer, Func<IKsnStatisticsPermissionChecker> ksnStatisticsPermissionChecker, Func<IKsnStateChangeNotifier> ksnStateChangeNotifier)
            : this(container, commonOutprocContainer, logger, ksnProductInfo, productVersionForKsn, scanner => scanner, loggingComponentId, eagerObjectsInitializer, ksnStatisticsPermissionChecker, ksnDataPath => new KsnPathProvider(ksnDataPath, ksnProductInfo), ksnStateChangeNotifier)
        {
        }

        public AntivirusScannerContainer(ILiteContainerContentManager container, CommonOutprocServiceContainer commonOutprocContainer, Func<IComponentLogger> logger, KsnProductInfo ksnProductInfo, string productVersionForKsn, Func<IProductAntivirusScanner, IProductAntivirusScanner> wrapScanner, string loggingComponentId, IEagerObjectsInitializer eagerObjectsInitializer, Func<IKsnStatisticsPermissionChecker> ksnStatisticsPermissionChecker, Func<string, KsnPathProvider> ksnPathProviderCreator, Func<IKsnStateChangeNotifier> ksnStateChangeNotifier)
            : base(container, eagerObjectsInitializer, commonOutprocContainer)
        {
            // Kept for CreateAntivirusEnvironment, which calls it with the bases folder when the
            // infrastructure is first built.
            _ksnPathProviderCreator = ksnPathProviderCreator;
            _ksnStatisticsPermissionChecker = ksnStatisticsPermissionChecker;

            var objectsCache = RegisterSingleton<IObjectsCache>(() => new ObjectsCache(CommonOutprocContainer.DelayedJobExecuter(), CommonOutprocContainer.CurrentTimeProvider(), CommonOutprocContainer.ComponentLogger(), 314572800, 10000));

            _ksnProductInfo = ksnProductInfo;
            // Checked at construction time, so an empty version fails immediately instead of
            // failing when KSN parts are later resolved.
            _productVersionForKsn = Guard.GetNotEmpty(productVersionForKsn, nameof(productVersionForKsn));
            // The TempFolderPath of this manager is the last argument of the environment in
            // CreateAntivirusEnvironment.
            _persistentQueueFoldersManager = RegisterSingleton(() => new TempFoldersManager(CommonOutprocContainer.DataPathResolver().Resolve("bases\\av\\pqueue\\"), CommonOutprocContainer.ComponentLogger(), CommonOutprocContainer.DelayedJobExecuter()));

            // This is called before _basesFolder is assigned below. It works because the
            // registered lambdas read that field only when they are invoked.
            var infrastructureConfigHolder = RegisterInfrastructureConfigHolder();

            // Errors and verbose traces are mapped into the component logger, and one adjustment
            // record built from the resource provider rewrites the KSN server message.
            _ekaTracerAdapter = RegisterSingleton(() => new TraceMessagesAdjustmentEkaTracerAdapter(new EkaTracerAdapter(CommonOutprocContainer.ComponentLogger(), EkaTraceLevelMappings.ToErrorsAndVerbose), new[] { CommonTraceMessageAdjustmentRecords.GetKsnServerUnableMessage(commonOutprocContainer.Infrastructure.ResourceProvider()) }));
            // Creating the infrastructure pulls in the tracer, config holder, environment, cache,
            // KSN notifier and permission checker in a single call.
            InfrastructureFacade = RegisterSingleton(() => CreateAntivirusInfrastructure(CommonOutprocContainer, logger, infrastructureConfigHolder, objectsCache, ksnStateChangeNotifier));
            _antivirusExclusionChecker = RegisterSingleton(() => new AntivirusExclusionChecker(logger()));
            // The switcher's LoggerSettings property is persisted. Building the switcher forces
            // InfrastructureFacade to be resolved first.
            _antivirusLoggingSwitcher = RegisterSingletonWithPersistenceManager(() => _antivirusLoggingSwitcher,
                () => new EkaLoggingSwitcher(InfrastructureFacade(), loggingComponentId, new ConfigurableComponentMaximumTraceLevelProvider(EkaTraceLevel.AI_COMMON)),
                (configurer, switcher) => configurer.AddPersistedProperty(() => switcher.LoggerSettings, false));

            // The scanner core depends on the infrastructure, the exclusion checker and the
            // tracer, so resolving it builds the whole native stack.
            var antivirusScannerCore = RegisterSingleton<IAntivirusScanner>(() => new ScannerFacade(InfrastructureFacade(), _antivirusExclusionChecker(), _antivirusExclusionChecker(), _ekaTracerAdapter()));

            // The default of one minute applies unless an override is registered through the field
            // accessor.
            _additionalScanForceTimeout = RegisterOverridableSingleton<TimeSpan>(() => _additionalScanForceTimeout, () => TimeSpan.FromMinutes(1));
            _maximumHangThreadsCount = RegisterOverridableSingleton(() => _maximumHangThreadsCount, () => 50);

            _basesFolder = RegisterSingleton(() => CommonOutprocContainer.DataPathResolver().Resolve("bases\\av\\bases\\"));
            // The product scanner is built from the lazily resolved core. The core is only created
            // when this singleton runs.
            var productAntivirusScanner = RegisterSingleton<IProductAntivirusScanner>(() => CreateProductAntivirusScanner(antivirusScannerCore));
            // The wrapper receives the finished product scanner. With the short constructor this
            // is the identity function, so the published object is the product scanner itself.
            _antivirusScanner = RegisterSingleton(() => wrapScanner(productAntivirusScanner()));

            // The published service is resolved through _antivirusScanner, which triggers the
            // entire chain above when the service is first instantiated.
            container.PublishServices(
                () => new[] { PublishedService.CreatePublishedService(_antivirusScanner(), true, true) },
                eagerObjectsInitializer,
                CommonOutprocContainer.Logging.LoggingAspectApplier, CommonOutprocContainer.ComponentLogger);

            // Eager initialization of the logging switcher also constructs InfrastructureFacade,
            // because the switcher's factory calls it.
            eagerObjectsInitializer.Add(() => _antivirusLoggingSwitcher());
        }

        protected virtual IEkaEnvironment CreateAntivirusEnvironment()
        {
            // Paths under bases\av are resolved against the data path, while module folders come
            // from the installation path. The KSN provider is created from the bases folder.
            return new AntivirusEnvironment(CommonOutprocContainer.ConfigurationManager().Load<IInstallationIdentitySubset>().InstallationIdentifier,
                _ksnPathProviderCreator(_basesFolder()), CommonOutprocContainer.DataPathResolver().Resolve("bases\\av\\bases\\"), CommonOutprocContainer.DataPathResolver().Resolve("bases\\av\\share\\"),
                GetProductFolder(CommonOutprocContainer.InstallationPathResolver()), CommonOutprocContainer.DataPathResolver().Resolve("bases\\av\\tmp\\"), _ksnProductInfo, _productVersionForKsn,
                new FormatRecognizerEnvironment(GetProductFolder(CommonOutprocContainer.InstallationPathResolver())), _persistentQueueFoldersManager().TempFolderPath);
        }

        private AntivirusInfrastructure CreateAntivirusInfrastructure(ICommonOutprocContainer commonOutprocServiceContainer, Func<IComponentLogger> logger, Func<InfrastructureConfigHolder> infrastructureConfigHolder, Func<IObjectsCache> objectsCache, Func<IKsnStateChangeNotifier> ksnStateChangeNotifier)
        {
            // The environment is wrapped in a logging decorator, and the KSN handler is named
            // after this container type.
            var infrastructure = new AntivirusInfrastructure(
                _ekaTracerAdapter(),
                infrastructureConfigHolder().InfrastructureConfig,
                new EkaEnvironmentLoggingDecorator(CommonOutprocContainer.ComponentLogger(), CreateAntivirusEnvironment()),
                objectsCache(),
                new InteropLoggerAdapterForComponentLogger(logger()), new KsnStateChangeHandler(nameof(AntivirusScannerContainer), ksnStateChangeNotifier()),
                _ksnStatisticsPermissionChecker());
            // Safe scan mode is read from the debugging settings once, when the infrastructure is
            // created. It is applied after construction.
            var debuggingSettings = commonOutprocServiceContainer.ConfigurationManager().Load<IDebuggingSettings>();
            infrastructure.SetSafeScanMode(debuggingSettings.IsSafeScanModeEnabled);

            return infrastructure;
        }

        private Func<InfrastructureConfigHolder> RegisterInfrastructureConfigHolder()
        {
            Func<string> productFolder = () => GetProductFolder(CommonOutprocContainer.InstallationPathResolver());

            // The cache folder sits beside the bases folder. For a data path D, the combined path
            // is D\bases\av\bases\..\cache, which names D\bases\av\cache.
            var cacheDirectoryManager = RegisterSingleton(() => new TempFoldersManager(System.IO.Path.Combine(_basesFolder(), @"..\cache"), CommonOutprocContainer.ComponentLogger(), CommonOutprocContainer.DelayedJobExecuter()));
            // The config points at two .kvdb files and the listed .esm modules, all inside the
            // product installation folder.
            return RegisterSingleton(() => new InfrastructureConfigHolder(productFolder(),
                System.IO.Path.Combine(productFolder(), "antivirus_services_config.kvdb"),
                System.IO.Path.Combine(productFolder(), "antivirus_storage.kvdb"),
                new[] { "app_core.esm", "instrumental.esm", "am_facade.esm", "ksn.esm", "updater.esm", "crypto_pdk.esm" },
                true)
            {
                // Folder properties are set on the config object created by the holder's
                // constructor. Modules load from the product folder and bases from the resolved
                // bases folder.
                InfrastructureConfig = { PragueModulesFolder = productFolder(), BasesFolder = _basesFolder(), ModuleCacheFolder = cacheDirectoryManager().TempFolderPath }
            });
        }

        private static string GetProductFolder(IPathResolver installPathResolver)
        {
            return installPathResolver.GetInitialPath();
        }

        private IProductAntivirusScanner CreateProductAntivirusScanner(Func<IAntivirusScanner> antivirusScanner)
        {
            var objectStore = CommonOutprocContainer.ObjectStore;
            // The exclusion checker is the same singleton that the scanner core received.
            var realScanner = new ProductAntivirusScanner(antivirusScanner(), objectStore(), _antivirusExclusionChecker(), CommonOutprocContainer.Logging.MemoryLogFlusher());

            // The status provider checks the undecorated scanner directly, not the decorator that
            // gets returned.
            var productAntivirusScannerStatusProvider = new AntivirusScannerStatusProvider(realScanner, objectStore(), CommonOutprocContainer.SupportInformationLogger());
            // The scanner is returned only when CheckEngineIsInNormalMode reports true. The given
            // message describes a failed startup test scan.
            Guard.CheckTrue(productAntivirusScannerStatusProvider.CheckEngineIsInNormalMode(), "Test scanning failed at AV scanner start");

            // Callers receive the decorator, never realScanner itself.
            return new TestableProductAntivirusScannerDecorator(realScanner);
        }
    }
}
