/*
 * Tests facade containers that run a service in a separate process. They check which controller
 * each settings class produces, how the process starter and killer are layered, and which start
 * and termination timeouts reach them. They also check how the service pools and the typed pool
 * adapters sit on top of them. Each test builds facades through ExampleServiceSide, sets any
 * timeout overrides before eager initialization, and then unwraps the built objects with casts and
 * type assertions. The Source helper removes the projection layer around each pool so the
 * underlying controller can be compared by identity.
 */
using System;
using System.IO;
using Enterprise.Common.Helpers;
using Enterprise.Common.Ksn;
using Enterprise.Common.Licensing;
using Enterprise.Common.OutprocInfrastructure;
using Enterprise.Common.Patterns.ObjectsPooling;
using Enterprise.Common.PostMortemDebugging;
using Enterprise.Common.Services;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Containers.Antivirus;
using Enterprise.Containers.Example;
using Enterprise.Containers.Ksn;
using Enterprise.Containers.Licensing;
using Enterprise.Containers.Updater;
using Enterprise.Licensing.Adapters;
using Enterprise.Scanning.Antivirus.Adapters;
using Enterprise.UpdaterFacade.UpdaterServices;
using Enterprise.UpdaterFacade.UpdaterServices.Adapters;
using Xunit;

namespace Enterprise.Containers.Tests
{
    public sealed class FacadeContainerTests
    {
        [Fact]
        public void DefaultSettingsGiveSingleProcessControllerAndUseCallersPolicy()
        {
            using (var data = new TestDataFolder())
            {
                var side = new ExampleServiceSide(data.Path);
                // Counts calls to the memory policy factory. Exactly one call is expected by the
                // end of initialization.
                var policyRequests = 0;
                var facade = side.CreateFacade("Licensing", "licensing-service", new CommonOutprocServiceFacadeSettings(),
                    () => { policyRequests++; return MemoryUsageLimitationPolicyFactory.GetDefaultPolicy(); });
                // The override is a delegate set before initialization. The killer is then
                // expected to carry 20 seconds instead of its default.
                facade.ServiceTerminationTimeout = () => TimeSpan.FromSeconds(20);
                side.EagerObjectsInitializer.Initialize();

                Assert.Equal(1, policyRequests);
                // Common settings give a single-process controller, whose holder factory holds the
                // starter and killer.
                var holders = (ServiceHolderFactory)Assert.IsType<SingleProcessServiceOutprocController>(facade.ServiceOutprocControllerWithState()).ServiceHolderFactory;
                // The real starter sits inside a synchronizing decorator, and both layers are
                // checked.
                var starter = Assert.IsType<ServiceProcessStarter>(Assert.IsType<SynchronizedServiceProcessStarter>(holders.ProcessStarter).Inner);
                Assert.Equal(Path.Combine(PathHelper.GetExecutingAssemblyDirectoryFullPath(), "licensing-service"), starter.ServiceExecutablePath);
                // No start timeout was overridden here, so 5 minutes is the expected default.
                Assert.Equal(TimeSpan.FromMinutes(5), starter.StartTimeout);
                var killer = Assert.IsType<OutprocServiceProcessKillerByProcessTerminator>(holders.ProcessKiller);
                Assert.Equal(TimeSpan.FromSeconds(20), killer.TerminationTimeout);
                // The host is wrapped in an infrequent dump creator, with no current-process layer
                // in between, unlike the antivirus case.
                Assert.Same(side.Host, Assert.IsType<InfrequentCrashDumpCreator>(killer.CrashDumpCreator).Inner);
                side.Root.Dispose();
            }
        }

        [Fact]
        public void AntivirusSettingsGiveMultipleProcessControllerWithBasesDependentStarterAndParentDumps()
        {
            using (var data = new TestDataFolder())
            {
                var side = new ExampleServiceSide(data.Path);
                // The extra relative bases path is what brings in the bases-dependent starter
                // decorator checked below.
                var facade = side.CreateFacade("Antivirus", "antivirus-service", new AntivirusScannerFacadeSettings(), MemoryUsageLimitationPolicyFactory.GetDefaultPolicy, "bases\\av\\bases\\");
                facade.ServiceStartTimeout = () => TimeSpan.FromSeconds(30);
                side.EagerObjectsInitializer.Initialize();

                var controller = Assert.IsType<MultipleProcessServiceOutprocController>(facade.ServiceOutprocControllerWithState());
                // Antivirus settings give a multiple-process controller that allows up to 4 uses
                // of one service process.
                Assert.Equal(4, controller.MaxServiceUsageCount);
                var basesDependent = Assert.IsType<BasesDependentServiceProcessStarterDecorator>(controller.ProcessStarter);
                Assert.Equal("bases\\av\\bases\\", basesDependent.BasesRelativePath);
                // The layering is bases-dependent decorator, then synchronizing decorator, then
                // the real starter with the 30-second override.
                var starter = Assert.IsType<ServiceProcessStarter>(Assert.IsType<SynchronizedServiceProcessStarter>(basesDependent.Inner).Inner);
                Assert.Equal(TimeSpan.FromSeconds(30), starter.StartTimeout);
                var killer = Assert.IsType<OutprocServiceProcessKillerByProcessTerminator>(controller.ProcessKiller);
                // Termination was not overridden here, so 3 minutes is the expected antivirus
                // default.
                Assert.Equal(TimeSpan.FromMinutes(3), killer.TerminationTimeout);
                // Dumps go through two wrappers, an infrequent creator around a current-process
                // creator, before reaching the host.
                var parentDumps = Assert.IsType<CrashWithCurrentProcessDumpCreator>(Assert.IsType<InfrequentCrashDumpCreator>(killer.CrashDumpCreator).Inner);
                Assert.Same(side.Host, parentDumps.Inner);
                side.Root.Dispose();
            }
        }

