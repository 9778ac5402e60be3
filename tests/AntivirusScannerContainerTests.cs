/*
 * Tests how ExampleServiceSide builds the antivirus scanner container. A delegate supplied by the
 * test receives the decorated scanner, and whatever it returns is published on the side's
 * endpoint. The tests also check the infrastructure config paths and the module cache folder. Two
 * failure cases are covered: an empty product version is rejected when the container is created,
 * and start fails when the bases folder holds no base file.
 */
using System;
using System.IO;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Services;
using Enterprise.Containers.Example;
using Enterprise.Scanning.Antivirus;
using Xunit;

namespace Enterprise.Containers.Tests
{
    public sealed class AntivirusScannerContainerTests
    {
        [Fact]
        public void AntivirusScannerContainer_PublishesTheWrappedScannerOverTheEngineItConfigured()
        {
            using var data = new TestDataFolder(@"bases\av\bases");
            // Without a base file the scanner fails its start test, as the third test shows.
            data.WriteFile(@"bases\av\bases\base.avc", "base");
            var side = new ExampleServiceSide(data.Path);
            using LiteContainer root = side.Root;
            side.Host.IsSafeScanModeEnabled = true;
            var wrapped = new WrappedScanner();
            IProductAntivirusScanner received = null;
            // The delegate records the scanner it is given and returns the substitute, which is
            // expected to be what the endpoint publishes.
            var antivirus = side.CreateAntivirusScanner("1.0.0.0", scanner =>
            {
                received = scanner;
                return wrapped;
            });
            side.EagerObjectsInitializer.Initialize();

            Assert.Same(wrapped, new LocalServiceProvider(side.Endpoint).GetService<IProductAntivirusScanner>());
            // The delegate is expected to receive the testable decorator rather than a bare
            // scanner.
            Assert.IsType<TestableProductAntivirusScannerDecorator>(received);
            Assert.True(antivirus.InfrastructureFacade().IsSafeScanModeEnabled);
            var config = antivirus.InfrastructureFacade().Config;
            // The tuple compares six values in one assertion. The 6 is the expected number of
            // module files, not a list of their names.
            Assert.Equal((Path.Combine(AppContext.BaseDirectory, "antivirus_services_config.kvdb"), Path.Combine(AppContext.BaseDirectory, "antivirus_storage.kvdb"), 6, true, true,
                    data.Resolve(@"bases\av\bases\")),
                (config.SettingsDbFilePath, config.DataDbFilePath, config.EsmFiles.Length, config.SaveSettingsChanges, config.SaveDataChanges, config.BasesFolder));
            Assert.True(Directory.Exists(config.ModuleCacheFolder));
            // The cache path is normalised to the platform's separator and made absolute before it
            // is compared with the resolved data path.
            Assert.Equal(data.Resolve(@"bases\av\cache"), Path.GetFullPath(config.ModuleCacheFolder.Replace('\\', Path.DirectorySeparatorChar)));
        }

        [Fact]
        public void AntivirusScannerContainer_RejectsAnEmptyProductVersionForKsn()
        {
            using var data = new TestDataFolder();
            var side = new ExampleServiceSide(data.Path);

            // Validation happens inside CreateAntivirusScanner itself, before any initialization,
            // and the exception has to name the argument.
            var exception = Assert.Throws<ArgumentException>(() => side.CreateAntivirusScanner(string.Empty, scanner => scanner));
            Assert.Equal("productVersionForKsn", exception.ParamName);
        }

        [Fact]
        public void AntivirusScannerContainer_FailsToStartOverAnEmptyBasesFolder()
        {
            using var data = new TestDataFolder(@"bases\av\bases");
            var side = new ExampleServiceSide(data.Path);
            using LiteContainer root = side.Root;
            side.CreateAntivirusScanner("1.0.0.0", scanner => scanner);

            // The bases folder exists but is empty, so the start check fails during eager
            // initialization with this exact message.
            var exception = Assert.Throws<InvalidOperationException>(() => side.EagerObjectsInitializer.Initialize());
            Assert.Equal("Test scanning failed at AV scanner start", exception.Message);
        }

        /// <summary>
        /// The substitute has no members. Only its identity is compared.
        /// </summary>
        private sealed class WrappedScanner : IProductAntivirusScanner
        {
        }
    }
}
