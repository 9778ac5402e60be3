/*
 * Wires the updater's object graph into a lite container and exposes two of its services over WCF.
 * The constructor registers each piece through RegisterSingleton and keeps the returned Func
 * accessors, so later registrations get their dependencies by calling earlier accessors inside
 * their own lambdas. Paths from the installation and data path resolvers feed the config holder
 * and the environment. Those feed UpdaterInfrastructure, which feeds the interop UpdaterFacade,
 * which UpdaterFacadeProvider wraps for BasesInformationService and UpdateService. Only the
 * decorated update service and the bases information service are published, and
 * UpdaterInfrastructure is also exposed as a property.
 */
using System;
using Enterprise.AI.Interfaces;
using Enterprise.Common.EkaEnviroments;
using Enterprise.Common;
using Enterprise.Common.EkaTracer;
using Enterprise.Common.Helpers;
using Enterprise.Common.Ksn;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.LiteContainer.EagerInitialization;
using Enterprise.Common.Logging;
using Enterprise.Common.ServiceInfrastructure;
using Enterprise.Common.Services.Wcf;
using Enterprise.Common.Threading;
using Enterprise.Common.Utilities;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Eka.Interfaces;
using Enterprise.UpdaterFacade;
using Enterprise.UpdaterFacade.UpdaterServices;
using Enterprise.UpdaterPDK.AI.Interop;
using System.IO;
using Enterprise.Configuration;

