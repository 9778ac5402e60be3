// Stand-in for the product's threading library (namespace Enterprise.Common.Threading): a small replacement written for this layer, not the product's code.
using Enterprise.Common.Logging;

namespace Enterprise.Common.Threading
{
    public interface IJobExecuter
    {
    }

    public interface IDelayedJobExecuter
    {
    }

    public interface IGuard
    {
    }

    public interface IReadWriteGuard
    {
    }

    public interface ITimeoutingExecuter
    {
    }

    public class BackgroundTaskJobExceptionHandlingStrategy
    {
        public BackgroundTaskJobExceptionHandlingStrategy()
        {
        }
    }

    public class CurrentProcessThreadsLogger
    {
        public CurrentProcessThreadsLogger(IComponentLogger logger)
        {
        }
    }

    public class DelayedJobExecuter
    {
        public DelayedJobExecuter(IJobExecuter jobExecuter)
        {
        }
    }

    public class SynchronizableJobExecuterFactory
    {
        public SynchronizableJobExecuterFactory(CurrentProcessThreadsLogger threadsLogger)
        {
        }

        public IJobExecuter CreateSynchronizableJobExecuterDecorator(IJobExecuter jobExecuter)
        {
            return jobExecuter;
        }
    }

    public class ErrorLoggingJobExecuter : IJobExecuter
    {
        public ErrorLoggingJobExecuter(IJobExecuter jobExecuter, IComponentLogger logger)
        {
        }
    }

    public class ExceptionHandlingJobExecuter : IJobExecuter
    {
        public ExceptionHandlingJobExecuter(IJobExecuter jobExecuter, BackgroundTaskJobExceptionHandlingStrategy strategy)
        {
        }
    }

    public class ThreadPooledJobExecuter : IJobExecuter
    {
        public ThreadPooledJobExecuter()
        {
        }
    }
}

namespace Enterprise.Common.Time
{
}
