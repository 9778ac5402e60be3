// Stand-in for the product's native anti-malware engine interop (namespace Enterprise.AmPDK.Interop): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.AI.Interfaces;
using Enterprise.AmPDK.Interfaces;
using Enterprise.Common.EkaCache;
using Enterprise.Common.Interop.Interfaces;
using Enterprise.Common.Ksn;
using Enterprise.Eka.Interfaces;
using Enterprise.Scanning.Antivirus;

namespace Enterprise.AmPDK.Interop
{
    public class AntivirusEnvironment : IEkaEnvironment
    {
        /// <summary>
        /// Of its ten arguments this stub keeps just the installation id and the bases folder.
        /// </summary>
        public AntivirusEnvironment(Guid installationId, KsnPathProvider ksnPathProvider, string basesFolder, string shareFolder, string productFolder, string tempFolder, KsnProductInfo ksnProductInfo, string productVersionForKsn, FormatRecognizerEnvironment formatRecognizerEnvironment, string persistentQueueFolder)
        {
            InstallationId = installationId;
            BasesFolder = basesFolder;
        }

        public Guid InstallationId { get; }
        public string BasesFolder { get; }
    }

    public class AntivirusInfrastructure
    {
        public AntivirusInfrastructure(IEkaTracer tracer, InfrastructureConfig config, IEkaEnvironment environment, IObjectsCache objectsCache, IInteropLogger interopLogger, IKsnStateChangeHandler stateChangeHandler, IKsnStatisticsPermissionChecker statisticsPermissionChecker)
        {
            Config = config;
            Environment = environment;
        }

        public InfrastructureConfig Config { get; }
        public IEkaEnvironment Environment { get; }
        public bool IsSafeScanModeEnabled { get; private set; }

        public void SetSafeScanMode(bool enabled)
        {
            IsSafeScanModeEnabled = enabled;
        }
    }

    public class FormatRecognizerEnvironment
    {
        public FormatRecognizerEnvironment(string productFolder)
        {
        }
    }

    public class ScannerFacade : IAntivirusScanner
    {
        /// <summary>
        /// The two exclusion checkers and the tracer are ignored here; only the infrastructure is
        /// kept.
        /// </summary>
        public ScannerFacade(AntivirusInfrastructure infrastructure, AntivirusExclusionChecker scanExclusionChecker, AntivirusExclusionChecker detectExclusionChecker, IEkaTracer tracer)
        {
            Infrastructure = infrastructure;
        }

        public AntivirusInfrastructure Infrastructure { get; }
    }
}
