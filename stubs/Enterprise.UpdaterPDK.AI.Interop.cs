// Stand-in for the product's native updater PDK interop (namespace Enterprise.UpdaterPDK.AI.Interop): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.AI.Interfaces;
using Enterprise.Common.Ksn;
using Enterprise.Eka.Interfaces;
using Enterprise.UpdaterFacade;
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.UpdaterPDK.AI.Interop
{
    public class UpdaterEnvironment : IUpdaterEnvironment
    {
        public UpdaterEnvironment(string selfUpdaterBasesFolder, string persistentQueueDbPath, string klavaBasesFolder, KsnPathProvider ksnPathProvider, KsnProductInfo ksnProductInfo, string productVersion, Guid installationId)
        {
            PersistentQueueDbPath = persistentQueueDbPath;
            KlavaBasesFolder = klavaBasesFolder;
            InstallationId = installationId;
        }

        public string PersistentQueueDbPath { get; }
        public string KlavaBasesFolder { get; }
        public Guid InstallationId { get; }
    }

    public class UpdaterFacade : IUpdaterFacade
    {
        public UpdaterFacade(UpdaterInfrastructure infrastructure, IUpdaterEnvironment environment, UpdateReportBuilder reportBuilder)
        {
        }

        public UpdaterConfig Config { get; set; }
    }

    public class UpdaterInfrastructure
    {
        public UpdaterInfrastructure(IEkaTracer tracer, InfrastructureConfig config, IEkaEnvironment environment, IKsnStateChangeHandler stateChangeHandler, IKsnStatisticsPermissionChecker statisticsPermissionChecker)
        {
            Config = config;
            Environment = environment;
        }

        public InfrastructureConfig Config { get; }
        public IEkaEnvironment Environment { get; }
    }
}
