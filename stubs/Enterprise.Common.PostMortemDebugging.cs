// Stand-in for the product's post-mortem debugging library (namespace Enterprise.Common.PostMortemDebugging): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.Common;
using Enterprise.Logging;

namespace Enterprise.Common.PostMortemDebugging
{
    public interface ICrashDumpCreator
    {
    }

    public interface IProcessCrashHandler
    {
    }

    public interface IProcessCrashStatisticsSender
    {
    }

    public class CrashWithCurrentProcessDumpCreator : ICrashDumpCreator
    {
        public CrashWithCurrentProcessDumpCreator(ICrashDumpCreator inner)
        {
            Inner = inner;
        }

        public ICrashDumpCreator Inner { get; }
    }

    public class InfrequentCrashDumpCreator : ICrashDumpCreator
    {
        /// <summary>
        /// The interval and time provider are dropped in this stub; only the inner creator is kept.
        /// </summary>
        public InfrequentCrashDumpCreator(ICrashDumpCreator inner, TimeSpan dumpCreationInterval, ICurrentTimeProvider currentTimeProvider)
        {
            Inner = inner;
        }

        public ICrashDumpCreator Inner { get; }
    }

    public class ProcessCrashWithLogsStatisticsSender : IProcessCrashStatisticsSender
    {
        public ProcessCrashWithLogsStatisticsSender(IProcessCrashStatisticsSender inner, IMemoryLogBufferReader memoryLogBufferReader)
        {
        }
    }
}
