/*
 * Builds the antispam engine's objects as shared singletons on top of a common out-of-process
 * container. It resolves folders and files under the installation and data paths, builds an
 * AntispamInfrastructure from them, and then builds a KasLoader on that infrastructure. The
 * infrastructure uses a tracer that adjusts known log messages and an environment wrapped with
 * logging. Each member is a Func returned by RegisterSingleton, and its lambda reads other members
 * only when it is invoked, which is why several lambdas use members assigned further down the
 * constructor. The proxy settings updater is queued for eager creation, and creating it pulls in
 * the whole infrastructure chain.
 */
using System;
using System.IO;
using System.ServiceModel;
using Enterprise.AI.Interfaces;
using Enterprise.Common.EkaEnviroments;
using Enterprise.Common.EkaTracer;
using Enterprise.Common.Helpers;
using Enterprise.Common.Interop;
using Enterprise.Common.Ksn;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.LiteContainer.EagerInitialization;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Common.Utilities;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Eka.Interfaces;
using Enterprise.Licensing;
using Enterprise.Scanning.Antispam;
using Exchange.Scanning.Antispam.Interop;

using Enterprise.Scanning.Common.Ksn;

namespace Enterprise.Containers.Antispam
{
    /// <summary>
    /// Only derived classes can construct it, because the constructor is protected; they may also
    /// override CreateAntispamEnvironment.
    /// </summary>
    public class KasCommonContainer : LiteContainerBase
    {
        /// <summary>
        /// Supplies the installation and data path resolvers, configuration, subset update
        /// notifications and component loggers that every path and service here is built from.
        /// </summary>
        private readonly ICommonOutprocContainer _commonContainer;
        private readonly KsnProductInfo _ksnProductInfo;

        /// <summary>
        /// Shared by the start precondition check and the environment, which places antispam_pq.db
        /// inside this folder.
        /// </summary>
        private readonly Func<string> _persistentQueueDirectory;

        /// <summary>
        /// Read inside the AntispamInfrastructure lambda before it is assigned, so it must be set
        /// before that singleton is first requested.
        /// </summary>
        private readonly Func<TraceMessagesAdjustmentEkaTracerAdapter> _ekaTracer;
        private readonly Func<EkaEnvironmentLoggingDecorator> _antispamEnvironment;
        /// <summary>
        /// Builds a KsnPathProvider from a folder path; CreateAntispamEnvironment calls it with the
        /// bases folder.
        /// </summary>
        private readonly Func<string, KsnPathProvider> _ksnPathProviderCreator;

