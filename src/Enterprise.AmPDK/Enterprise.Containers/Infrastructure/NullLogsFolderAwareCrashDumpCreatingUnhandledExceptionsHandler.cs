/*
 * Implements the crash-dump handler interface without any dump logic: GetDumpFolder returns an
 * empty string, and LogsFolder is only stored.
 */
using Enterprise.Configuration.Subsets.Logging;

namespace Enterprise.Containers
{
	public class NullLogsFolderAwareCrashDumpCreatingUnhandledExceptionsHandler : ILogsFolderAwareCrashDumpCreatingUnhandledExceptionsHandler
	{
		public ILoggerFolderSettingsSubset LogsFolder { get; set; }

		public string GetDumpFolder( )
		{
			return string.Empty;
		}
	}
}
