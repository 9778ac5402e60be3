// Stand-in for the product's job scheduling library (namespace Enterprise.Common.Scheduling): a small replacement written for this layer, not the product's code.
using Enterprise.Common.Threading;
using Enterprise.Common.Threading.TimePollingExecutor;

namespace Enterprise.Common.Scheduling
{
    public interface IScheduleDrivenJobsSupervisor
    {
    }

    public class ScheduleDrivenJobsSupervisor : IScheduleDrivenJobsSupervisor
    {
        public ScheduleDrivenJobsSupervisor(SynchronizableJobExecuterFactory jobExecuterFactory, TimePollingDelayedJobExecuter delayedJobExecuter)
        {
        }
    }
}
