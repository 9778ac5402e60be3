using System;
using System.IO;
using Enterprise.Common;
using Enterprise.Common.Aop;
using Enterprise.Common.Helpers;
using Enterprise.Common.Ksn;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.LiteContainer.EagerInitialization;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Common.OutprocInfrastructure;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.PostMortemDebugging;
using Enterprise.Common.Services;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Common.Services.ServiceProcessManagement.SafetyValve;
using Enterprise.Common.Threading;
using Enterprise.Common.Utilities;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Subsets;
using Enterprise.Ksc.Integration.Interfaces;

namespace Enterprise.Containers
{
    public sealed class CommonOutprocServiceFacadeContainer
    {
        private readonly Func<bool> _useSingleProcessController;
        private readonly Func<ISupportInformationLogger> _supportInformationLogger;
        private readonly Func<IProcessServiceInstanceController> _timeoutingProcessServiceInstanceController;
        private readonly Func<OutprocTimeoutBehaviour> _timeoutTerminationMode;
        private readonly Func<IServiceHolderFactory> _serviceHolderFactory;
        private readonly Func<ICrashDumpCreator> _infrequentCrashDumpCreator;
        private readonly Func<int> _maxServiceUsageCount;
        private readonly Func<IServiceProcessStarter> _serviceProcessStarter;
        private readonly Func<AspectedServiceProviderFromProcess> _serviceProviderFromProcess;
        private readonly Func<IProcessKiller> _outprocKillerByProcessTerminator;
        private readonly Func<IJobExecuter> _jobExecuter;
        private readonly Func<ITimeoutingExecuter> _timeoutingExecuter;
        private readonly Func<IComponentLogger<ProcessServiceInstanceControllerEvents>> _serviceInstanceControllerLogger;
        private readonly Func<object> _outprocServiceConsumedServicesPublisher;
        private readonly Func<int> _safetyValveThroughput;
        private readonly Func<TimeSpan> _memoryLogBufferReaderOperationTimeout;
        private readonly Func<ISpecificComponentFailureStatisticsSender> _failureStatisticsSender;
        private readonly Func<bool> _autoRecoveryMode;
        private readonly Func<IProcessFailureEventSaver> _processFailureEventSaver;

