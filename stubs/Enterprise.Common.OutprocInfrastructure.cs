// Stand-in for the product's out-of-process infrastructure library (namespace Enterprise.Common.OutprocInfrastructure): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.Common.Logging;
using Enterprise.Common.PostMortemDebugging;
using Enterprise.Common.Services;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Common.Threading;

namespace Enterprise.Common.OutprocInfrastructure
{
    public interface IProcessKiller
    {
    }

    public interface IProcessTerminator
    {
    }

    public interface ITerminationWaiter
    {
    }

    public enum OutprocTimeoutBehaviour
    {
    }

    public class OutprocServiceProcessKillerByProcessTerminator : IProcessKiller
    {
        /// <summary>
        /// Only the timeout and dump creator are kept; the service provider, executer, logger,
        /// statistics sender and dump flag are ignored in this stub.
        /// </summary>
        public OutprocServiceProcessKillerByProcessTerminator(AspectedServiceProviderFromProcess serviceProviderFromProcess,
            ITimeoutingExecuter timeoutingExecuter, IComponentLogger<ProcessLifeCycleEvents> logger, TimeSpan terminationTimeout,
            ICrashDumpCreator crashDumpCreator, ISpecificComponentFailureStatisticsSender failureStatisticsSender,
            bool createDumpIfServiceIsStoppingTooLong)
        {
            TerminationTimeout = terminationTimeout;
            CrashDumpCreator = crashDumpCreator;
        }

        public TimeSpan TerminationTimeout { get; }

        public ICrashDumpCreator CrashDumpCreator { get; }
    }

    public class OutprocTerminator : IProcessTerminator, ITerminationWaiter
    {
        public OutprocTerminator()
        {
        }
    }

    public class RudeOutprocServiceProcessKiller : IProcessKiller
    {
        public RudeOutprocServiceProcessKiller()
        {
        }
    }
}
