/*
 * Checks the updater wiring. The first test builds the example service side on a temporary data
 * folder, initializes eager objects and reads the published services back through a local endpoint
 * for the current process. The other tests drive UpdaterFacadeProvider and
 * AntivirusUpdaterContainer directly, using a PDK facade built from nulls or a stub
 * bases-operations type. Expected paths come from TestDataFolder.Resolve, so they match the
 * platform separator.
 */
using System;
using System.Diagnostics;
using System.IO;
using Enterprise.Common;
using Enterprise.Common.EkaEnviroments;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Services;
using Enterprise.Common.Services.Wcf;
using Enterprise.Containers.Example;
using Enterprise.Containers.Updater;
using Enterprise.UpdaterFacade;
using Enterprise.UpdaterFacade.UpdaterServices;
using Enterprise.UpdaterPDK.AI.Interop;
using Enterprise.UpdaterPDK.Interfaces;
using Xunit;
using PdkUpdaterFacade = Enterprise.UpdaterPDK.AI.Interop.UpdaterFacade;

namespace Enterprise.Containers.Tests
{
    public sealed class UpdaterTests
    {
        [Fact]
        public void UpdaterContainer_CreatesItsFoldersAndPublishesBothServicesAtTheLocalEndpoint()
        {
            using var data = new TestDataFolder();
            var side = new ExampleServiceSide(data.Path);
            using LiteContainer root = side.Root;
            var updater = side.CreateUpdater(new ProductSpecificUpdaterConfiguration("Example", "1.0.0.0", "Example server security", false));
            side.EagerObjectsInitializer.Initialize();

            // Services are fetched through a provider built from the current process's endpoint
            // description with local pipe security, rather than from the container's objects.
            var services = new LocalServiceProvider(new ServiceProviderFromProcess().CreateEndpointDescriberForProcess(Process.GetCurrentProcess(), WcfServicePipeSecurityType.Local));
            // The update service arrives wrapped in TestableUpdaterServiceDecorator; its Inner is
            // cast to UpdateService to reach the facade provider.
            var updateService = Assert.IsType<TestableUpdaterServiceDecorator>(services.GetService<IUpdateService>());
            Assert.IsType<BasesInformationService>(services.GetService<IBasesInformationService>());
            // Any serial and Auto are enough here, since only TempFolder and InstallationId of the
            // resulting config are compared.
            var facadeConfig = ((UpdateService)updateService.Inner).UpdaterFacadeProvider.GetInitializedUpdater("S", BasesInstructionSet.Auto).Config;
            Assert.Equal((data.Resolve(@"temp\updater"), side.Host.InstallationIdentifier), (facadeConfig.TempFolder, facadeConfig.InstallationId));
            // Each folder name doubles as the assertion message, so a failure reports which folder
            // is absent.
            foreach (var folder in new[] { "kvdb", @"bases\ksn", @"bases\cache", @"temp\updater", @"bases\updater\pqueue" })
            {
                Assert.True(Directory.Exists(data.Resolve(folder)), folder);
            }

            // The environment sits behind a logging decorator; Inner exposes the
            // UpdaterEnvironment and its paths.
            var environment = Assert.IsType<UpdaterEnvironment>(((EkaEnvironmentLoggingDecorator)updater.UpdaterInfrastructure().Environment).Inner);
            Assert.Equal(data.Resolve(@"bases\updater\pqueue\updater_pq.db"), environment.PersistentQueueDbPath);
            // GetFullPath normalizes the folder so it compares equal to the resolved absolute
            // path.
            Assert.Equal(data.Resolve(@"bases\av\bases\KLAVA"), Path.GetFullPath(environment.KlavaBasesFolder));
            var config = updater.UpdaterInfrastructure().Config;
            // Settings are expected beside the test binaries, data in the temp kvdb folder, with
            // five ESM files and settings changes saved.
            Assert.Equal((Path.Combine(AppContext.BaseDirectory, "updater_settings.kvdb"), Path.Combine(data.Resolve("kvdb"), "updater_storage.kvdb"), 5, true),
                (config.SettingsDbFilePath, config.DataDbFilePath, config.EsmFiles.Length, config.SaveSettingsChanges));
        }

        /// <summary>
        /// Basic maps to i386, BasicPlusXBit to x64, and Auto leaves the config's instruction set
        /// empty.
        /// </summary>
        [Theory]
        [InlineData(BasesInstructionSet.Basic, "i386")]
        [InlineData(BasesInstructionSet.BasicPlusXBit, "x64")]
        [InlineData(BasesInstructionSet.Auto, "")]
        public void UpdaterFacadeProvider_SetsTheFacadeConfig(BasesInstructionSet instructionSet, string expectedInstructionSet)
        {
            var facade = new PdkUpdaterFacade(null, null, null);
            var installationId = Guid.NewGuid();
            var provider = new UpdaterFacadeProvider(facade, new ProductSpecificUpdaterConfiguration("App", "2.3.4.5", "App name", true), "temp-folder", installationId);

            Assert.Same(facade, provider.GetInitializedUpdater("SERIAL-1", instructionSet));
            var config = facade.Config;
            Assert.Equal(("App", "App name", "2.3.4.5", true, installationId, "SERIAL-1", "temp-folder", true, expectedInstructionSet),
                (config.ApplicationId, config.ApplicationName, config.BuildNumber, config.UseIndex1901, config.InstallationId, config.SerialNumber, config.TempFolder, config.UpdatePatches,
                    config.UserInstructionSet));
            // The session id is only checked to fall within 0 to 254 inclusive.
            Assert.InRange(config.SessionId, 0, 254);

            // The same facade is returned but with a new Config, whose serial is empty while the
            // instruction set and application id stay the same.
            Assert.Same(facade, provider.CreateBasesInformationProvider(instructionSet));
            Assert.NotSame(config, facade.Config);
            Assert.Equal((string.Empty, expectedInstructionSet, "App"), (facade.Config.SerialNumber, facade.Config.UserInstructionSet, facade.Config.ApplicationId));
        }

        [Fact]
        public void UpdaterFacadeProvider_RejectsAnInvalidInstructionSetAndANullArgument()
        {
            var configuration = new ProductSpecificUpdaterConfiguration("App", "2.3.4.5", "App name", false);
            var provider = new UpdaterFacadeProvider(new PdkUpdaterFacade(null, null, null), configuration, "temp-folder", Guid.NewGuid());

            // Casting 99 gives a value outside the enum's members, which must be rejected.
            Assert.Throws<InvalidEnumValueException>(() => provider.GetInitializedUpdater("SERIAL-1", (BasesInstructionSet)99));
            // ParamName pins the null check to the temp folder argument.
            var exception = Assert.Throws<ArgumentNullException>(() => new UpdaterFacadeProvider(new PdkUpdaterFacade(null, null, null), configuration, null, Guid.NewGuid()));
            Assert.Equal("tempFolderPath", exception.ParamName);
        }

        [Fact]
        public void AntivirusUpdaterContainer_ServesTheCallersArguments()
        {
            var basesOperations = new TestBasesOperations();
            var arguments = new UpdaterServiceArguments { BasesOperations = basesOperations };
            using var root = new LiteContainer();
            var container = new AntivirusUpdaterContainer(root, () => arguments);

            Assert.Same(arguments, Assert.IsType<UpdaterService>(container.AntivirusUpdaterService()).Arguments);
            Assert.Same(basesOperations, container.AntivirusBasesOperations());
        }

        /// <summary>
        /// Empty stub; it only has to be a distinct instance for the Assert.Same check.
        /// </summary>
        private sealed class TestBasesOperations : IBasesOperations
        {
        }
    }
}
