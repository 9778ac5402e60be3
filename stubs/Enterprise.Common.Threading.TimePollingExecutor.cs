// Stand-in for the product's time-polling executer (namespace Enterprise.Common.Threading.TimePollingExecutor): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.Common;

namespace Enterprise.Common.Threading.TimePollingExecutor
{
    public class TimePollingDelayedJobExecuter : IDelayedJobExecuter
    {
        public TimePollingDelayedJobExecuter(DelayedJobExecuter delayedJobExecuter, TimeSpan pollingPeriod, ICurrentTimeProvider currentTimeProvider)
        {
        }
    }
}