        protected KasCommonContainer(ILiteContainerContentManager container, IEagerObjectsInitializer eagerObjectsInitializer, CommonOutprocServiceContainer commonContainer,
                KsnProductInfo ksnProductInfo,
            Func<IKsnStatisticsPermissionChecker> antispamKsnStatisticsPermissionChecker, Func<string, KsnPathProvider> ksnPathProviderCreator, Func<IKsnStateChangeNotifier> ksnStateChangeNotifier) : base(container)
        {
            _commonContainer = commonContainer;
            _ksnProductInfo = ksnProductInfo;
            _ksnPathProviderCreator = ksnPathProviderCreator;

            // Runs at once, not lazily, so the x64 folder is already on the native DLL search path
            // when libkas-loader.dll and its dependencies load later.
            Win32Imports.SetDllDirectorySafe(_commonContainer.InstallationPathResolver().Resolve("x64"));

            DatabasePath = RegisterSingleton(() => _commonContainer.DataPathResolver().Resolve("bases\\as\\bases\\db.fs"));
            // PluginsPath resolves the same relative folder as AntispamBasesFolder, so the two
            // give the same path unless the resolver changes between calls.
            PluginsPath = RegisterSingleton(() => _commonContainer.DataPathResolver().Resolve("bases\\as\\bases\\"));
            AntispamWorkingDirectory = RegisterSingleton(() => _commonContainer.InstallationPathResolver().GetInitialPath());
            AntispamServicePath = RegisterSingleton(() => _commonContainer.InstallationPathResolver().Resolve("as\\service_dir\\"));
            AntispamBasesFolder = RegisterSingleton(() => _commonContainer.DataPathResolver().Resolve("bases\\as\\bases\\"));
            var antispamProfileFolder = RegisterSingleton(() => _commonContainer.DataPathResolver().Resolve("bases\\as\\profile\\"));

            _persistentQueueDirectory = RegisterSingleton(() => _commonContainer.DataPathResolver().Resolve("bases\\as\\pqueue\\"));

            var infrastructureConfigHolder = RegisterSingleton(() => KasInfrastructureConfigHolderFactory.CreateModifiable(_commonContainer.InstallationPathResolver()));
            // Before the infrastructure is built, the start precondition check runs against the
            // bases, profile and persistent queue folders. If that check throws, the
            // infrastructure is not created.
            AntispamInfrastructure = RegisterSingleton(() =>
            {
                AntispamEngineStartPreconditionController.CheckAntispamEngineStartPreconditions(AntispamBasesFolder(), antispamProfileFolder(), _persistentQueueDirectory());
                // Passes the KSN state notifier wrapped in a handler labelled with this
                // container's name, plus the permission checker. Both are resolved only at this
                // point.
                return new AntispamInfrastructure(_ekaTracer(), infrastructureConfigHolder().InfrastructureConfig, _antispamEnvironment(), new KsnStateChangeHandler("KasCommonContainer", ksnStateChangeNotifier()), antispamKsnStatisticsPermissionChecker(), true);
            });

            var kasLoaderLibraryPath = RegisterSingleton(() => _commonContainer.InstallationPathResolver().Resolve("x64\\libkas-loader.dll"));
            // This temp folder is under bases\av, not bases\as like the other antispam data
            // folders.
            var antispamTempPath = RegisterSingleton(() => _commonContainer.DataPathResolver().Resolve("bases\\av\\tmp\\"));
            
            // Requesting the loader first builds the infrastructure, so it also runs the
            // precondition check.
            KasLoader = RegisterSingleton(() => new KasLoader(AntispamInfrastructure(), kasLoaderLibraryPath(), AntispamBasesFolder(), DatabasePath(), antispamTempPath()));

            // Kept as its own singleton and also added to the tracer's list, so code that gets it
            // through the property works on the same instance the tracer uses.
            NoServerSelectedMessageSuppresser = RegisterSingleton(() => new TraceMessageSuppresser(EkaTraceLevel.Error, "no server selected"));

            // Wraps the component logger with the TrimErrorsToInformation level mapping, then adds
            // records that match message fragments. Each record names the level to match, and some
            // also name a second level. The KSN-server record is built from the shared resource
            // provider.
            _ekaTracer = RegisterSingleton(() => new TraceMessagesAdjustmentEkaTracerAdapter(new EkaTracerAdapter(AntispamEngineComponentLogger(), EkaTraceLevelMappings.TrimErrorsToInformation),
                                                                                new TraceMessageAdjustmentRecord("Can't get alive service iface=0x00000000, serviceKey=0x6084d671", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("Can't get alive service iface=0x4e2020fd, serviceKey=0x00000000", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("\"Failed to load effective settings from storage\" 'KsnPermissionSettings'", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("\"GetEffectiveSettings failed\" {service 'KsnPermissionSettings', {servicekey:0xc9801b67}}", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("\"Failed to load effective settings from storage\" 'KsnProductModeProvider'", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("\"GetEffectiveSettings failed\" {service 'KsnProductModeProvider', {servicekey:0x6edf09b6}}", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("\"CreateInstance call failed\" {service 'pqueue_sender', {servicekey:0x6ff4cdcf}}", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("\"CreateInstance call failed\" {service 'KsnClientEventsHandler', {servicekey:0x8ee20c28}}", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("PQueueSenderImpl::FinalConstruct() SystemException - IQueueFactory not available", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("esm\tGetClassFactory for clsid {202bb773}", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("esm\tFailed to create event locator", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("ksnclnt\tCacheDb interface is not available", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("Network error (10054)", EkaTraceLevel.Error, EkaTraceLevel.Warning),
                                                                                new TraceMessageAdjustmentRecord("ksn request, error code: 80000221", EkaTraceLevel.Error, EkaTraceLevel.Warning),
                                                                                new TraceMessageAdjustmentRecord("0x80000221 (Operation timeout)", EkaTraceLevel.Error, EkaTraceLevel.Warning),
                                                                                new TraceMessageAdjustmentRecord("eka::services::MetaInfoRegistryImpl::Register", EkaTraceLevel.Warning, EkaTraceLevel.Information),
                                                                                new TraceMessageAdjustmentRecord("Failed to subscribe to updater::IUpdateEvents", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("IPersistentStorage interface is not available", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("IPersistentStorage is not available", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("CreateInstance call failed for 'KsnClientEventsHandler'", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("IKsnPerformanceObserver is not supported", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("failed to load settings from storage for key 'KsnPermissionSettings'", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("GetEffectiveSettings failed for 'KsnPermissionSettings'", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("SendChecker::LoadSettings called", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("basic auth failed", EkaTraceLevel.Error),
                                                                                new TraceMessageAdjustmentRecord("Connection failed: Access denied", EkaTraceLevel.Error),
                                                                                CommonTraceMessageAdjustmentRecords.GetKsnServerUnableMessage(commonContainer.Infrastructure.ResourceProvider()),
                                                                                NoServerSelectedMessageSuppresser()
            ));

            // Assigned after the tracer lambda that uses it; that works because the lambda reads
            // the property only when the tracer is first built.
            AntispamEngineComponentLogger = RegisterSingleton(() => commonContainer.CreateComponentLogger("AntispamEngine"));
            // CreateAntispamEnvironment is called inside this lambda, not directly in the
            // constructor. So an override runs when the environment is first requested, after
            // derived constructors have finished, provided nothing requests it earlier.
            _antispamEnvironment = RegisterSingleton(() => new EkaEnvironmentLoggingDecorator(AntispamEngineComponentLogger(), CreateAntispamEnvironment()));

            // The updater gets the configuration manager and the subset update notifier so it can
            // pass proxy changes to the infrastructure. Building it forces the infrastructure to
            // be built too.
            KsnProxySettingsUpdater = RegisterSingleton(() => new ProxySettingsUpdater(_commonContainer.ConfigurationManager(), _commonContainer.SubsetUpdatingNotifier(), AntispamInfrastructure()));

            // Registered with the eager initializer, so the updater, and through it the
            // infrastructure, loader inputs, tracer and environment, are created by that
            // initializer and not on first use.
            eagerObjectsInitializer.Add(() =>
            {
                KsnProxySettingsUpdater();
            });
        }

        /// <summary>
        /// Each call builds a new environment. The base class calls it only once, from the
        /// _antispamEnvironment singleton.
        /// </summary>
        protected virtual IEkaEnvironment CreateAntispamEnvironment()
        {
            // The installation identifier is loaded from configuration when this runs, and the KSN
            // path provider is built for the bases folder.
            return new AntispamEnvironment(
                AntispamBasesFolder(),
                _ksnPathProviderCreator(AntispamBasesFolder()),
                 _ksnProductInfo, 
                 AssemblyHelper.GetProductVersion(),
                _commonContainer.ConfigurationManager().Load<IInstallationIdentitySubset>().InstallationIdentifier,
                Path.Combine(_persistentQueueDirectory(), "antispam_pq.db")
            );
        }

        /// <summary>
        /// The suppresser for "no server selected" error messages that is also part of the antispam
        /// tracer.
        /// </summary>
        public Func<TraceMessageSuppresser> NoServerSelectedMessageSuppresser { get; }
        /// <summary>
        /// Points to db.fs inside the antispam bases folder; the KasLoader receives it together
        /// with the bases folder.
        /// </summary>
        public Func<string> DatabasePath { get; }
        public Func<string> PluginsPath { get; }
        public Func<string> AntispamWorkingDirectory { get; }
        public Func<string> AntispamBasesFolder { get; }
        public Func<string> AntispamServicePath { get; }
        /// <summary>
        /// The first call runs the start precondition check and builds every dependency of the
        /// infrastructure. Later calls return the same instance.
        /// </summary>
        public Func<AntispamInfrastructure> AntispamInfrastructure { get; }
        public Func<KasLoader> KasLoader { get; }
        public Func<IComponentIdAwareComponentLogger> AntispamEngineComponentLogger { get; }
        public Func<ProxySettingsUpdater> KsnProxySettingsUpdater { get; }
    }
}
