// Stand-in for the product's native crash dump library (namespace Enterprise.Common.Interop.PostMortemDebugging): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.Common.Interop.Interfaces;
using Enterprise.Common.PostMortemDebugging;

namespace Enterprise.Common.Interop.PostMortemDebugging
{
    public class CrashDumpCreatingUnhandledExceptionsHandler
    {
        public CrashDumpCreatingUnhandledExceptionsHandler(ICrashDumpToProvidedDirectoryCreator crashDumpCreator, IInteropLogger logger,
            string unhandledExceptionFilterLogMessage, Func<string> getDumpFolder, IProcessCrashHandler processCrashHandler)
        {
        }

        public void Dispose()
        {
        }
    }

    public class CrashDumpCreator : ICrashDumpToProvidedDirectoryCreator
    {
        public CrashDumpCreator(IInteropLogger logger)
        {
        }
    }
}