namespace Enterprise.Containers.Updater
{
    /// <summary>
    /// Provides dependency injection registration access for <see cref="Enterprise.Updater">updater</see> container.
    /// </summary>
    /// <summary>
    /// <para>Имя компонента или класса: </para>
    /// <para>Контейнер обновлений.</para>
    /// </summary>
    /// <summary>
    /// <para>Предназначение компонента или класса: </para>
    /// <para>Основной класс регистрации в контейнере обновлений.</para>
    /// </summary>
    /// <summary>
    /// <para>Особенности применения компонента или класса: </para>
    /// <para>Используется для регистрации основных компонентов контейнера обновлений.</para>
    /// </summary>
    public class UpdaterContainer
        : OutprocServiceLiteContainerBase<CommonOutprocServiceContainer>
    {
        /// <summary>
        /// KSN product identity, passed unchanged to the UpdaterEnvironment built by
        /// CreateKsnEnvironment.
        /// </summary>
        private readonly KsnProductInfo _ksnProductInfo;
        /// <summary>
        /// Product version, passed unchanged to the UpdaterEnvironment built by
        /// CreateKsnEnvironment.
        /// </summary>
        private readonly string _productVersion;
        /// <summary>
        /// Turns the KSN configuration folder into the path provider handed to the environment; it
        /// is invoked once per CreateKsnEnvironment call.
        /// </summary>
        private readonly Func<string, KsnPathProvider> _ksnPathProviderCreator;
        /// <summary>
        /// Kept as a field rather than a local because CreateKsnEnvironment runs outside the
        /// constructor body and needs this accessor.
        /// </summary>
        private readonly Func<string> _ksnConfigurationFolder;
        /// <summary>
        /// Accessor for the persistent queue folder, read by GetKsnPersistentQueueDirectory when
        /// the environment is created.
        /// </summary>
        private readonly Func<string> _ksnPersistentQueueFolder;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdaterContainer"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="eagerObjectsInitializer">The eager objects initializer.</param>
        /// <param name="commonOutprocContainer">The common outproc container.</param>
        /// <param name="updaterConfiguration">Updater configuration</param>
        /// <param name="ksnProductInfo">KSN product identity information.</param>
        /// <param name="getRelativeToDataKsnConfigurationFolder">The get relative to data ksn configuration folder.</param>
        /// <param name="getRelativeToDataModuleCacheFolder">The get relative to data module cache folder.</param>
        /// <param name="relativeToDataPersistentQueueFolder">The relative to data persistent queue folder.</param>
        /// <param name="ksnStatisticsPermissionChecker">The KSN statistics permission checker.</param>
        /// <param name="ksnPathProviderCreator">Creator of KSN path provider.</param>
        /// <param name="ksnStateChangeNotifier">The ksn state change notifier.</param>
        /// <param name="productVersion">Версия продукта.</param>
        public UpdaterContainer(
            ILiteContainerContentManager container,
            IEagerObjectsInitializer eagerObjectsInitializer,
            CommonOutprocServiceContainer commonOutprocContainer,
            Func<UpdaterFacade.ProductSpecificUpdaterConfiguration> updaterConfiguration,
            KsnProductInfo ksnProductInfo,
            string productVersion,
            Func<string> getRelativeToDataKsnConfigurationFolder,
            Func<string> getRelativeToDataModuleCacheFolder,
            string relativeToDataPersistentQueueFolder,
            Func<IKsnStatisticsPermissionChecker> ksnStatisticsPermissionChecker,
            Func<string, KsnPathProvider> ksnPathProviderCreator,
            Func<IKsnStateChangeNotifier> ksnStateChangeNotifier)
            : base(container, eagerObjectsInitializer, commonOutprocContainer)
        {
            // These are stored before any registration so that CreateKsnEnvironment finds them set
            // whenever the environment factory runs.
            _ksnProductInfo = ksnProductInfo;
            _productVersion = productVersion;
            _ksnPathProviderCreator = ksnPathProviderCreator;

            // Installation root from the shared outproc container; only the config holder below
            // consumes it.
            var installationPath = RegisterSingleton(
                () => CommonOutprocContainer.InstallationPathResolver().GetInitialPath());

            // Must be assigned before the environment registration, since CreateKsnEnvironment
            // reads this field; the caller's delegate for the relative folder is called only when
            // this lambda runs.
            _ksnConfigurationFolder = RegisterSingleton(
                    () => CommonOutprocContainer.DataPathResolver().Resolve(getRelativeToDataKsnConfigurationFolder()));

            // Same as the KSN configuration folder, but the relative path is given as a plain
            // string rather than a delegate.
            _ksnPersistentQueueFolder = RegisterSingleton(
                    () => CommonOutprocContainer.DataPathResolver().Resolve(relativeToDataPersistentQueueFolder));

            // Passes the virtual CreateKsnEnvironment as the factory, so a derived container can
            // substitute its own IUpdaterEnvironment, and the consumers below (the logging
            // decorator and the interop facade) receive that one.
            var environment = RegisterSingleton<IUpdaterEnvironment>(CreateKsnEnvironment);

            // Wraps the environment with the component logger. UpdaterInfrastructure gets this
            // decorated instance, while the interop UpdaterFacade gets the undecorated one from
            // the environment accessor.
            var environmentLoggingDecorator = RegisterSingleton(
                () => new EkaEnvironmentLoggingDecorator(
                    CommonOutprocContainer.ComponentLogger(),
                    environment()));

            // Data-relative kvdb folder, handed to the config holder together with the
            // installation, KSN configuration and module cache paths.
            var kvdbDataFolderPath = RegisterSingleton(
                () => CommonOutprocContainer.DataPathResolver().Resolve(@"kvdb"));

            // Builds a modifiable config holder from four resolved paths; only its
            // InfrastructureConfig is used, by UpdaterInfrastructure.
            var configHolder = RegisterSingleton(
                () => UpdaterInfrastructureConfigHolderFactory.CreateModifiable(
                        installationPath(),
                        kvdbDataFolderPath(),
                        _ksnConfigurationFolder(),
                        CommonOutprocContainer.DataPathResolver().Resolve(
                            getRelativeToDataModuleCacheFolder())));

            // Builds the infrastructure with a tracer chain: the component logger wrapped by
            // EkaTracerAdapter, then by TraceMessagesAdjustmentEkaTracerAdapter carrying records
            // that each pair a trace message text with an EkaTraceLevel. The KSN state change
            // handler is created with the fixed name "UpdaterContainer" and the notifier from the
            // caller's delegate.
            UpdaterInfrastructure = RegisterSingleton(
                () => new UpdaterInfrastructure(
                    new TraceMessagesAdjustmentEkaTracerAdapter(
                        new EkaTracerAdapter(
                            CommonOutprocContainer.ComponentLogger()),
                        new TraceMessageAdjustmentRecord(
                            "esm\tGetClassFactory for clsid {202bb773}",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "esm\tFailed to create event locator",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "IPersistentStorage is not available",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "Failed to construct object; result = 80000001",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "IOperationContextManager is not available",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "esm\tFailed autostarting: {809365c1}",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "ITokenProvider not available",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "IFileTransferBridgeFactory not available",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "eka::CreateIOFromFile failed. Result: 80010102",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "CreateXmlStorageFromFile. Result: 8000004b",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "Failed to construct object; result = 8000004b",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "IUpdatePolicy not available",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "dnsclnt\tKlDnsInfo::HarvestInfo return 11001",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "dnsclnt\tKlDnsInfo::Resolve return 11001",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "IHostResolver::ResolveHost failed: 0x8000004b",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "Failed to subscribe to updater::IUpdateEvents",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "UpdqSenderImpl",
                            EkaTraceLevel.Warning),
                        new TraceMessageAdjustmentRecord(
                            "UpdqSenderImpl",
                            EkaTraceLevel.Fatal)),
                    configHolder().InfrastructureConfig,
                    environmentLoggingDecorator(),
                    new KsnStateChangeHandler("UpdaterContainer", ksnStateChangeNotifier()),
                    ksnStatisticsPermissionChecker()));

            // One accessor feeds both the interop facade and UpdateService, so both receive the
            // report builder it returns.
            var updateProgressObserver = RegisterSingleton(() => new UpdateReportBuilder());

            // Fully qualified because a bare UpdaterFacade would bind to the
            // Enterprise.UpdaterFacade namespace imported above, as the constructor's
            // ProductSpecificUpdaterConfiguration parameter shows.
            var updaterFacade = RegisterSingleton(
                () => new UpdaterPDK.AI.Interop.UpdaterFacade(
                    UpdaterInfrastructure(),
                    environment(),
                    updateProgressObserver()));

            // The same guard accessor goes to BasesInformationService and UpdateService, so both
            // hold the instance this accessor returns.
            var updaterGuard = RegisterSingleton<IConcurrenceGuard>(() => new ConcurrenceGuard());

            // Base folder for updater temp folders, resolved under the data directory.
            var updaterTempBasePath = RegisterSingleton(
                () => CommonOutprocContainer.DataPathResolver().Resolve(@"temp\updater"));

            // Manages temp folders below that base using the delayed job executer; only its
            // TempFolderPath is consumed, by UpdaterFacadeProvider.
            var updaterTempFoldersManager = RegisterSingleton(
                () => new TempFoldersManager(
                    updaterTempBasePath(),
                    CommonOutprocContainer.ComponentLogger(),
                    CommonOutprocContainer.DelayedJobExecuter()));

            // Combines the interop facade, the product-specific configuration from the caller's
            // delegate, the temp folder path, and the installation identifier loaded from
            // configuration when the provider is created.
            var updaterFacadeFactory = RegisterSingleton(
                () => new UpdaterFacadeProvider(
                    updaterFacade(),
                    updaterConfiguration(),
                    updaterTempFoldersManager().TempFolderPath,
                    GetInstallationIdentifier()));

            // Exposed to clients through PublishServices below, and uses the current time provider
            // from the outproc container.
            var basesInformationService = RegisterSingleton<IBasesInformationService>(
                () => new BasesInformationService(
                    updaterFacadeFactory(),
                    updaterGuard(),
                    CommonOutprocContainer.CurrentTimeProvider()));

            // Registered but not published directly; clients reach it only through the decorator
            // registered next.
            var updateService = RegisterSingleton<IUpdateService>(
                () => new UpdateService(
                    updaterFacadeFactory(),
                    CommonOutprocContainer.SupportInformationLogger(),
                    updaterGuard(),
                    updateProgressObserver()));

            // Decorator registered under the same IUpdateService interface; PublishServices
            // exposes this instance, not the inner one.
            var testableUpdateService = RegisterSingleton<IUpdateService>(
                () => new TestableUpdaterServiceDecorator(updateService()));

            // Publishes both services for local and non-local clients over WCF pipes with local
            // security, applying the logging aspect and logging at Debug severity. Invoking the
            // array lambda calls the two service accessors, which in turn call every accessor
            // those services depend on.
            container.PublishServices(
                () => new[]
                    {
                        PublishedService.CreatePublishedService(
                            testableUpdateService(),
                            forLocalClient: true,
                            forNonLocalClient: true),
                        PublishedService.CreatePublishedService(
                            basesInformationService(),
                            forLocalClient: true,
                            forNonLocalClient: true),
                    },
                EagerObjectsInitializer,
                CommonOutprocContainer.Logging.LoggingAspectApplier,
                CommonOutprocContainer.ComponentLogger,
                WcfServicePipeSecurityType.Local,
                EventSeverity.Debug);
        }

        /// <summary>
        /// Gets the UpdaterInfrastructure instance creator.
        /// </summary>
        public Func<UpdaterPDK.AI.Interop.UpdaterInfrastructure> UpdaterInfrastructure { get; }

        /// <summary>
        /// Creates the ksn environment.
        /// </summary>
        /// <returns>New KSN environment.</returns>
        protected virtual UpdaterFacade.IUpdaterEnvironment CreateKsnEnvironment()
        {
            // Assembles the environment from several data-relative paths plus the identity values.
            // These are the self-updater bases folder and a queue database named updater_pq.db
            // inside the persistent queue directory. Then come the KLAVA bases folder, a path
            // provider for the KSN configuration folder, and the product identity, version and
            // installation identifier. For example, Path.Combine of bases\av\bases\ and KLAVA
            // gives bases\av\bases\KLAVA, which is then resolved against the data path.
            return new UpdaterEnvironment(
                CommonOutprocContainer.DataPathResolver().Resolve(@"bases\selfupdater\"),
                Path.Combine(GetKsnPersistentQueueDirectory(), "updater_pq.db"),
                CommonOutprocContainer.DataPathResolver().Resolve(Path.Combine(@"bases\av\bases\", @"KLAVA")),
                _ksnPathProviderCreator(_ksnConfigurationFolder()),
                _ksnProductInfo,
                _productVersion,
                GetInstallationIdentifier());
        }

        /// <summary>
        /// Returns the persistent queue directory after making sure it exists, so the queue
        /// database path built from it points into an existing folder.
        /// </summary>
        private string GetKsnPersistentQueueDirectory()
        {
            // Passes the stored accessor's value through DataPathResolver again before use.
            var ksnPersistentQueuePath =
                CommonOutprocContainer.DataPathResolver().Resolve(_ksnPersistentQueueFolder());

            PathHelper.EnsureDirectoryExists(ksnPersistentQueuePath);

            return ksnPersistentQueuePath;
        }

        /// <summary>
        /// Loads the installation identity subset from the configuration manager on every call.
        /// Both the environment and UpdaterFacadeProvider use it, so each reads the identifier when
        /// it is constructed.
        /// </summary>
        private Guid GetInstallationIdentifier()
        {
            return ConfigurationLoaderExtensions
                .Load<IInstallationIdentitySubset>(CommonOutprocContainer.ConfigurationManager()).InstallationIdentifier;
        }
    }
}