        [Fact]
        public void PoolWithoutFallbackIsOverTimeoutingControllerAndWithFallbackOverFallbackedWrapper()
        {
            using (var data = new TestDataFolder())
            {
                var side = new ExampleServiceSide(data.Path);
                var facade = side.CreateFacade("Updater", "updater-service", new CommonOutprocServiceFacadeSettings(), MemoryUsageLimitationPolicyFactory.GetDefaultPolicy);
                side.EagerObjectsInitializer.Initialize();

                // Passing true asks for the pool with no fallback. It is built over a timeouting
                // controller around the facade's stateful controller.
                var timeouting = Assert.IsType<TimeoutingProcessServiceInstanceController>(Source(facade.GetServicePool<IUpdateService>(true)));
                Assert.Same(facade.ServiceOutprocControllerWithState(), timeouting.Controller);
                // The default pool goes through the fallback wrapper instead, and that wrapper is
                // the facade's instance controller.
                var fallbacked = Assert.IsType<FallbackedProcessServiceInstanceControllerWrapper>(Source(facade.GetServicePool<IUpdateService>()));
                Assert.Same(facade.ServiceInstanceController(), fallbacked);
                // The fallback wrapper is expected to delegate to the same timeouting controller
                // instance that the no-fallback pool uses.
                Assert.Same(timeouting, fallbacked.Parameters.InstanceController);
                // The fallback message comes from the resource provider, formatted with the
                // facade's service name.
                Assert.Equal(side.Common.Infrastructure.ResourceProvider().GetString_Scanner_FallbackModeIsEnabled("Updater"), fallbacked.Parameters.FallbackModeIsEnabledMessage);
                side.Root.Dispose();
            }
        }

        [Fact]
        public void ServiceFacadesAdaptTheirPoolsWithTheirTimeouts()
        {
            using (var data = new TestDataFolder())
            {
                var side = new ExampleServiceSide(data.Path);
                var common = side.Common;
                var serviceFacade = side.CreateFacade("Licensing", "licensing-service", new CommonOutprocServiceFacadeSettings(), MemoryUsageLimitationPolicyFactory.GetDefaultPolicy);
                var antivirusServiceFacade = side.CreateFacade("Antivirus", "antivirus-service", new AntivirusScannerFacadeSettings(), MemoryUsageLimitationPolicyFactory.GetDefaultPolicy, "bases\\av\\bases\\");
                // Licensing, updater and Ksn share one service facade. Antivirus gets its own
                // facade with antivirus settings.
                var licensingFacade = new LicensingFacadeContainer(side.Root, serviceFacade, common.SupportInformationLogger);
                var updaterFacade = new UpdaterFacadeContainer(side.Root, serviceFacade, common.SupportInformationLogger);
                var ksnFacade = new KsnFacadeContainer(side.Root, serviceFacade, common.SupportInformationLogger);
                var antivirusFacade = new AntivirusScannerFacadeContainer(side.Root, antivirusServiceFacade, common.SupportInformationLogger);
                // Only the licensing timeout is overridden. The other adapters below show their
                // defaults: 9 hours, 1 hour, 2 minutes and 3 minutes.
                licensingFacade.LicensingOperationTimeout = () => TimeSpan.FromMinutes(1);
                side.EagerObjectsInitializer.Initialize();

                var licensing = (LicensingProviderAdapterForPool<ILicensingProvider>)licensingFacade.LicensingProvider();
                Assert.Equal(TimeSpan.FromMinutes(1), licensing.Timeout);
                // Licensing and Ksn pools sit directly on a timeouting controller. Updater, bases
                // information and antivirus pools use the facade's fallback instance controller.
                Assert.Same(serviceFacade.ServiceOutprocControllerWithState(), Assert.IsType<TimeoutingProcessServiceInstanceController>(Source(licensing.Pool)).Controller);
                var updater = (UpdateServiceAdapterForPool)updaterFacade.UpdaterService();
                Assert.Equal(TimeSpan.FromHours(9), updater.Timeout);
                Assert.Same(serviceFacade.ServiceInstanceController(), Source(updater.Pool));
                var basesInformation = (BasesInformationServiceAdapterForPool<IBasesInformationService>)updaterFacade.BasesInformationService();
                Assert.Equal(TimeSpan.FromHours(1), basesInformation.Timeout);
                Assert.Same(serviceFacade.ServiceInstanceController(), Source(basesInformation.Pool));
                var ksn = (ZufLightStatisticsSenderAdapterForPool)ksnFacade.ZufLightStatisticsSender();
                Assert.Equal(TimeSpan.FromMinutes(2), ksn.Timeout);
                Assert.Same(serviceFacade.ServiceOutprocControllerWithState(), Assert.IsType<TimeoutingProcessServiceInstanceController>(Source(ksn.Pool)).Controller);
                var antivirus = (AntivirusScannerAdapterForPool)antivirusFacade.AntivirusScanner();
                Assert.Equal(TimeSpan.FromMinutes(3), antivirus.Timeout);
                Assert.Same(antivirusServiceFacade.ServiceInstanceController(), Source(antivirus.Pool));
                side.Root.Dispose();
            }
        }

        /// <summary>
        /// Fails the test unless the pool is a projection adapter, and returns that adapter's
        /// source pool for identity checks.
        /// </summary>
        private static IObjectsPool<IProvider> Source<TService>(IObjectsPool<TService> pool)
        {
            return Assert.IsType<ObjectsPoolProjectionAdapter<IProvider, TService>>(pool).Source;
        }
    }
}
