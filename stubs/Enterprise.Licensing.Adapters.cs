// Stand-in for the product's licensing adapters library (namespace Enterprise.Licensing.Adapters): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.Common.Licensing;
using Enterprise.Common.Logging;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.Services.ServiceProcessManagement;

namespace Enterprise.Licensing.Adapters
{
    public class LicensingProviderAdapterForPool<TService> : ILicensingProvider
    {
        public LicensingProviderAdapterForPool(
            IObjectsPool<TService> pool,
            IServiceOutprocControllerWithState controller,
            ISupportInformationLogger logger,
            TimeSpan timeout)
        {
            Pool = pool;
            Timeout = timeout;
        }

        public IObjectsPool<TService> Pool { get; }

        public TimeSpan Timeout { get; }
    }
}
