// Stand-in for the product's native anti-spam engine (KAS) interop (namespace Exchange.Scanning.Antispam.Interop): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.AI.Interfaces;
using Enterprise.Common.Ksn;
using Enterprise.Eka.Interfaces;
using Exchange.Scanning.Antispam.Interfaces;

namespace Exchange.Scanning.Antispam.Interop
{
    public class AntispamEnvironment : IEkaEnvironment
    {
        public AntispamEnvironment(string basesFolder, KsnPathProvider ksnPathProvider, KsnProductInfo ksnProductInfo, string productVersion, Guid installationId, string persistentQueueDbPath)
        {
            BasesFolder = basesFolder;
            ProductVersion = productVersion;
            InstallationId = installationId;
            PersistentQueueDbPath = persistentQueueDbPath;
        }

        public string BasesFolder { get; }
        public string ProductVersion { get; }
        public Guid InstallationId { get; }
        public string PersistentQueueDbPath { get; }
    }

    public class AntispamInfrastructure
    {
        public AntispamInfrastructure(IEkaTracer tracer, InfrastructureConfig config, IEkaEnvironment environment, IKsnStateChangeHandler stateChangeHandler, IKsnStatisticsPermissionChecker statisticsPermissionChecker, bool useKsn)
        {
            Config = config;
            Environment = environment;
        }

        public AntispamInfrastructure(IEkaTracer tracer, InfrastructureConfig config, IEkaEnvironment environment, IKsnStateChangeHandler stateChangeHandler, IKsnStatisticsPermissionChecker statisticsPermissionChecker, bool useKsn, bool useUpdater)
        {
            Config = config;
            Environment = environment;
        }

        public InfrastructureConfig Config { get; }
        public IEkaEnvironment Environment { get; }
        public EkaTraceLevel VerbosityLevel { get; private set; }
        public bool IsVerboseLoggingEnabled { get; private set; }

        public void SetVerbosityLevel(EkaTraceLevel verbosityLevel, bool isVerboseLoggingEnabled)
        {
            VerbosityLevel = verbosityLevel;
            IsVerboseLoggingEnabled = isVerboseLoggingEnabled;
        }
    }

    public class KasLoader
    {
        public KasLoader(AntispamInfrastructure infrastructure, string loaderLibraryPath, string basesFolder, string databasePath, string tempFolder)
        {
            Infrastructure = infrastructure;
            LoaderLibraryPath = loaderLibraryPath;
            BasesFolder = basesFolder;
            DatabasePath = databasePath;
            TempFolder = tempFolder;
        }

        public AntispamInfrastructure Infrastructure { get; }
        public string LoaderLibraryPath { get; }
        public string BasesFolder { get; }
        public string DatabasePath { get; }
        public string TempFolder { get; }
        public int LogLevel { get; private set; }

        public void SetLogLevel(int logLevel)
        {
            LogLevel = logLevel;
        }
    }

    public class KasCompiler
    {
        public KasCompiler(AntispamInfrastructure infrastructure, KasLoader loader, string serviceDirectory)
        {
            Loader = loader;
            ServiceDirectory = serviceDirectory;
        }

        public KasLoader Loader { get; }
        public string ServiceDirectory { get; }
        public LogLevel LogLevel { get; private set; }

        public void SetLogLevel(LogLevel logLevel)
        {
            LogLevel = logLevel;
        }
    }
}
