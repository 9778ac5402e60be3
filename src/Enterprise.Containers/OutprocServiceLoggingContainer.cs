/*
 * Builds the logging services of an out-of-process service as deferred factories and exposes them
 * through ILoggingLiteContainer. Each service is a lambda handed to RegisterSingleton or to
 * RegisterSingletonWithPersistenceManager on the configuration container. Later lambdas call the
 * delegates returned by earlier ones, so no object is created while the constructor runs. Trace
 * listeners feed a core Logger, and a decorator driven by persisted verbose settings wraps it.
 * Component, verbose, support and interop loggers, interceptors and the memory-log flusher are all
 * derived from that chain. Interop logging takes the core logger directly instead of the decorated
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using Enterprise.AI.Interop;
using Enterprise.Common;
using Enterprise.Common.Aop;
using Enterprise.Common.Interop.Interfaces;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Logging;
using Enterprise.Common.Logging.ExecutionContext;
using Enterprise.Common.Logging.Reactive;
using Enterprise.Common.PostMortemDebugging;
using Enterprise.Common.Services;
using Enterprise.Common.Utilities;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Logging;
using Enterprise.Logging;
using Enterprise.Logging.Aop;
using Enterprise.Logging.ComponentLogging;
using Enterprise.Logging.TraceListeners;

namespace Enterprise.Containers
{
  public sealed class OutprocServiceLoggingContainer : LiteContainerBase, ILoggingLiteContainer
  {
    private readonly Func<string, IComponentLogger> _createNormalLoggerForLoggingInterceptor;
    /// <summary>
    /// Holds the registered delegate rather than the caller's, so component loggers built later all
    /// go through the registration.
    /// </summary>
    private readonly Func<IEventIdResolverProvider> _eventIdResolverProvider;
    private readonly Func<TimeSpan> _logPathFallbackInterval;
    private readonly Func<IShouldLogVerboseDescriber> _shouldLogVerboseDescriber;

    public OutprocServiceLoggingContainer( ILiteContainerContentManager container,
                                           OutprocServiceBaseInfrastructureContainer infrastructure,
                                           OutprocServiceConfigurationContainer configuration,
                                           String defaultLoggingComponentId,
                                           Func<LoggerConfiguration> loggerConfiguration,
                                           Func<IEventIdResolverProvider> getEventIdResolverProvider,
                                           Func<ITraceListener> getEventLogTraceListener,
                                           Func<String, IComponentLogger> createNormalLoggerForLoggingInterceptor,
                                           Func<IEnumerable<Type>> getIgnoredForMemoryLogFlusherExceptions,
                                           Boolean shouldWriteOnlyErrors,
                                           Func<object> getLogHeader,
                                           Boolean shouldLogRtEventsOnProd = true,
                                           Boolean shouldAnonymizeLog = false,
                                           Boolean isJsonLogEnabled = false ) : base( container )
    {
      // Registers the caller's factory, which is invoked only when the returned delegate is first
      // called.
      _eventIdResolverProvider = RegisterSingleton( getEventIdResolverProvider );

      // The first lambda names the field being assigned and is only passed along, so this
      // assignment never reads the field. The second lambda supplies
      // LoggingConstants.DefaultLogPathFallbackInterval as the default.
      _logPathFallbackInterval =
        container.RegisterOverridableSingleton( () => _logPathFallbackInterval, () => LoggingConstants.DefaultLogPathFallbackInterval );

      // Both rolling listeners below call this one delegate. The lambda reads
      // _logPathFallbackInterval, which was assigned just above.
      var loggingFallbackManager = RegisterSingleton( () => new FallbackManager( _logPathFallbackInterval(),
                                                                                 infrastructure.CurrentTimeProvider() ) );

      // Registers the plain-text product log listener. Its LoggerFolderSettingsSubset and
      // DebuggingSettings are set up as persisted properties, so they come from configuration
      // rather than from the constructor arguments.
      var rollingFileTraceListener =
        configuration.RegisterSingletonWithPersistenceManager( () =>
                                                               new ConfigurableRollingFileTraceListener( loggerConfiguration(),
                                                                                                         TextFormatterFactory.CreateOrdinalProductLogFormatter(),
                                                                                                         getLogHeader(),
                                                                                                         infrastructure.CurrentTimeProvider(),
                                                                                                         Encoding.UTF8,
                                                                                                         new EmptyComponentLogger(),
                                                                                                         loggingFallbackManager(),
                                                                                                         infrastructure.ResourceProvider(),
                                                                                                         PathResolverExtension.GetInitialPath( infrastructure.InstallationPathResolver() ) ),
                                                               ( configurer, traceListener ) =>
                                                               configurer.AddPersistedProperty( () => traceListener.LoggerFolderSettingsSubset )
                                                                 .AddPersistedProperty( () => traceListener.DebuggingSettings ) );

      // Registers the JSON listener. Its configuration copies the prefix, relative path and
      // time-roll settings from loggerConfiguration(), calling that delegate four times. It
      // overrides the extension to ".json" and the inner folder to "json", and it passes an empty
      // header where the text listener uses getLogHeader().
      var rollingJsonTraceListener =
        configuration.RegisterSingletonWithPersistenceManager( () =>
                                                               new ConfigurableRollingFileTraceListener( new LoggerConfiguration
                                                                                                           {
                                                                                                             LogNamePrefix = loggerConfiguration().LogNamePrefix,
                                                                                                             RelativeLogPath = loggerConfiguration().RelativeLogPath,
                                                                                                             LogExtensionWithDot = ".json",
                                                                                                             IsRollByTimeActivated = loggerConfiguration().IsRollByTimeActivated,
                                                                                                             TimeRollIntervalInDays = loggerConfiguration().TimeRollIntervalInDays,
                                                                                                             InnerLogFolderName = "json"
                                                                                                           },
                                                                                                         TextFormatterFactory.CreateJsonProductLogFormatter(),
                                                                                                         string.Empty,
                                                                                                         infrastructure.CurrentTimeProvider(),
                                                                                                         Encoding.UTF8,
                                                                                                         new EmptyComponentLogger(),
                                                                                                         loggingFallbackManager(),
                                                                                                         infrastructure.ResourceProvider(),
                                                                                                         PathResolverExtension.GetInitialPath( infrastructure.InstallationPathResolver() ) ),

                                                               ( configurer, traceListener ) =>
                                                               configurer.AddPersistedProperty( () => traceListener.LoggerFolderSettingsSubset )
                                                                 .AddPersistedProperty( () => traceListener.DebuggingSettings ) );

      var postMortemAnalysisFacilitatingTraceListener =
        RegisterSingleton( () => new PostMortemAnalysisFacilitatingTraceListener( TextFormatterFactory.CreateOrdinalProductLogFormatter() ) );

      // Aggregates the four listeners. When isJsonLogEnabled is false, a NothingDoingTraceListener
      // fills the fourth slot, so no JSON listener is ever created and the array keeps four
      // entries.
      var loggerImplementation = RegisterSingleton( () => new Logger( new AggregateTraceListener( new ITraceListener[]
                                                                                                  {
                                                                                                    getEventLogTraceListener(),
                                                                                                    rollingFileTraceListener(),
                                                                                                    postMortemAnalysisFacilitatingTraceListener(),
                                                                                                    isJsonLogEnabled ? rollingJsonTraceListener() : new NothingDoingTraceListener()
                                                                                                  } ),
                                                                      true ) );

      // The verbose-logging describer keeps its Configuration as a persisted property. The
      // decorator below, every verbose logger and the reactive events logger all read from it.
      _shouldLogVerboseDescriber = configuration.RegisterSingletonWithPersistenceManager( () => new ShouldLogVerboseDescriber<ILoggerSettingsSubset2>(),
                                                                                          ( configurer, item ) =>
                                                                                          configurer.AddPersistedProperty( () => item.Configuration ) );

      // The decorator combines the describer, the core logger and shouldWriteOnlyErrors. Logger
      // exposes it, so every logger made by CreateComponentLogger writes through it.
      var configurableLogger = RegisterSingleton( () => new ConfigurableLoggerDecorator( _shouldLogVerboseDescriber(),
                                                                                         loggerImplementation(),
                                                                                         shouldWriteOnlyErrors ) );

      Logger = RegisterSingleton<ILogger>( () => configurableLogger() );
      // Builds its component logger through CreateComponentLogger<SupportInformationEvent>, which
      // reads Logger() and so writes through the decorator.
      SupportInformationLogger = RegisterSingleton<ISupportInformationLogger>( () =>
                                                      new SupportInformationLogger( CreateComponentLogger<SupportInformationEvent>(
                                                                                                                                    defaultLoggingComponentId ) ) );
      // Stored here because the interceptor factories invoke it, and they run only when the aspect
      // applier or a CreateLoggingInterceptor result is called.
      _createNormalLoggerForLoggingInterceptor = createNormalLoggerForLoggingInterceptor;

      var componentIdAwareComponentLogger = RegisterSingleton( () => CreateComponentLogger( defaultLoggingComponentId ) );
      // Wraps the registered delegate so that the property exposes it with the IComponentLogger
      // return type.
      ComponentLogger = () => componentIdAwareComponentLogger();

      var memoryLogDumper = RegisterSingleton<IMemoryLogDumper>( () => new MemoryLogDumper() );

      // Takes loggerImplementation directly, so interop messages skip the configurable decorator.
      var componentLoggerForInterop = RegisterSingleton<IComponentLogger>( () => new ComponentLogger( loggerImplementation(),
                                                                                                      _eventIdResolverProvider(),
                                                                                                      defaultLoggingComponentId ) );
      var interopLogger = RegisterSingleton<IInteropLogger>( () =>
                                             {
                                               // With anonymizing on, the interop logger is wrapped
                                               // by AnonymizedLoggerDecorator. That decorator's
                                               // TextAnonymizer reports through ComponentLogger(),
                                               // which uses the decorated logger.
                                               var logger = shouldAnonymizeLog ? new AnonymizedLoggerDecorator( componentLoggerForInterop(), new TextAnonymizer( ComponentLogger() ) ) : componentLoggerForInterop();
                                               return new InteropLoggerAdapterForComponentLogger( logger );
                                             } );

      var minimumVerboseLogFlushInterval = RegisterSingleton( () => TimeSpan.FromMinutes(1) );
      // The flusher dumps memory logs to the interop logger and is configured with the one-minute
      // value registered just above.
      MemoryLogFlusher = RegisterSingleton<IMemoryLogFlusher>( () =>
                                            new MemoryLogFlusher( memoryLogDumper(),
                                                                  interopLogger(),
                                                                  infrastructure.CurrentTimeProvider(),
                                                                  minimumVerboseLogFlushInterval() ) );

      // Each service gets two interceptor factories in array order. The first flushes in-memory
      // verbose logs on errors, except for the exception types that
      // getIgnoredForMemoryLogFlusherExceptions() returns. The second logs calls under
      // defaultLoggingComponentId.
      LoggingAspectApplier =
        RegisterSingleton<IAspectApplier>( () => new AspectApplier( new Func<Object, IMethodInterceptor>[]
                                                    {
                                                      service =>
                                                      new InMemoryVerboseLogFlushingOnErrorInterceptor( service,
                                                                                                        MemoryLogFlusher(),
                                                                                                        getIgnoredForMemoryLogFlusherExceptions() ),
                                                      CreateLoggingInterceptor( defaultLoggingComponentId )
                                                    } ) );

      ExecutionContextManager = RegisterSingleton<IExecutionContextManager>( () => new ExecutionContextManager() );

      // Turns the describer into a verbose check for defaultLoggingComponentId. It passes
      // shouldLogRtEventsOnProd through, which defaults to true.
      ReactiveEventsProductLogger = RegisterSingleton( () => new ReactiveEventsProductLogger( SupportInformationLogger(),
                                                                                              infrastructure.CurrentTimeProvider(),
                                                                                              _shouldLogVerboseDescriber().CreateIsVerboseLoggingEnabledForCategory( defaultLoggingComponentId ),
                                                                                              100,
                                                                                              60,
                                                                                              shouldLogRtEventsOnProd ) );
    }

    #region Методы

    /// <summary>
    /// Each call of the returned delegate builds a new LoggingInterceptor for the given service.
    /// The interceptor gets a fresh verbose logger and a normal logger from the factory supplied at
    /// construction.
    /// </summary>
    public Func<Object, IMethodInterceptor> CreateLoggingInterceptor( String loggingComponentId )
    {
      return service => new LoggingInterceptor( service, CreateVerboseLogger( loggingComponentId ), _createNormalLoggerForLoggingInterceptor( loggingComponentId ),false);
    }

    /// <summary>
    /// Builds a new component logger for the id, then wraps it in a verbose logger governed by the
    /// shared describer.
    /// </summary>
    public IVerboseLogger CreateVerboseLogger( String componentId ) { return CreateVerboseLoggerForComponent( CreateComponentLogger( componentId ), componentId ); }
    /// <summary>
    /// Creates a new instance on every call, unlike the ComponentLogger property, which goes
    /// through its registration. The instance writes through Logger(), the decorated logger.
    /// </summary>
    public IComponentIdAwareComponentLogger CreateComponentLogger( String loggingComponentId ) { return new ComponentLogger( Logger(), _eventIdResolverProvider(), loggingComponentId ); }
    /// <summary>
    /// Same as the non-generic overload, with the event type T constrained to a struct.
    /// </summary>
    public IComponentIdAwareComponentLogger<T> CreateComponentLogger<T>( String loggingComponentId ) where T : struct { return new ComponentLogger<T>( Logger(), _eventIdResolverProvider(), loggingComponentId ); }

    private IVerboseLogger CreateVerboseLoggerForComponent( IComponentLogger logger, String componentId )
    {
      return LoggingInterceptorFactory.CreateVerboseLoggerForComponent( _shouldLogVerboseDescriber(),
                                                                        componentId,
                                                                        logger );
    }

    #endregion

    #region Свойства, реализующие интерфейс ILoggingLiteContainer

    public Func<ILogger> Logger { get; }
    public Func<IComponentLogger> ComponentLogger { get; }
    /// <summary>
    /// Not registered, so each call of the returned delegate creates a new DummyEventLogLogger. The
    /// event-log trace listener given to the constructor is used only inside the aggregate
    /// listener.
    /// </summary>
    public Func<IEventLogLogger> EventLog { get { return () => new DummyEventLogLogger(); } }
    public Func<IAspectApplier> LoggingAspectApplier { get; }
    public Func<IMemoryLogFlusher> MemoryLogFlusher { get; }
    public Func<IExecutionContextManager> ExecutionContextManager { get; }
    public Func<ISupportInformationLogger> SupportInformationLogger { get; }
    public Func<IReactiveEventsProductLogger> ReactiveEventsProductLogger { get; }

    #endregion
  }
}