        /// <summary>
        /// Every registration below only stores a factory, and each lambda reads the fields it
        /// needs when it is invoked. That is why a lambda can use fields assigned further down,
        /// such as _serviceProviderFromProcess, _infrequentCrashDumpCreator, FallbackManager and
        /// _failureStatisticsSender. Invoking any getter before this constructor returns would read
        /// a null field.
        /// </summary>
        public CommonOutprocServiceFacadeContainer(
            ILiteContainerContentManager liteContainer,
            IEagerObjectsInitializer eagerObjectsInitializer,
            Func<IJobExecuter> jobExecuter,
            Func<IDelayedJobExecuter> delayedJobExecuter,
            Func<ICurrentTimeProvider> currentTimeProvider,
            Func<ITimeoutingExecuter> timeoutingExecuter,
            Func<IConfigurationLoader> configurationLoader,
            Func<IComponentLogger<ScannerFallbackModeEvents>> scannerFallbackModeLogger,
            Func<IComponentLogger<ProcessServiceInstanceControllerEvents>> serviceInstanceControllerLogger,
            Func<IComponentLogger<ProcessLifeCycleEvents>> serviceProcessStarterLogger,
            Func<object> outprocServiceConsumedServicesPublisher,
            Func<IReadWriteGuard> serviceStartDuringUpdateBlocker,
            Func<ICrashDumpCreator> crashDumpCreator,
            Func<IAspectApplier> toProvidedServiceAspectApplier,
            string componentName,
            string serviceExecutableName,
            CommonOutprocServiceFacadeSettings settings,
            Func<MemoryUsageLimitationPolicy> getMemoryUsageLimitationPolicy,
            Func<ISupportInformationLogger> supportInformationLogger,
            Func<OutprocTimeoutBehaviour> timeoutTerminationMode,
            Func<IGuard> serviceStartGuard,
            Func<IResourceProvider> resourceProvider,
            string componentNameForFallbackMode,
            bool createDumpOfParentServiceOnHang,
            bool createDumpIfServiceIsStoppingTooLong,
            Func<ISpecificComponentFailureStatisticsSender> failureStatisticsSender,
            Func<IProductSpecificKscEventsNotifier<KscEventSettingsFactoryBase>> kscEventsNotifier,
            Func<IProcessFailureEventSaver> processFailureEventSaver,
            string basesRelativePath = "")
        {
            _jobExecuter = jobExecuter;
            _timeoutingExecuter = timeoutingExecuter;
            _serviceInstanceControllerLogger = serviceInstanceControllerLogger;
            _outprocServiceConsumedServicesPublisher = outprocServiceConsumedServicesPublisher;
            _supportInformationLogger = supportInformationLogger;

            // Registrations are scoped under componentName plus "ServiceFacadeContainer", so
            // component "X" gets "XServiceFacadeContainer".
            var container = new NamedLiteContainerContentManager(liteContainer, componentName + "ServiceFacadeContainer");
            _outprocKillerByProcessTerminator = container.RegisterSingleton(() =>
                new OutprocServiceProcessKillerByProcessTerminator(
                    _serviceProviderFromProcess(),
                    _timeoutingExecuter(),
                    serviceProcessStarterLogger(),
                    ServiceTerminationTimeout(),
                    _infrequentCrashDumpCreator(),
                    _failureStatisticsSender(),
                    createDumpIfServiceIsStoppingTooLong
                )
            );

            ServiceOutprocControllerWithState =
                container.RegisterSingleton(CreateServiceOutprocControllerWithState);

            _timeoutingProcessServiceInstanceController = container.RegisterSingleton(() =>
                new TimeoutingProcessServiceInstanceController(
                    ServiceOutprocControllerWithState(),
                    _timeoutingExecuter(),
                    _jobExecuter()
                )
            );

            // Registered separately from _maxServiceUsageCount, though both default to
            // settings.MaxServiceUsageCount (16 unless changed).
            _safetyValveThroughput = container.RegisterOverridableSingleton(() => _safetyValveThroughput, () => settings.MaxServiceUsageCount);

            var safetyValve = container.RegisterSingleton(() => new ThroughputSafetyValve(_safetyValveThroughput()));
            // The wrapper adds fallback handling and the safety valve on top of the timeouting
            // controller. GetServicePool can bypass both.
            ServiceInstanceController = container.RegisterSingleton(() =>
                new FallbackedProcessServiceInstanceControllerWrapper(new FallbackedProcessServiceInstanceControllerWrapperParameters(_timeoutingProcessServiceInstanceController(), ServiceOutprocControllerWithState(), FallbackManager(), scannerFallbackModeLogger(), _supportInformationLogger(), safetyValve(), kscEventsNotifier(), resourceProvider().GetString_Scanner_FallbackModeIsEnabled(componentNameForFallbackMode)))
            );

            // The dump creator is built with a 10-minute dump creation interval. The same instance
            // is shared by the starter, the killer and both controller kinds.
            _infrequentCrashDumpCreator = container.RegisterSingleton(() => CreateInfrequentCrashDumpCreator(crashDumpCreator(), TimeSpan.FromMinutes(10), currentTimeProvider(), createDumpOfParentServiceOnHang));
            var serviceProcessStarter = container.RegisterSingleton(() =>
                new SynchronizedServiceProcessStarter(
                    new ServiceProcessStarter(Path.Combine(PathHelper.GetExecutingAssemblyDirectoryFullPath(), serviceExecutableName), ServiceStartTimeout(), _timeoutingExecuter(), serviceProcessStarterLogger(), _infrequentCrashDumpCreator(), serviceStartGuard(), _failureStatisticsSender()),
                    serviceStartDuringUpdateBlocker()
                )
            );

            var dataPathResolver = container.RegisterSingleton(() =>
                new PathResolver(configurationLoader().Load<IProductFolders>().DataFolderPath)
            );

            var emptyBasesChecker = container.RegisterSingleton(() =>
                new EmptyBasesChecker(dataPathResolver())
            );

            // With basesRelativePath blank (the default ""), the synchronized starter is used as
            // is. Otherwise it is decorated with the empty-bases check under the data folder.
            _serviceProcessStarter = container.RegisterSingleton(() =>
                basesRelativePath.IsNotBlank()
                    ? (IServiceProcessStarter)new BasesDependentServiceProcessStarterDecorator(serviceExecutableName, serviceProcessStarter(), emptyBasesChecker(), basesRelativePath)
                    : serviceProcessStarter()
            );

            _serviceProviderFromProcess = container.RegisterSingleton(() =>
                new AspectedServiceProviderFromProcess(
                    new ServiceProviderFromProcess(),
                    toProvidedServiceAspectApplier())
            );

            // The period comes from the special-behaviour file "scanner-fallback-period.enabler",
            // falling back to 30 minutes when it gives no value.
            FallbackManager = container.RegisterSingleton(
                () => new FallbackManager(
                    SpecialBehaviourFileExistsChecker.GetTimeSpanOrDefault("scanner-fallback-period.enabler", TimeSpan.FromMinutes(30)),
                    currentTimeProvider()
                )
            );

            _maxServiceUsageCount = container.RegisterOverridableSingleton(() => _maxServiceUsageCount, () => settings.MaxServiceUsageCount);
            ServiceStartTimeout = container.RegisterOverridableSingleton(() => ServiceStartTimeout, () => settings.ServiceStartTimeout);
            ServiceTerminationTimeout = container.RegisterOverridableSingleton(() => ServiceTerminationTimeout, () => settings.ServiceTerminationTimeout);
            _useSingleProcessController = container.RegisterOverridableSingleton(() => _useSingleProcessController, () => settings.UseSingleProcessController);
            _timeoutTerminationMode = container.RegisterOverridableSingleton(() => _timeoutTerminationMode, timeoutTerminationMode);
            // Unlike the neighbouring settings, this one is a plain singleton and not overridable.
            _autoRecoveryMode = container.RegisterSingleton(() => settings.AutoRecoveryMode);
            _serviceHolderFactory = container.RegisterSingleton(() =>
                new ServiceHolderFactory(_serviceProcessStarter(), _serviceProviderFromProcess(), _outprocKillerByProcessTerminator(), _infrequentCrashDumpCreator(), _maxServiceUsageCount(), new RudeOutprocServiceProcessKiller())
            );

            // This restarter gets its own 30-second FallbackManager, separate from the shared
            // FallbackManager property.
            var memoryUsageLimitingProcessRestarter =
                container.RegisterSingleton(() =>
                    new MemoryUsageLimitingProcessRestarter(
                        ServiceOutprocControllerWithState(),
                        supportInformationLogger(),
                        delayedJobExecuter(),
                        getMemoryUsageLimitationPolicy(),
                        serviceExecutableName,
                        new FallbackManager(TimeSpan.FromSeconds(30), currentTimeProvider()),
                        failureStatisticsSender()
                    )
                );

            _memoryLogBufferReaderOperationTimeout = container.RegisterOverridableSingleton(() => _memoryLogBufferReaderOperationTimeout, () => TimeSpan.FromMinutes(2));
            _failureStatisticsSender = failureStatisticsSender;
            _processFailureEventSaver = processFailureEventSaver;

            // Nothing else references the restarter, so without this eager step it would never be
            // created.
            eagerObjectsInitializer.Add(
                () =>
                {
                    memoryUsageLimitingProcessRestarter();
                }
            );
        }

