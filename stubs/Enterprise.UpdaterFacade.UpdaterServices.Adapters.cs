// Stand-in for the product's updater service pool adapters (namespace Enterprise.UpdaterFacade.UpdaterServices.Adapters): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.Common.Logging;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.Services.ServiceProcessManagement;

namespace Enterprise.UpdaterFacade.UpdaterServices.Adapters
{
    public class BasesInformationServiceAdapterForPool<TService> : IBasesInformationService
    {
        public BasesInformationServiceAdapterForPool(IObjectsPool<TService> pool, IServiceOutprocControllerWithState controller, ISupportInformationLogger logger, TimeSpan timeout)
        {
            Pool = pool;
            Timeout = timeout;
        }

        public IObjectsPool<TService> Pool { get; }
        public TimeSpan Timeout { get; }
    }

    public class UpdateServiceAdapterForPool : IUpdateService
    {
        public UpdateServiceAdapterForPool(IObjectsPool<IUpdateService> pool, IServiceOutprocControllerWithState controller, ISupportInformationLogger logger, TimeSpan timeout)
        {
            Pool = pool;
            Timeout = timeout;
        }

        public IObjectsPool<IUpdateService> Pool { get; }
        public TimeSpan Timeout { get; }
    }
}
