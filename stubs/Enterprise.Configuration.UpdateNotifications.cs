// Stand-in for the product's configuration update notifications library (namespace Enterprise.Configuration.UpdateNotifications): a small replacement written for this layer, not the product's code.
using System;
using System.Collections.Generic;
using Enterprise.Common.Threading;
using Enterprise.Configuration.Logging;

namespace Enterprise.Configuration.UpdateNotifications
{
    public interface IAfterSubsetUpdatedEventSource
    {
    }

    public class SubsetUpdatingNotifier
    {
        public SubsetUpdatingNotifier()
        {
        }
    }

    public class SubsetsVersionWatcherParams
    {
        public SubsetsVersionWatcherParams(SubsetUpdatingNotifier subsetUpdatingNotifier, SubsetUpdatingNotifier afterSubsetUpdatedNotifier, IDelayedJobExecuter delayedJobExecuter, SubsetsVersionWatcherLogger logger, IConfigurationManager configurationManager, TimeSpan checkPeriod)
        {
        }
    }

    public class SubsetsVersionWatcher
    {
        public SubsetsVersionWatcher(SubsetsVersionWatcherParams parameters, IEnumerable<Type> monitoredSubsets)
        {
        }
    }
}
