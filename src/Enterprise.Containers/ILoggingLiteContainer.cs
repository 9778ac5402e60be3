/*
 * Declares a factory that creates component loggers for a given component identifier, typed by a
 * struct event type.
 */
using Enterprise.Common.Logging;

namespace Enterprise.Containers
{
    public interface ILoggingLiteContainer
    {
        IComponentIdAwareComponentLogger<T> CreateComponentLogger<T>(string loggingComponentId) where T : struct;
    }
}
