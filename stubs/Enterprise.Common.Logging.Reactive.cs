// Stand-in for the product's reactive events logging library (namespace Enterprise.Common.Logging.Reactive): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.Common;
using Enterprise.Common.Logging;

namespace Enterprise.Common.Logging.Reactive
{
    public interface IReactiveEventsProductLogger
    {
    }

    public class ReactiveEventsProductLogger : IReactiveEventsProductLogger
    {
        public ReactiveEventsProductLogger(ISupportInformationLogger supportInformationLogger,
            ICurrentTimeProvider currentTimeProvider,
            Func<bool> isVerboseLoggingEnabled,
            int maxEventsCount,
            int periodInSeconds,
            bool shouldLogRtEventsOnProd)
        {
        }
    }
}

namespace Enterprise.Common.Reactive
{
}
