// Stand-in for the product's service process management library (namespace Enterprise.Common.Services.ServiceProcessManagement): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Common.OutprocInfrastructure;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.PostMortemDebugging;
using Enterprise.Common.Services;
using Enterprise.Common.Services.ServiceProcessManagement.SafetyValve;
using Enterprise.Common.Threading;
using Enterprise.Common.Utilities;
using Enterprise.Ksc.Integration.Interfaces;

namespace Enterprise.Common.Services.ServiceProcessManagement
{
    public enum ProcessLifeCycleEvents
    {
    }

    public enum ProcessServiceInstanceControllerEvents
    {
    }

    public enum ScannerFallbackModeEvents
    {
    }

    public interface IProcessFailureEventSaver
    {
    }

    public interface IServiceHolderFactory
    {
    }

    public interface IServiceProcessStarter
    {
    }

    public interface ISpecificComponentFailureStatisticsSender
    {
    }

    public interface IProcessServiceInstanceController : IObjectsPool<IProvider>
    {
    }

    public interface IServiceOutprocControllerWithState : IProcessServiceInstanceController
    {
    }

    public class BasesDependentServiceProcessStarterDecorator : IServiceProcessStarter
    {
        public BasesDependentServiceProcessStarterDecorator(string serviceExecutableName, IServiceProcessStarter inner,
            EmptyBasesChecker emptyBasesChecker, string basesRelativePath)
        {
            Inner = inner;
            BasesRelativePath = basesRelativePath;
        }

        public IServiceProcessStarter Inner { get; }

        public string BasesRelativePath { get; }
    }

    public class EmptyBasesChecker
    {
        public EmptyBasesChecker(IPathResolver dataPathResolver)
        {
        }
    }

    public class FallbackedProcessServiceInstanceControllerWrapper : IProcessServiceInstanceController
    {
        public FallbackedProcessServiceInstanceControllerWrapper(FallbackedProcessServiceInstanceControllerWrapperParameters parameters)
        {
            Parameters = parameters;
        }

        public FallbackedProcessServiceInstanceControllerWrapperParameters Parameters { get; }
    }

    public class FallbackedProcessServiceInstanceControllerWrapperParameters
    {
        public FallbackedProcessServiceInstanceControllerWrapperParameters(IProcessServiceInstanceController instanceController,
            IServiceOutprocControllerWithState controllerWithState, FallbackManager fallbackManager,
            IComponentLogger<ScannerFallbackModeEvents> logger, ISupportInformationLogger supportInformationLogger,
            ThroughputSafetyValve safetyValve, IProductSpecificKscEventsNotifier<KscEventSettingsFactoryBase> kscEventsNotifier,
            string fallbackModeIsEnabledMessage)
        {
            InstanceController = instanceController;
            FallbackModeIsEnabledMessage = fallbackModeIsEnabledMessage;
        }

        public IProcessServiceInstanceController InstanceController { get; }

        public string FallbackModeIsEnabledMessage { get; }
    }

    public class MemoryUsageLimitationPolicy
    {
        public MemoryUsageLimitationPolicy(bool needCreateDumpOnTermination, int restartMemoryLimitInMegabytes,
            int terminationMemoryLimitInMegabytes, bool needCollectGarbageOnHighMemoryUsage, bool needCreateDumpOnRestart,
            bool logMemoryUsageOnInformationLevel)
        {
            NeedCreateDumpOnTermination = needCreateDumpOnTermination;
            TerminationMemoryLimitInMegabytes = terminationMemoryLimitInMegabytes;
            NeedCollectGarbageOnHighMemoryUsage = needCollectGarbageOnHighMemoryUsage;
            LogMemoryUsageOnInformationLevel = logMemoryUsageOnInformationLevel;
        }

        public bool NeedCreateDumpOnTermination { get; }

        public bool NeedCollectGarbageOnHighMemoryUsage { get; }

        public int TerminationMemoryLimitInMegabytes { get; }

        public bool LogMemoryUsageOnInformationLevel { get; }
    }

    public class MemoryUsageLimitingProcessRestarter
    {
        public MemoryUsageLimitingProcessRestarter(IServiceOutprocControllerWithState controller,
            ISupportInformationLogger supportInformationLogger, IDelayedJobExecuter delayedJobExecuter,
            MemoryUsageLimitationPolicy policy, string serviceExecutableName, FallbackManager fallbackManager,
            ISpecificComponentFailureStatisticsSender failureStatisticsSender)
        {
        }
    }

