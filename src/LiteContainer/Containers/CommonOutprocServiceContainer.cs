/*
 * Wires the object graph of an out-of-process service inside the constructor: a local service
 * provider, crash handling, infrastructure, configuration and logging sub-containers, an object
 * store, job executers, memory watchers, a terminator and a subset version watcher. Each
 * registration yields a Func delegate rather than an instance, and many lambdas read members
 * assigned later in the constructor, so none may be invoked before construction completes. Objects
 * that must exist at startup are handed to the eager objects initializer. Subclasses supply
 * folders, listeners, texts and loggers through the abstract methods and may replace defaults
 * through the virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Globalization;

using Enterprise.Common;
using Enterprise.Common.Interop.Interfaces;
using Enterprise.Common.Ksn;
using Enterprise.Common.Localizing;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.LiteContainer.EagerInitialization;
using Enterprise.Common.Logging;
using Enterprise.Common.Logging.ComponentAware;
using Enterprise.Common.OutprocInfrastructure;
using Enterprise.Common.PostMortemDebugging;
using Enterprise.Common.Reactive;
using Enterprise.Common.ReactiveTests;
using Enterprise.Common.Scheduling;
using Enterprise.Common.Services;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Common.Services.Wcf;
using Enterprise.Common.Threading;
using Enterprise.Common.Threading.TimePollingExecutor;
using Enterprise.Common.Time;
using Enterprise.Common.Utilities;
using Enterprise.Eka;
using Enterprise.Eka.Interfaces;
using Enterprise.Configuration;
using Enterprise.Configuration.Persistence;
using Enterprise.Configuration.Subsets.Subsets;
using Enterprise.Configuration.Subsets.Miscellaneous;
using Enterprise.Configuration.Subsets.Logging;
using Enterprise.Configuration.UpdateNotifications;
using Enterprise.Configuration.Cryptography;
using Enterprise.Configuration.Storage;
using Enterprise.Configuration.Logging;
using Enterprise.Logging;
using Enterprise.Logging.ComponentLogging;
using Enterprise.Logging.TraceListeners;
using Enterprise.Common.Logging.Reactive;
using Enterprise.ObjectStore;
using Enterprise.Common.ServiceInfrastructure;

namespace Enterprise.Containers
{
	public abstract class CommonOutprocServiceContainer : LiteContainerBase, ICommonOutprocContainer, ILoggingLiteContainer, IOutprocServiceContainerDeclaration
	{
		// fields
		private Func<ILogsFolderAwareCrashDumpCreatingUnhandledExceptionsHandler>	_logsFolderAwareCrashDumpCreatingUnhandledExceptionsHandler;
		/// <summary>
		/// Component id under which the configuration logger of the subset version watcher is
		/// created.
		/// </summary>
		private readonly string		_defaultLoggingComponentId;
		/// <summary>
		/// Poll interval for subset versions, converted to a TimeSpan when the watcher is built;
		/// the default of 2 gives a 2-second check period.
		/// </summary>
		private readonly int		_subsetVersionCheckPeriodInSeconds;
		/// <summary>
		/// Collects delegates for objects that must be created at startup: crash handler,
		/// out-of-memory thrower, memory usage daemon, subset version watcher and, under a test
		/// harness, the reactive facade.
		/// </summary>
		private readonly IEagerObjectsInitializer									_eagerObjectsInitializer;
		/// <summary>
		/// Memory policy derived from the configuration manager; read by both the out-of-memory
		/// thrower and the memory usage logging daemon.
		/// </summary>
		private readonly Func<MemoryUsageLimitationPolicy> _memoryUsageLimitationPolicy;
		private readonly ObjectStoreContainer	_objectStoreContainer;
		private readonly Func<ProductLocalizationProvider> _productLocalizationProvider;
		/// <summary>
		/// Assigned only after RegisterJobExecuter runs, yet that method's lambda calls it, so
		/// JobExecuter must not be resolved while the constructor is still running.
		/// </summary>
		private readonly Func<SynchronizableJobExecuterFactory> _jobExecuterFactory;

		// abstract methods
		protected abstract string GetObjectStoreFolder();
		/// <summary>
		/// Handed to the logging container as a delegate, so it is called per component id whenever
		/// the container needs a logger for an interceptor.
		/// </summary>
		protected abstract IComponentLogger CreateNormalLoggerForLoggingInterceptor(string loggingComponentId);
		/// <summary>
		/// Text handed to the crash dump creating handler when dumps are enabled in debugging
		/// settings.
		/// </summary>
		protected abstract string GetUnhandledExceptionText();
		protected abstract ITraceListener GetEventLogTraceListener();
		/// <summary>
		/// Wrapped in a singleton at construction so one saver instance is shared with the process
		/// crash handler.
		/// </summary>
		protected abstract IProcessFailureEventSaver CreateProcessFailureEventSaver();
		// constructors
		protected CommonOutprocServiceContainer(ILiteContainerContentManager container, IEagerObjectsInitializer eagerObjectsInitializer, IResourceProviderFactory resourceProviderFactory, 
			Func<IWcfServiceEndpointDescriber> hostServiceEndpointDescriber, IEnumerable<Type> monitoredSubsets, Func<IEventIdResolverProvider> getEventIdResolverProvider, 
			string defaultLoggingComponentId, string logFilePrefix, Func<IConfigurationManager, MemoryUsageLimitationPolicy> getMemoryUsageLimitationPolicy, 
			Func<IProcessCrashStatisticsSender, IProcessFailureEventSaver, IProcessCrashHandler> processCrashHandlerGetter, 
			bool shouldWriteOnlyErrors, int subsetVersionCheckPeriodInSeconds = 2, [NullIsOk]Func<CommonOutprocServiceContainer, object> getLogHeader = null, 
			bool shouldLogRtEventsOnProd = true)
			: base(container)
		{
			this._eagerObjectsInitializer = eagerObjectsInitializer;
			this._defaultLoggingComponentId = defaultLoggingComponentId;
			this._subsetVersionCheckPeriodInSeconds = subsetVersionCheckPeriodInSeconds;
			// infrastructure layer
			var memoryLogBufferReader = RegisterSingleton(() => (IMemoryLogBufferReader)new MemoryLogBufferReader());
			ServiceProvider = RegisterSingleton<IDisposableServiceProvider>(() => new LocalServiceProvider(hostServiceEndpointDescriber()));
			var crashStatisticsSender = RegisterSingleton<ProcessCrashWithLogsStatisticsSender>(() => new ProcessCrashWithLogsStatisticsSender(
				ServiceProvider().GetService<IProcessCrashStatisticsSender>(), memoryLogBufferReader()));
			var processFailureEventSaver = RegisterSingleton<IProcessFailureEventSaver>(CreateProcessFailureEventSaver);

			// The resource provider lambda calls ProductCulture, which needs
			// _productLocalizationProvider assigned further down, so the resource provider must
			// not be resolved during construction.
			Infrastructure = new OutprocServiceBaseInfrastructureContainer(Container, 
				() => resourceProviderFactory.CreateResourceProvider(ProductCulture()));
			// Depends on ServiceProvider and Infrastructure, hence created after both.
			Configuration = new OutprocServiceConfigurationContainer(Container, ServiceProvider, Infrastructure);
			// Must follow creation of Configuration because the handler is registered through
			// Configuration.RegisterSingletonWithPersistenceManager.
			RegisterCrashDumpCreatingUnhandledExceptionsHandler(eagerObjectsInitializer, crashStatisticsSender, processFailureEventSaver, processCrashHandlerGetter);
			// Base configuration comes from the installation path and logFilePrefix, then passes
			// through the virtual ConfigureLogger hook.
			var loggerConfiguration = RegisterSingleton(() => ConfigureLogger(LoggingHelpers.CreateProductLogsLoggerConfiguration(Infrastructure.InstallationPathResolver(), logFilePrefix)));
			// The header falls back to a CommonLogHeader built with the current time provider when
			// getLogHeader is null or returns null.
			Logging = new OutprocServiceLoggingContainer(Container, Infrastructure, Configuration, defaultLoggingComponentId, loggerConfiguration, getEventIdResolverProvider, 
				GetEventLogTraceListener, CreateNormalLoggerForLoggingInterceptor, () => IgnoredForMemoryLogFlusherExceptions(), shouldWriteOnlyErrors,
				() => getLogHeader?.Invoke(this) ?? new CommonLogHeader(Infrastructure.CurrentTimeProvider()), shouldLogRtEventsOnProd, false, false);

			// outproc services layer
			_objectStoreContainer = new ObjectStoreContainer(Container, GetObjectStoreFolder, () => Logging.ComponentLogger());
			// Policy is computed from the configuration manager by the delegate given to the
			// constructor.
			_memoryUsageLimitationPolicy = RegisterOverridableSingleton(() => _memoryUsageLimitationPolicy, 
				() => getMemoryUsageLimitationPolicy(Configuration.ConfigurationManager()));
			// Built from the installation initial path; ProductCulture reads from this provider.
			_productLocalizationProvider = RegisterSingleton(() => new ProductLocalizationProvider(Infrastructure.InstallationPathResolver().GetInitialPath()));
			// Order matters among these: the delayed executers wrap JobExecuter, and the memory
			// watchers read DelayedJobExecuter, which is assigned by RegisterDelayedJobExecuter.
			RegisterDataPathResolver();
			RegisterJobExecuter();
			RegisterDelayedJobExecuter();
			RegisterMemoryWatchingServices();

			// The same terminator is published as IProcessTerminator and returned by
			// GetTerminationWaiter.
			ProcessTerminator = RegisterSingleton(() => new OutprocTerminator());

			// Reads DelayedJobExecuter, so it is registered after RegisterDelayedJobExecuter.
			RegisterSubsetVersionWatcher(monitoredSubsets);

			// Its logger reports the threads of the current process, via the component logger.
			this._jobExecuterFactory = RegisterSingleton(() => new SynchronizableJobExecuterFactory(new CurrentProcessThreadsLogger(Logging.ComponentLogger())));

			// Checks use the data folder resolver registered by RegisterDataPathResolver.
			EmptyBasesChecker = RegisterSingleton(() => new EmptyBasesChecker(DataPathResolver()));

			container.PublishServices(() => new PublishedService[]
			{
				PublishedService.CreatePublishedService<IProcessTerminator>(ProcessTerminator(), true, true)
			}, eagerObjectsInitializer, Logging.LoggingAspectApplier, Logging.ComponentLogger);

			//open reactive facade if test harness is present to support reactive tests
			if (TestHarnessPresenceSignaler.IsTestHarnessPresent)
			{
				// Supervisor combines a new executer factory result with the time polling delayed
				// executer.
				var scheduleDrivenJobsSupervisor = RegisterSingleton<IScheduleDrivenJobsSupervisor>(() => 
					new ScheduleDrivenJobsSupervisor(_jobExecuterFactory(), TimePollingDelayedJobExecuter()));
				// Facade publishes only the supervisor, tagged with the current process name,
				// through the services provider from the virtual hook.
				var facadePublisher = RegisterSingleton(() => new ReactiveTestsFacadePublisher(
					new[] { PublishedService.CreatePublishedService(scheduleDrivenJobsSupervisor(), false, false) },
					System.Diagnostics.Process.GetCurrentProcess().ProcessName,
					CreateReactiveTestsServicesProvider()));
				// Added eagerly so the facade is published at startup rather than on first
				// request.
				eagerObjectsInitializer.Add(() => facadePublisher());
			}
		}

		// properties
		public Func<ProactiveOutOfMemoryExceptionThrower> ProactiveOutOfMemoryExceptionThrower { get; private set; }
		/// <summary>
		/// Forwarded as a delegate from Infrastructure, so each access returns Infrastructure's
		/// current delegate.
		/// </summary>
		public Func<ISubsetTypeManager> SubsetTypeManager
		{
			get { return Infrastructure.SubsetTypeManager; }
		}

		public Func<IJobExecuter> JobExecuter { get; private set; }

		public Func<EmptyBasesChecker> EmptyBasesChecker { get; }

		/// <summary>
		/// Replacing the provider through the setter affects singletons built afterwards, since
		/// their lambdas call CurrentTimeProvider() when they are created.
		/// </summary>
		public Func<ICurrentTimeProvider> CurrentTimeProvider
		{
			get { return Infrastructure.CurrentTimeProvider; }
			set { Infrastructure.CurrentTimeProvider = value; }
		}

		/// <summary>
		/// Each access resolves the localization provider and returns its CreateCultureInfo method
		/// as a delegate.
		/// </summary>
		public Func<CultureInfo> ProductCulture
		{
			get { return _productLocalizationProvider().CreateCultureInfo; }
		}

		/// <summary>
		/// Returns the virtual CreateObjectStore method group, so a subclass override is what
		/// callers get.
		/// </summary>
		public Func<IObjectStore> ObjectStore
		{
			get { return CreateObjectStore; }
		}

		public OutprocServiceLoggingContainer Logging { get; }

		public OutprocServiceConfigurationContainer Configuration { get; }

		public OutprocServiceBaseInfrastructureContainer Infrastructure { get; }

		/// <summary>
		/// Settable; by default forwards to the time polling executer, and consumers capture
		/// whatever it returns when they are built.
		/// </summary>
		public Func<IDelayedJobExecuter> DelayedJobExecuter { get; set; }

		public Func<TimePollingDelayedJobExecuter> TimePollingDelayedJobExecuter { get; private set; }

		/// <summary>
		/// Wraps JobExecuter directly, without the time polling layer.
		/// </summary>
		public Func<DelayedJobExecuter> UnstoppableDelayedJobExecuter { get; private set; }
		public Func<ISupportInformationLogger> SupportInformationLogger { get { return Logging.SupportInformationLogger; } }
		public Func<IEventLogLogger> EventLog { get { return Logging.EventLog; } }
		public Func<IReactiveEventsProductLogger> ReactiveEventsProductLogger { get { return Logging.ReactiveEventsProductLogger; } }
		public Func<IComponentLogger> ComponentLogger { get { return Logging.ComponentLogger; } }
		public Func<IPathResolver> DataPathResolver { get; private set; }
		public Func<IPathResolver> InstallationPathResolver { get { return Infrastructure.InstallationPathResolver; } }
		public Func<SubsetUpdatingNotifier> SubsetUpdatingNotifier { get { return Configuration.SubsetUpdatingNotifier; } }
		public Func<IConfigurationManager> ConfigurationManager { get { return Configuration.ConfigurationManager; } }
		public Func<IMemoryLogFlusher> MemoryLogFlusher { get { return Logging.MemoryLogFlusher; } }
		public Func<ICrashDumpToProvidedDirectoryCreator> CrashDumpToProvidedDirectoryCreator { get; private set; }

		public Func<IDisposableServiceProvider> ServiceProvider { get; }
		public Func<OutprocTerminator> ProcessTerminator { get; }
		
		// ICommonOutprocContainer implementation
		public Func<object, Enterprise.Common.Aop.IMethodInterceptor> CreateLoggingInterceptor(string componentId)
		{
			return Logging.CreateLoggingInterceptor(componentId);
		}

		public IVerboseLogger CreateVerboseLogger(string componentId)
		{
			return Logging.CreateVerboseLogger(componentId);
		}

		public IComponentIdAwareComponentLogger CreateComponentLogger(string componentId)
		{
			return Logging.CreateComponentLogger(componentId);
		}

		// ILoggingLiteContainer implementation
		IComponentIdAwareComponentLogger<T> ILoggingLiteContainer.CreateComponentLogger<T>(string loggingComponentId)
		{
			return Logging.CreateComponentLogger<T>(loggingComponentId);
		}
		
		// IOutprocServiceContainerDeclaration implementation
		public ITerminationWaiter GetTerminationWaiter()
		{
			return ProcessTerminator();
		}

		public string GetDumpsDirectory()
		{
			// Resolving the handler creates it if needed; when crash dumps are disabled in
			// debugging settings this is the null handler.
			return _logsFolderAwareCrashDumpCreatingUnhandledExceptionsHandler().GetDumpFolder();
		}

		// protected and private members
		protected Func<IResourceProvider> ResourceProvider 
		{ 
			get { return Infrastructure.ResourceProvider; } 
		}
		/// <summary>
		/// Default empty list; the logging container receives it via a lambda, so an override is
		/// read when needed.
		/// </summary>
		protected virtual Func<IEnumerable<Type>> IgnoredForMemoryLogFlusherExceptions
		{
			get { return () => Enumerable.Empty<Type>(); }
		}
		protected virtual IDisposableServiceProvider CreateReactiveTestsServicesProvider()
		{
			return ReactiveTestsFacadePublisher.CreateDefaultServiceProvider();
		}
		/// <summary>
		/// Identity by default; subclasses may adjust the product logs configuration before the
		/// logger is created.
		/// </summary>
		protected virtual LoggerConfiguration ConfigureLogger(LoggerConfiguration configuration)
		{
			return configuration;
		}
		protected virtual IObjectStore CreateObjectStore()
		{
			return _objectStoreContainer.ObjectStore();
		}
		/// <summary>
		/// Constrained to struct event types, such as ConfigurationEventType used by the subset
		/// version watcher.
		/// </summary>
		protected virtual IComponentIdAwareComponentLogger<T> CreateComponentLogger<T>(string componentName) where T : struct
		{
			return Logging.CreateComponentLogger<T>(componentName);
		}
		protected virtual ICrashDumpToProvidedDirectoryCreator CreateCrashDumpCreator()
		{
			// Default creator logs interop events to a NullInteropLogger.
			return new Enterprise.Common.Interop.PostMortemDebugging.CrashDumpCreator(new NullInteropLogger());
		}
		private void RegisterJobExecuter()
		{
			var threadPooledJobExecuter = RegisterSingleton(() => new ThreadPooledJobExecuter());
			// Layers from inside out: thread pool, exception handling with the background task
			// strategy, error logging to the component logger, then the synchronizable decorator
			// from the factory.
			JobExecuter = RegisterSingleton<IJobExecuter>(() => _jobExecuterFactory().CreateSynchronizableJobExecuterDecorator(
				new ErrorLoggingJobExecuter(new ExceptionHandlingJobExecuter(threadPooledJobExecuter(), new BackgroundTaskJobExceptionHandlingStrategy()), ComponentLogger())));
		}

		private void RegisterMemoryWatchingServices()
		{
			// Dump-on-termination, garbage collection on high usage and the megabyte limit all
			// come from the memory usage policy.
			ProactiveOutOfMemoryExceptionThrower = RegisterSingleton(() => 
				new ProactiveOutOfMemoryExceptionThrower(DelayedJobExecuter(), ComponentLogger(), CurrentTimeProvider(), 
					_memoryUsageLimitationPolicy().NeedCreateDumpOnTermination,	_memoryUsageLimitationPolicy().NeedCollectGarbageOnHighMemoryUsage)
			{
				MaximumAllowedMemorySizeInMegabytes = _memoryUsageLimitationPolicy().TerminationMemoryLimitInMegabytes
			});
			_eagerObjectsInitializer.Add(() => ProactiveOutOfMemoryExceptionThrower());
			// The third argument is the negation of LogMemoryUsageOnInformationLevel from the
			// policy.
			var memoryUsageLoggingDaemon = RegisterSingleton(() => new MemoryUsageLoggingDaemon(DelayedJobExecuter(), ComponentLogger(), !_memoryUsageLimitationPolicy().LogMemoryUsageOnInformationLevel));
			_eagerObjectsInitializer.Add(() => memoryUsageLoggingDaemon());
		}

		private void RegisterDelayedJobExecuter()
		{
			UnstoppableDelayedJobExecuter = RegisterSingleton(() => new DelayedJobExecuter(JobExecuter()));
			TimePollingDelayedJobExecuter = RegisterSingleton(() =>
				new TimePollingDelayedJobExecuter(UnstoppableDelayedJobExecuter(), TimeSpan.FromSeconds(1), CurrentTimeProvider()));
			// Not a separate singleton: each call forwards to the time polling executer.
			DelayedJobExecuter = () => TimePollingDelayedJobExecuter();
		}

		private void RegisterDataPathResolver()
		{
			// Data folder comes from the IProductFolders subset loaded through the configuration
			// manager.
			DataPathResolver = RegisterSingleton(() => new PathResolver(ConfigurationManager().Load<IProductFolders>().DataFolderPath));
		}

		private void RegisterCrashDumpCreatingUnhandledExceptionsHandler(IEagerObjectsInitializer eagerObjectsInitializer,
			Func<IProcessCrashStatisticsSender> processCrashStatisticsSender, Func<IProcessFailureEventSaver> processFailureEventSaver,
			Func<IProcessCrashStatisticsSender, IProcessFailureEventSaver, IProcessCrashHandler> processCrashHandlerGetter)
		{
			CrashDumpToProvidedDirectoryCreator = RegisterSingleton(CreateCrashDumpCreator);
			// Persistence configuration binds the handler's LogsFolder to
			// ILoggerFolderSettingsSubset.
			_logsFolderAwareCrashDumpCreatingUnhandledExceptionsHandler = Configuration.RegisterSingletonWithPersistenceManager(() =>
				{
					// With CreateCrashDumpOnUnhandledExceptions off, a null handler is returned
					// and no dump creator or crash handler is built.
					if (!ConfigurationManager().Load<IDebuggingSettings>().CreateCrashDumpOnUnhandledExceptions)
						return (ILogsFolderAwareCrashDumpCreatingUnhandledExceptionsHandler)new NullLogsFolderAwareCrashDumpCreatingUnhandledExceptionsHandler();

					// Crash handler is composed from the crash statistics sender and failure saver
					// singletons.
					return new LogsFolderAwareCrashDumpCreatingUnhandledExceptionsHandler(CrashDumpToProvidedDirectoryCreator(), GetUnhandledExceptionText(), 
						Infrastructure.InstallationPathResolver().GetInitialPath(), 
						processCrashHandlerGetter(processCrashStatisticsSender(), processFailureEventSaver()));
				},
				(configurator, wrapper) =>
				{
					configurator.AddPersistedProperty<ILoggerFolderSettingsSubset>(() => wrapper.LogsFolder, false);
				});
			// Eagerly created so unhandled exception handling is in place at startup.
			eagerObjectsInitializer.Add(() => _logsFolderAwareCrashDumpCreatingUnhandledExceptionsHandler());
		}
		private void RegisterSubsetVersionWatcher(IEnumerable<Type> monitoredSubsets)
		{
			// Typed by ConfigurationEventType and named with the default logging component id.
			var configurationLogger = RegisterSingleton(() => CreateComponentLogger<ConfigurationEventType>(_defaultLoggingComponentId));
			// SubsetUpdatingNotifier fills two parameters, and the delayed executer drives the
			// periodic version checks.
			var subsetsVersionWatcher = RegisterSingleton(() => new SubsetsVersionWatcher(
				new SubsetsVersionWatcherParams(SubsetUpdatingNotifier(), SubsetUpdatingNotifier(), DelayedJobExecuter(),
					new SubsetsVersionWatcherLogger(configurationLogger.Invoke(), new LoggerCryptographyCodecProvider()),
					ConfigurationManager(), TimeSpan.FromSeconds(_subsetVersionCheckPeriodInSeconds)), monitoredSubsets));
			// Eager so watching starts at startup without waiting for a first request.
			_eagerObjectsInitializer.Add(() => subsetsVersionWatcher());
		}
	}
}
