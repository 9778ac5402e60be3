/*
 * Exposes a settable logs folder setting and a way to read the dump folder.
 */
using Enterprise.Configuration.Subsets.Logging;

namespace Enterprise.Containers
{
    public interface ILogsFolderAwareCrashDumpCreatingUnhandledExceptionsHandler
    {
        ILoggerFolderSettingsSubset LogsFolder { get; set; }

        string GetDumpFolder();
    }
}
