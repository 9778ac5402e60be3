// Stand-in for the product's logging aspects library (namespace Enterprise.Logging.Aop): a small replacement written for this layer, not the product's code.
using System;
using System.Collections.Generic;
using Enterprise.Common.Aop;
using Enterprise.Common.Logging;

namespace Enterprise.Logging.Aop
{
    public class InMemoryVerboseLogFlushingOnErrorInterceptor : IMethodInterceptor
    {
        public InMemoryVerboseLogFlushingOnErrorInterceptor(object service, IMemoryLogFlusher memoryLogFlusher, IEnumerable<Type> ignoredExceptions)
        {
        }
    }

    public class LoggingInterceptor : IMethodInterceptor
    {
        public LoggingInterceptor(object service, IVerboseLogger verboseLogger, IComponentLogger componentLogger, bool isEnabled)
        {
        }
    }

    public static class LoggingInterceptorFactory
    {
        public static IVerboseLogger CreateVerboseLoggerForComponent(IShouldLogVerboseDescriber shouldLogVerboseDescriber, string componentId, IComponentLogger componentLogger)
        {
            return new ComponentVerboseLogger();
        }

        private sealed class ComponentVerboseLogger : IVerboseLogger
        {
        }
    }
}