    public class MemoryUsageLoggingDaemon
    {
        public MemoryUsageLoggingDaemon(IDelayedJobExecuter delayedJobExecuter, IComponentLogger logger, bool logOnVerboseLevel)
        {
        }
    }

    public class MultipleProcessServiceOutprocController : IServiceOutprocControllerWithState
    {
        public MultipleProcessServiceOutprocController(IServiceProcessStarter processStarter,
            AspectedServiceProviderFromProcess serviceProviderFromProcess, IProcessKiller processKiller,
            ICrashDumpCreator crashDumpCreator, IComponentLogger<ProcessServiceInstanceControllerEvents> logger,
            int maxServiceUsageCount, IJobExecuter jobExecuter, ISpecificComponentFailureStatisticsSender failureStatisticsSender,
            IProcessFailureEventSaver processFailureEventSaver)
        {
            ProcessStarter = processStarter;
            ProcessKiller = processKiller;
            MaxServiceUsageCount = maxServiceUsageCount;
        }

        public IServiceProcessStarter ProcessStarter { get; }

        public IProcessKiller ProcessKiller { get; }

        public int MaxServiceUsageCount { get; }
    }

    public class ProactiveOutOfMemoryExceptionThrower
    {
        public ProactiveOutOfMemoryExceptionThrower(IDelayedJobExecuter delayedJobExecuter, IComponentLogger logger,
            ICurrentTimeProvider currentTimeProvider, bool needCreateDumpOnTermination, bool needCollectGarbageOnHighMemoryUsage)
        {
        }

        public int MaximumAllowedMemorySizeInMegabytes { get; set; }
    }

    public class ServiceHolderFactory : IServiceHolderFactory
    {
        public ServiceHolderFactory(IServiceProcessStarter processStarter, AspectedServiceProviderFromProcess serviceProviderFromProcess,
            IProcessKiller processKiller, ICrashDumpCreator crashDumpCreator, int maxServiceUsageCount, IProcessKiller rudeProcessKiller)
        {
            ProcessStarter = processStarter;
            ProcessKiller = processKiller;
        }

        public IServiceProcessStarter ProcessStarter { get; }

        public IProcessKiller ProcessKiller { get; }
    }

    public class ServiceProcessStarter : IServiceProcessStarter
    {
        public ServiceProcessStarter(string serviceExecutablePath, TimeSpan startTimeout, ITimeoutingExecuter timeoutingExecuter,
            IComponentLogger<ProcessLifeCycleEvents> logger, ICrashDumpCreator crashDumpCreator, IGuard serviceStartGuard,
            ISpecificComponentFailureStatisticsSender failureStatisticsSender)
        {
            ServiceExecutablePath = serviceExecutablePath;
            StartTimeout = startTimeout;
        }

        public string ServiceExecutablePath { get; }

        public TimeSpan StartTimeout { get; }
    }

    public class SingleProcessServiceOutprocController : IServiceOutprocControllerWithState
    {
        public SingleProcessServiceOutprocController(IJobExecuter jobExecuter, IComponentLogger<ProcessServiceInstanceControllerEvents> logger,
            OutprocTimeoutBehaviour timeoutBehaviour, IServiceHolderFactory serviceHolderFactory,
            ISpecificComponentFailureStatisticsSender failureStatisticsSender, IProcessFailureEventSaver processFailureEventSaver,
            bool autoRecoveryMode)
        {
            ServiceHolderFactory = serviceHolderFactory;
        }

        public IServiceHolderFactory ServiceHolderFactory { get; }
    }

    public class SynchronizedServiceProcessStarter : IServiceProcessStarter
    {
        public SynchronizedServiceProcessStarter(IServiceProcessStarter inner, IReadWriteGuard guard)
        {
            Inner = inner;
        }

        public IServiceProcessStarter Inner { get; }
    }

    public class TimeoutingProcessServiceInstanceController : IProcessServiceInstanceController
    {
        public TimeoutingProcessServiceInstanceController(IServiceOutprocControllerWithState controller,
            ITimeoutingExecuter timeoutingExecuter, IJobExecuter jobExecuter)
        {
            Controller = controller;
        }

        public IServiceOutprocControllerWithState Controller { get; }
    }
}

namespace Enterprise.Eka
{
}

namespace Enterprise.Eka.Interfaces.Service.ProcessManagement
{
}
