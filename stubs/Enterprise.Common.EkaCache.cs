// Stand-in for the product's EKA objects cache library (namespace Enterprise.Common.EkaCache): a small replacement written for this layer, not the product's code.
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Common.Threading;

namespace Enterprise.Common.EkaCache
{
    public interface IObjectsCache
    {
    }

    public class ObjectsCache : IObjectsCache
    {
        public ObjectsCache(IDelayedJobExecuter delayedJobExecuter, ICurrentTimeProvider currentTimeProvider, IComponentLogger logger, int maxSize, int maxCount)
        {
        }
    }
}
