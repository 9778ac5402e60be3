// Stand-in for the product's licensing status library (namespace Enterprise.Licensing.LicensingStatus): a small replacement written for this layer, not the product's code.
using System;
using System.Collections.Generic;
using Enterprise.Common.Licensing;
using Enterprise.Common.Logging;
using Enterprise.Common.Threading;
using Enterprise.Configuration;
using Enterprise.Configuration.UpdateNotifications;

namespace Enterprise.Licensing.LicensingStatus
{
    public interface ILicensingStatusProvider
    {
    }

    public interface ILicensingStatusRefresher
    {
    }

    public class LicensingStatusChangedEventManager
    {
        public LicensingStatusChangedEventManager()
        {
        }
    }

    public class LicensingStatusProviderWithCaching : ILicensingStatusProvider, ILicensingStatusRefresher
    {
        public LicensingStatusProviderWithCaching(
            ILicensingStatusProvider inner,
            LicensingStatusChangedEventManager statusManager,
            IAfterSubsetUpdatedEventSource subsetUpdatedEventSource,
            IEnumerable<Type> licensingDependentSubsetTypes,
            IDelayedJobExecuter delayedJobExecuter,
            IComponentLogger<LicensingEventType> logger,
            IConfigurationLoader configurationLoader,
            TimeSpan cachingPeriod,
            IJobExecuter jobExecuter)
        {
            Inner = inner;
            StatusManager = statusManager;
        }

        public ILicensingStatusProvider Inner { get; }

        public LicensingStatusChangedEventManager StatusManager { get; }
    }
}