        public Func<IProcessServiceInstanceController> ServiceInstanceController { get; }
        public Func<FallbackManager> FallbackManager { get; }
        public Func<IServiceOutprocControllerWithState> ServiceOutprocControllerWithState { get; }

        /// <summary>
        /// The getter is private but the setter is public. Lambdas call this property at invocation
        /// time, so a replacement set before first resolution is the one used.
        /// </summary>
        public Func<TimeSpan> ServiceStartTimeout { private get; set; }

        public Func<TimeSpan> ServiceTerminationTimeout { private get; set; }

        /// <summary>
        /// Each call returns a new adapter over singleton controllers.
        /// suppressFallbackModeUsage=true skips the fallback wrapper and safety valve.
        /// </summary>
        public IObjectsPool<TService> GetServicePool<TService>(bool suppressFallbackModeUsage = false)
            where TService : class
        {
            return new ObjectsPoolProjectionAdapter<IProvider, TService>(
                suppressFallbackModeUsage ? _timeoutingProcessServiceInstanceController() : ServiceInstanceController(),
                provider => provider.GetService<TService>());
        }

        /// <summary>
        /// The publisher is invoked and its result dropped, so whatever it sets up happens before
        /// either controller is built.
        /// </summary>
        private IServiceOutprocControllerWithState CreateServiceOutprocControllerWithState()
        {
            _outprocServiceConsumedServicesPublisher();

            // Single-process mode is the default (settings.UseSingleProcessController = true).
            // Only that variant receives the termination mode, holder factory and auto-recovery
            // flag.
            return _useSingleProcessController()
                ? new SingleProcessServiceOutprocController(
                      _jobExecuter(),
                      _serviceInstanceControllerLogger(),
                      _timeoutTerminationMode(),
                      _serviceHolderFactory(),
                      _failureStatisticsSender(),
                      _processFailureEventSaver(),
                      _autoRecoveryMode()
                  )
                : new MultipleProcessServiceOutprocController(
                    _serviceProcessStarter(),
                    _serviceProviderFromProcess(),
                    _outprocKillerByProcessTerminator(),
                    _infrequentCrashDumpCreator(),
                    _serviceInstanceControllerLogger(),
                    _maxServiceUsageCount(),
                    _jobExecuter(),
                    _failureStatisticsSender(),
                    _processFailureEventSaver()
                );
        }

        /// <summary>
        /// The parent-process wrapper sits inside the infrequent creator, so the interval limits
        /// both kinds of dump.
        /// </summary>
        private static ICrashDumpCreator CreateInfrequentCrashDumpCreator(ICrashDumpCreator crashDumpCreator, TimeSpan dumpCreationInterval, ICurrentTimeProvider currentTimeProvider, bool createDumpOfParentService)
        {
            if (createDumpOfParentService)
            {
                crashDumpCreator = new CrashWithCurrentProcessDumpCreator(crashDumpCreator);
            }

            return new InfrequentCrashDumpCreator(crashDumpCreator, dumpCreationInterval, currentTimeProvider);
        }
    }
}
