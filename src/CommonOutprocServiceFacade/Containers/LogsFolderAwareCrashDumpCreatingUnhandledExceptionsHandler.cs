/*
 * Wraps the interop crash-dump handler so that crash dumps go to the configured logs folder.
 * Install path placeholders in that folder are filled in with the install path. The wrapped
 * handler receives GetDumpFolder as a callback, so the folder is computed at dump time, not at
 * construction. LogsFolder is set after construction, so it can change until a dump happens.
 */
using System;
using Enterprise.Common.Interop.Interfaces;
using Enterprise.Common.Logging;
using Enterprise.Common.PostMortemDebugging;
using Enterprise.Configuration.Subsets.Logging;

namespace Enterprise.Containers
{
    public sealed class LogsFolderAwareCrashDumpCreatingUnhandledExceptionsHandler
        : ILogsFolderAwareCrashDumpCreatingUnhandledExceptionsHandler, IDisposable
    {
        private readonly string _installPath;
        private readonly Enterprise.Common.Interop.PostMortemDebugging.CrashDumpCreatingUnhandledExceptionsHandler _wrappedHandler;

        public LogsFolderAwareCrashDumpCreatingUnhandledExceptionsHandler(
            ICrashDumpToProvidedDirectoryCreator crashDumper,
            string unhandledExceptionFilterLogMessage,
            string installPath,
            IProcessCrashHandler processCrashHandler)
        {
            _installPath = installPath;
            _wrappedHandler = new Enterprise.Common.Interop.PostMortemDebugging.CrashDumpCreatingUnhandledExceptionsHandler(
                crashDumper,
                new NullInteropLogger(),
                unhandledExceptionFilterLogMessage,
                GetDumpFolder,
                processCrashHandler);
        }

        /// <summary>
        /// This must be assigned before the wrapped handler asks for a dump folder, because
        /// GetDumpFolder dereferences it without a null check.
        /// </summary>
        public ILoggerFolderSettingsSubset LogsFolder { get; set; }

        /// <summary>
        /// The install path is injected into the folder path each time this is called, so it
        /// reflects the current LogsFolder value.
        /// </summary>
        public string GetDumpFolder()
        {
            return LoggingUtils.InjectInstallationPathPlaceholder(LogsFolder.LogsFolderPath, _installPath);
        }

        public void Dispose()
        {
            _wrappedHandler?.Dispose();
        }
    }
}
