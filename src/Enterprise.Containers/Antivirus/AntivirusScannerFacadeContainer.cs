/*
 * Registers the client-side antivirus scanners that callers use to reach the antivirus service
 * process through a service pool. A settings class supplies process limits: a maximum usage count
 * of 4 and a three-minute termination timeout. The two scanner singletons differ only in the flag
 * passed to GetServicePool: false for AntivirusScanner and true for FallbacklessAntivirusScanner.
 * Each pool is wrapped in an adapter that receives the overridable infrastructure timeout, the
 * controller state and the support information logger. The adapters are created lazily, so the
 * timeout field assigned later in the constructor is in place by the time they are resolved.
 */
using System;
using System.Linq.Expressions;
using System.ServiceModel;
using Enterprise.Common;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Logging;
using Enterprise.Common.Patterns;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.Services;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Eka.Interfaces;
using Enterprise.Scanning.Antivirus;
using Enterprise.Scanning.Antivirus.Adapters;

namespace Enterprise.Containers.Antivirus
{
    public class AntivirusScannerFacadeSettings : CommonOutprocServiceFacadeSettings
    {
        /// <summary>
        /// Public constant so other code can read the same limit that the constructor assigns to
        /// MaxServiceUsageCount.
        /// </summary>
        public const int AntivirusMaxServiceUsageCount = 4;

        public AntivirusScannerFacadeSettings()
        {
            MaxServiceUsageCount = AntivirusMaxServiceUsageCount;
            ServiceTerminationTimeout = TimeSpan.FromMinutes(3);
            // The base setting is turned off explicitly for the antivirus service.
            UseSingleProcessController = false;
        }
    }

    public class AntivirusScannerFacadeContainer
    {
        public CommonOutprocServiceFacadeContainer CommonOutprocServiceFacadeContainer { get; }
        public Func<Scanning.Antivirus.IProductAntivirusScanner> AntivirusScanner { get; }
        public Func<Scanning.Antivirus.IProductAntivirusScanner> FallbacklessAntivirusScanner { get; }

        private readonly Func<TimeSpan> _antivirusInfrastructureTimeout;
        private readonly Func<TimeSpan> _additionalAntivirusOperationsTimeout;

        private readonly Func<ISupportInformationLogger> _supportInformationLogger;

        public AntivirusScannerFacadeContainer(ILiteContainerContentManager container, CommonOutprocServiceFacadeContainer commonOutprocServiceFacadeContainer, Func<ISupportInformationLogger> supportInformationLogger)
        {
            CommonOutprocServiceFacadeContainer = commonOutprocServiceFacadeContainer;
            _supportInformationLogger = supportInformationLogger;

            AntivirusScanner = container.RegisterSingleton<Scanning.Antivirus.IProductAntivirusScanner>(
                () => CreateAntivirusScannerAdapterForPool(CommonOutprocServiceFacadeContainer.GetServicePool<Scanning.Antivirus.IProductAntivirusScanner>(false)));

            FallbacklessAntivirusScanner = container.RegisterSingleton<Scanning.Antivirus.IProductAntivirusScanner>(
                () => CreateAntivirusScannerAdapterForPool(CommonOutprocServiceFacadeContainer.GetServicePool<Scanning.Antivirus.IProductAntivirusScanner>(true)));

            // Defaults are 3 minutes for infrastructure calls and 10 minutes for additional
            // operations. Either can be overridden through the field accessors.
            _antivirusInfrastructureTimeout = container.RegisterOverridableSingleton(() => _antivirusInfrastructureTimeout, () => TimeSpan.FromMinutes(3));
            _additionalAntivirusOperationsTimeout = container.RegisterOverridableSingleton(() => _additionalAntivirusOperationsTimeout, () => TimeSpan.FromMinutes(10));
        }

        private AntivirusScannerAdapterForPool CreateAntivirusScannerAdapterForPool(IObjectsPool<Scanning.Antivirus.IProductAntivirusScanner> servicePool)
        {
            // The timeout is fetched once, so each adapter keeps the value that was current when
            // it was created.
            return new AntivirusScannerAdapterForPool(servicePool, _antivirusInfrastructureTimeout(), CommonOutprocServiceFacadeContainer.ServiceOutprocControllerWithState(), _supportInformationLogger());
        }
    }
}
