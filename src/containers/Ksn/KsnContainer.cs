/*
 * Builds the KSN sender infrastructure from folders, product data and delegates supplied by the
 * caller. The constructor stores its arguments and registers factories for the bases folder, the
 * tracer, the infrastructure config holder and the public InfrastructureFacade. The facade factory
 * reads the tracer and config holder through their registered delegates and builds a fresh KSN
 * environment. Directory creation and configuration loads happen inside those factories, not while
 * the constructor copies arguments.
 */
using System;
using System.IO;
using Enterprise.AI.Interfaces;
using Enterprise.AI.Interop;
using Enterprise.Common.EkaEnviroments;
using Enterprise.Common.EkaTracer;
using Enterprise.Common.Helpers;
using Enterprise.Common.Ksn;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Services;
using Enterprise.Common.Utilities;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Eka.Interfaces;

namespace Enterprise.Containers.Ksn
{
    public class KsnContainer : LiteContainerBase
    {
        private readonly CommonOutprocServiceContainer _commonOutprocContainer;
        private readonly KsnProductInfo _ksnProductInfo;
        private readonly string _productVersionForKsn;
        private readonly string _persistentQueueFolder;
        /// <summary>
        /// A delegate rather than a string, so the folder is computed again on each call;
        /// CreateInfrastructureConfigHolder calls it twice.
        /// </summary>
        private readonly Func<string> _moduleCacheFolder;
        private readonly Func<string, KsnPathProvider> _ksnPathProviderCreator;

        private readonly Func<IEkaTracer> _ekaTracer;
        private readonly Func<InfrastructureConfigHolder> _infrastructureConfigHolder;
        private readonly Func<IKsnStatisticsPermissionChecker> _ksnStatisticsPermissionChecker;

        public KsnContainer(
            ILiteContainerContentManager container,
            CommonOutprocServiceContainer commonOutprocContainer,
            KsnProductInfo ksnProductInfo,
            string productVersionForKsn,
            Func<IKsnStatisticsPermissionChecker> ksnStatisticsPermissionChecker,
            Func<string> ksnBasesFolder,
            Func<string> moduleCacheFolder,
            string persistentQueueFolder,
            Func<string, KsnPathProvider> ksnPathProviderCreator) : base(container)
        {
            _commonOutprocContainer = commonOutprocContainer;
            _ksnProductInfo = ksnProductInfo;
            _productVersionForKsn = productVersionForKsn;
            _persistentQueueFolder = persistentQueueFolder;
            _moduleCacheFolder = moduleCacheFolder;
            _ksnPathProviderCreator = ksnPathProviderCreator;

            // The folder from the caller is turned into an absolute path, so every consumer of
            // KsnBasesFolder gets the same full path even if the delegate returns a relative one.
            KsnBasesFolder = RegisterSingleton(() => Path.GetFullPath(ksnBasesFolder()));

            _ksnStatisticsPermissionChecker = ksnStatisticsPermissionChecker;

            // The inner adapter maps the component logger's levels to errors and verbose, and the
            // outer one applies the KSN-specific message adjustment records taken from the
            // resource provider.
            _ekaTracer = RegisterSingleton(() => new TraceMessagesAdjustmentEkaTracerAdapter(
                new EkaTracerAdapter(commonOutprocContainer.ComponentLogger.Invoke(), EkaTraceLevelMappings.ToErrorsAndVerbose),
                CommonTraceMessageAdjustmentRecords.GetKsnServerUnableMessage(commonOutprocContainer.Infrastructure.ResourceProvider.Invoke())));
            // Both delegates are kept, and CreateKsnSenderInfrastructure invokes _ekaTracer and
            // _infrastructureConfigHolder when it runs.
            _infrastructureConfigHolder = RegisterSingleton(CreateInfrastructureConfigHolder);
            InfrastructureFacade = RegisterSingleton(CreateKsnSenderInfrastructure);
        }

        public Func<KsnSenderInfrastructure> InfrastructureFacade { get; }
        protected Func<string> KsnBasesFolder { get; }

        private IEkaEnvironment CreateKsnEnvironment()
        {
            // The queue folder must exist before KsnEnvironment gets a database path inside it.
            PathHelper.EnsureDirectoryExists(_persistentQueueFolder);
            // The path provider is built from the resolved bases folder, and the installation
            // identifier is read from configuration each time this method runs.
            return new KsnEnvironment(_ksnPathProviderCreator(KsnBasesFolder()),
                _ksnProductInfo,
                _productVersionForKsn,
                _commonOutprocContainer.ConfigurationManager()
                     .Load<IInstallationIdentitySubset>()
                     .InstallationIdentifier,
                Path.Combine(_persistentQueueFolder, "ksn_pq.db"));
        }

        private InfrastructureConfigHolder CreateInfrastructureConfigHolder()
        {
            // The installation's initial path serves as the modules folder and also holds the two
            // key-value database files below.
            string modulesFolder = _commonOutprocContainer.InstallationPathResolver().GetInitialPath();
            // All three folders are created before the holder is built, since the config points at
            // them.
            PathHelper.EnsureDirectoryExists(modulesFolder);
            PathHelper.EnsureDirectoryExists(KsnBasesFolder());
            PathHelper.EnsureDirectoryExists(_moduleCacheFolder());
            return new InfrastructureConfigHolder(modulesFolder, Path.Combine(modulesFolder, "ksn_settings.kvdb"), Path.Combine(modulesFolder, "ksn_storage.kvdb"),
                                                  new[] { "instrumental.esm", "app_core.esm", "ksn.esm", "crypto_pdk.esm" }, true)
            {
                // This nested initializer has no "new", so it sets properties on the
                // InfrastructureConfig object the holder already exposes instead of replacing it.
                InfrastructureConfig =
                {
                    PragueModulesFolder = modulesFolder,
                    BasesFolder = KsnBasesFolder(),
                    ModuleCacheFolder = _moduleCacheFolder()
                }
            };
        }

        private KsnSenderInfrastructure CreateKsnSenderInfrastructure()
        {
            return new KsnSenderInfrastructure(
                _ekaTracer(),
                _infrastructureConfigHolder().InfrastructureConfig,
                new EkaEnvironmentLoggingDecorator(_commonOutprocContainer.ComponentLogger.Invoke(), CreateKsnEnvironment()),
                new KsnStateChangeHandler(nameof(KsnContainer), _commonOutprocContainer.ServiceProvider().GetService<IKsnStateChangeNotifier>()),
                _ksnStatisticsPermissionChecker()
            ) ;
        }
    }
}
