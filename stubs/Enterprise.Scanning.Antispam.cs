// Stand-in for the product's anti-spam scanning library (namespace Enterprise.Scanning.Antispam): a small replacement written for this layer, not the product's code.
using System.IO;
using Enterprise.Common.Logging;

namespace Enterprise.Scanning.Antispam
{
    public static class AntispamEngineStartPreconditionController
    {
        public static void CheckAntispamEngineStartPreconditions(string basesFolder, string profileFolder, string persistentQueueFolder)
        {
            foreach (var folder in new[] { basesFolder, profileFolder, persistentQueueFolder })
            {
                if (!Directory.Exists(folder))
                {
                    throw new DirectoryNotFoundException("Anti-spam engine folder not found: " + folder);
                }
            }
        }
    }

    public class KasCompilerComponentLogger : IComponentLogger
    {
        public KasCompilerComponentLogger(EventSeverity minimalSeverity)
        {
        }
    }
}
