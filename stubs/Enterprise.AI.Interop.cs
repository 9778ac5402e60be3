// Stand-in for the product's native KSN sender infrastructure (namespace Enterprise.AI.Interop): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.AI.Interfaces;
using Enterprise.Common.Ksn;
using Enterprise.Eka.Interfaces;

namespace Enterprise.AI.Interop
{
    public class KsnEnvironment : IEkaEnvironment
    {
        /// <summary>
        /// Only the installation id and queue path are kept; the path provider, product info and
        /// version are ignored in this stub.
        /// </summary>
        public KsnEnvironment(KsnPathProvider ksnPathProvider, KsnProductInfo ksnProductInfo, string productVersion, Guid installationId, string persistentQueueDbPath)
        {
            InstallationId = installationId;
            PersistentQueueDbPath = persistentQueueDbPath;
        }

        public Guid InstallationId { get; }
        public string PersistentQueueDbPath { get; }
    }

    public class KsnSenderInfrastructure
    {
        public KsnSenderInfrastructure(IEkaTracer tracer, InfrastructureConfig config, IEkaEnvironment environment, IKsnStateChangeHandler stateChangeHandler, IKsnStatisticsPermissionChecker statisticsPermissionChecker)
        {
            Config = config;
            Environment = environment;
            StateChangeHandler = stateChangeHandler;
        }

        public InfrastructureConfig Config { get; }
        public IEkaEnvironment Environment { get; }
        public IKsnStateChangeHandler StateChangeHandler { get; }
    }
}
