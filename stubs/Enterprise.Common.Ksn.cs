// Stand-in for the product's KSN client library (namespace Enterprise.Common.Ksn): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.Common.Logging;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Eka.Interfaces.ZufLight;

namespace Enterprise.Common.Ksn
{
    public interface IKsnStateChangeNotifier
    {
    }

    public class KsnPathProvider
    {
        public KsnPathProvider(string ksnDataPath, KsnProductInfo ksnProductInfo)
        {
        }
    }

    public class KsnProductInfo
    {
        public KsnProductInfo(string productName)
        {
        }
    }

    public class ZufLightStatisticsSenderAdapterForPool : IZufLightStatisticsSender
    {
        /// <summary>
        /// The controller and logger are ignored in this stub; only the pool and timeout are
        /// stored.
        /// </summary>
        public ZufLightStatisticsSenderAdapterForPool(IObjectsPool<IZufLightStatisticsSender> pool, IServiceOutprocControllerWithState controller, ISupportInformationLogger logger, TimeSpan timeout)
        {
            Pool = pool;
            Timeout = timeout;
        }

        public IObjectsPool<IZufLightStatisticsSender> Pool { get; }
        public TimeSpan Timeout { get; }
    }
}
