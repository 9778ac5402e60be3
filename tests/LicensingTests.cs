/*
 * Tests the licensing containers. The service container publishes a layered provider over an
 * infrastructure with the caller's proxy and modifiable config. The management container reads the
 * installed pbv files and culture text and saves the data storage. Other tests check the failure
 * when a pbv file is missing, verbose logging chosen by the host's maximum logging components, and
 * the consumption container's caching status provider. The fixture files are written in the
 * constructor and deleted in Dispose. xUnit creates a new class instance for each test, so each
 * test starts with fresh files and a fresh service side.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Enterprise.AI.Interop.Licensing;
using Enterprise.Common.Licensing;
using Enterprise.Common.Services;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Logging;
using Enterprise.Containers.Example;
using Enterprise.Containers.Licensing;
using Enterprise.Eka.Interfaces;
using Enterprise.Eka.Interfaces.Licensing;
using Enterprise.Licensing;
using Enterprise.Licensing.LicensingStatus;
using Xunit;

namespace Enterprise.Containers.Tests
{
    // kl.pbv, oper.pbv and culture.txt are written into the installation folder (AppContext.BaseDirectory) for each test and removed afterwards.
    public sealed class LicensingTests : IDisposable
    {
        /// <summary>
        /// The trailing separator is trimmed so that the value equals AppCoreDllFolder, which is
        /// compared without one.
        /// </summary>
        private static readonly string Installation = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        /// <summary>
        /// The byte contents are arbitrary. They are only compared byte for byte after being read
        /// back through the provider chain.
        /// </summary>
        private static readonly byte[] Kl = { 1, 2, 3 };
        private static readonly byte[] Oper = { 9, 8, 7, 6, 5 };

        private readonly TestDataFolder _data = new TestDataFolder();
        private readonly ExampleServiceSide _side;

        public LicensingTests()
        {
            File.WriteAllBytes(Path.Combine(Installation, "kl.pbv"), Kl);
            File.WriteAllBytes(Path.Combine(Installation, "oper.pbv"), Oper);
            File.WriteAllText(Path.Combine(Installation, "culture.txt"), "de-DE");
            _side = new ExampleServiceSide(_data.Path);
        }

        public void Dispose()
        {
            // The root container is disposed first, then the fixture files are deleted, then the
            // data folder is disposed.
            _side.Root.Dispose();
            foreach (var file in new[] { "kl.pbv", "oper.pbv", "culture.txt" })
            {
                File.Delete(Path.Combine(Installation, file));
            }
            _data.Dispose();
        }

        [Fact]
        public void ServiceContainerPublishesTheTestableProviderOverAnInfrastructureWithTheCallersProxyAndModifiableConfig()
        {
            var proxy = new ProxySettings("http://proxy:3128");
            IConfigurationManager passed = null;
            // The delegate records the configuration manager it is given. Its return value is
            // expected to become the infrastructure's proxy settings.
            _side.CreateLicensing(manager => { passed = manager; return proxy; });
            _side.EagerObjectsInitializer.Initialize();

            var published = new LocalServiceProvider(_side.Endpoint).GetService<ILicensingProvider>();
            // Each cast names one layer of the published provider, outermost first. A change in
            // layer order throws InvalidCastException.
            var onRequest = (ActiveOnRequestLicensingProvider)((LicensingProviderSynchronizingWrapper)((TestableLicensingProviderDecorator)published).Inner).Inner;
            var infrastructure = PdkFacade(onRequest.GetManagementContainer()).Infrastructure;

            Assert.Same(_side.Common.ConfigurationManager(), passed);
            Assert.Same(proxy, infrastructure.ProxySettings);
            Assert.Equal(Installation, infrastructure.Config.AppCoreDllFolder);
            Assert.Equal(Path.Combine(Installation, "licensing_settings.kvdb"), infrastructure.Config.SettingsDbFilePath);
            Assert.Equal(Path.Combine(Installation, "licensing_storage.kvdb"), infrastructure.Config.DataDbFilePath);
            Assert.True(infrastructure.Config.SaveSettingsChanges && infrastructure.Config.SaveDataChanges);
            // The module file list is compared in order, so it must match this sequence exactly.
            Assert.Equal(new[] { "app_core.esm", "instrumental.esm", "licensing.esm" }, infrastructure.Config.EsmFiles);
        }

        [Fact]
        public void ManagementContainerBuildsTheProviderChainOverTheInstalledPbvFilesAndSavesTheDataStorage()
        {
            var management = BuildManagement();
            var pdk = PdkFacade(management);

            Assert.Equal(Kl, pdk.Settings.KlPbv);
            Assert.Equal(Oper, pdk.Settings.OperPbv);
            Assert.Equal(WellKnownAppInfoId.Default, pdk.Settings.AppInfoId);
            // The contents of culture.txt are expected unchanged as the activation settings.
            Assert.Equal("de-DE", pdk.ActivationSettings);
            var storage = (LicensingDataStorage)pdk.DataStorage;
            // A single save of the management container is expected to persist the data storage
            // exactly once.
            management.Save();
            Assert.Equal(1, storage.PersistCount);
        }

        [Fact]
        public void MissingKlPbvFailsNamingIt()
        {
            // Deleting the file after the constructor wrote it makes only this test's fixture
            // incomplete.
            File.Delete(Path.Combine(Installation, "kl.pbv"));
            var management = BuildManagement();

            // Building the management container succeeds. The missing file is reported only when
            // the licensing provider is requested.
            var error = Assert.Throws<FileNotFoundException>(() => management.LicensingProvider());
            Assert.Contains("kl.pbv", error.Message);
        }

        [Theory]
        [InlineData("Licensing", true)]
        [InlineData("Updater", false)]
        public void VerboseLicensingLoggingFollowsTheMaximumLoggingComponents(string component, bool verbose)
        {
            // Only the licensing component name turns on verbose logging. In both cases the
            // verbosity level is expected to be Maximum.
            _side.Host.MaximumLoggingEnabledComponents.Add(component);
            var infrastructure = PdkFacade(BuildManagement()).Infrastructure;

            Assert.Equal(verbose, infrastructure.IsVerboseLoggingEnabled);
            Assert.Equal(EkaTraceLevel.Maximum, infrastructure.VerbosityLevel);
        }

        [Fact]
        public void ConsumptionContainerCachesOverTheCallersProviderWithOneStatusManager()
        {
            _side.CreateLicensing(manager => new ProxySettings(string.Empty));
            var serviceProvider = new LocalServiceProvider(_side.Endpoint);
            int providerRequests = 0;
            // Counts provider requests made through the delegate. Eager initialization is expected
            // to make exactly one.
            var consumption = new CountingConsumptionContainer(_side, () => { providerRequests++; return serviceProvider.GetService<ILicensingProvider>(); });
            _side.EagerObjectsInitializer.Initialize();
            Assert.Equal(1, providerRequests); // the auto refresher, created by the eager initializer

            // The status provider and the refresher are expected to be one caching object over the
            // endpoint's published provider.
            var caching = Assert.IsType<LicensingStatusProviderWithCaching>(consumption.LicensingStatusProvider());
            Assert.Same(caching, consumption.LicensingStatusRefresher());
            Assert.Same(serviceProvider.GetService<ILicensingProvider>(), caching.Inner);
            Assert.Same(consumption.LicensingStatusManager(), caching.StatusManager);
            Assert.Same(caching.StatusManager, consumption.LicensingStatusManager());
            // Assert.Single requires the preparation hook to have run exactly once, with the one
            // status manager.
            Assert.Same(caching.StatusManager, Assert.Single(consumption.Prepared));
            Assert.Same(caching, ((LicensingKeyDataProvider)consumption.LicensingKeyDataProvider()).StatusProvider);
        }

        /// <summary>
        /// Creates licensing with an empty proxy, initializes, and then unwraps the published
        /// provider down to its management container.
        /// </summary>
        private ILicensingManagementContainer BuildManagement()
        {
            _side.CreateLicensing(manager => new ProxySettings(string.Empty));
            _side.EagerObjectsInitializer.Initialize();
            var published = (TestableLicensingProviderDecorator)new LocalServiceProvider(_side.Endpoint).GetService<ILicensingProvider>();
            return ((ActiveOnRequestLicensingProvider)((LicensingProviderSynchronizingWrapper)published.Inner).Inner).GetManagementContainer();
        }

        private static LicensingPdkFacade PdkFacade(ILicensingManagementContainer management)
        {
            // Unwraps the management provider through the expiration wrapper to the PDK facade. A
            // wrong layer fails with a cast exception.
            var expiration = (LicensingProviderWithCorrectExpirationInAllTimeZonesWrapper)((BaseManagementLicensingProvider)management.LicensingProvider()).Inner;
            return (LicensingPdkFacade)((LicensingProvider)expiration.Inner).PdkFacade;
        }

        /// <summary>
        /// Records every status manager passed to the preparation hook, so a test can check how
        /// many were prepared and which ones.
        /// </summary>
        private sealed class CountingConsumptionContainer : LicensingConsumptionContainer
        {
            public CountingConsumptionContainer(ExampleServiceSide side, Func<ILicensingProvider> provider)
                : base(side.Root, provider, side.Common.DelayedJobExecuter, () => null, new[] { typeof(ILoggerSettingsSubset2) }, side.Common.ConfigurationManager,
                    () => side.Common.Logging.CreateComponentLogger<LicensingEventType>("LicensingConsumer"), side.Common.JobExecuter, side.EagerObjectsInitializer)
            {
            }

            public List<LicensingStatusChangedEventManager> Prepared { get; } = new List<LicensingStatusChangedEventManager>();

            /// <summary>
            /// Only records the manager. The override adds no preparation of its own.
            /// </summary>
            protected override void PrepareLicensingStatusManager(LicensingStatusChangedEventManager manager)
            {
                Prepared.Add(manager);
            }
        }
    }
}
