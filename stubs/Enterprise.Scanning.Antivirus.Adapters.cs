// Stand-in for the product's antivirus scanner pool adapters (namespace Enterprise.Scanning.Antivirus.Adapters): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.Common.Logging;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.Services.ServiceProcessManagement;

namespace Enterprise.Scanning.Antivirus.Adapters
{
    public class AntivirusScannerAdapterForPool : IProductAntivirusScanner
    {
        public AntivirusScannerAdapterForPool(IObjectsPool<IProductAntivirusScanner> pool, TimeSpan timeout, IServiceOutprocControllerWithState controller, ISupportInformationLogger logger)
        {
            Pool = pool;
            Timeout = timeout;
        }

        public IObjectsPool<IProductAntivirusScanner> Pool { get; }
        public TimeSpan Timeout { get; }
    }
}
