/*
 * Tests for the antispam, antispam-compiler, reputation-sender (Ksn) and licensing-config
 * containers, each built over a temporary data folder and the test assembly's folder, which stands
 * in as the installation folder. Most tests build an ExampleServiceSide, create one container, run
 * the eager initializer and then compare the paths and flags that reach the built objects. They
 * also check two kinds of config holder. One kind works on copies of the installation databases
 * and removes them on dispose. The other points at the original files.
 */
using System;
using System.IO;
using System.Linq;
using Enterprise.AI.Interop;
using Enterprise.Common.EkaEnviroments;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Utilities;
using Enterprise.Containers.Antispam;
using Enterprise.Containers.Example;
using Enterprise.Eka.Interfaces;
using Exchange.Scanning.Antispam.Interfaces;
using Exchange.Scanning.Antispam.Interop;
using Xunit;

namespace Enterprise.Containers.Tests
{
    public class AntispamAndKsnTests
    {
        // The service side's installation folder is the test assembly's folder.
        private static string Installed(params string[] parts)
        {
            // Concat puts the base directory in front of the parts, so Installed("x64",
            // "libkas-loader.dll") yields BaseDirectory/x64/libkas-loader.dll.
            return Path.Combine(new[] { AppContext.BaseDirectory }.Concat(parts).ToArray());
        }

        [Fact]
        public void AntispamContainerBuildsTheEngineAndLoaderOverTheDataAndInstallationFolders()
        {
            // Creates the three folders the engine needs. The next test leaves out the profile
            // folder to make the engine fail to start.
            using (var data = new TestDataFolder("bases\\as\\bases\\", "bases\\as\\profile\\", "bases\\as\\pqueue\\"))
            {
                var side = new ExampleServiceSide(data.Path);
                var antispam = side.CreateAntispam();
                // The engine and loader are checked only after eager initialization has run over
                // the container created just above.
                side.EagerObjectsInitializer.Initialize();

                Assert.Equal(data.Resolve("bases\\as\\bases\\db.fs"), antispam.DatabasePath());
                // The expected service path ends with a directory separator, so a comparison
                // against Installed alone would fail.
                Assert.Equal(Installed("as", "service_dir") + Path.DirectorySeparatorChar, antispam.AntispamServicePath());
                var loader = antispam.KasLoader();
                Assert.Equal(Installed("x64", "libkas-loader.dll"), loader.LoaderLibraryPath);
                Assert.Equal(data.Resolve("bases\\as\\bases\\"), loader.BasesFolder);
                Assert.Equal(data.Resolve("bases\\as\\bases\\db.fs"), loader.DatabasePath);
                // The expected temp folder is under the av branch of the data folder, not the as
                // branch, even though this is the antispam loader.
                Assert.Equal(data.Resolve("bases\\av\\tmp\\"), loader.TempFolder);
                // The loader is expected to hold the same infrastructure instance that the
                // container exposes, not a second one.
                Assert.Same(antispam.AntispamInfrastructure(), loader.Infrastructure);

                // The environment is reached through its logging decorator. If the wrapping order
                // changes, either cast throws InvalidCastException and the test fails before any
                // assertion.
                var environment = (AntispamEnvironment)((EkaEnvironmentLoggingDecorator)loader.Infrastructure.Environment).Inner;
                Assert.Equal(data.Resolve("bases\\as\\pqueue\\antispam_pq.db"), environment.PersistentQueueDbPath);
                Assert.Equal(side.Host.InstallationIdentifier, environment.InstallationId);
                var config = loader.Infrastructure.Config;
                Assert.Equal(Installed("antispam_services_config.kvdb"), config.SettingsDbFilePath);
                Assert.True(config.SaveSettingsChanges);
                // The root container is disposed inside the using block, so it is released before
                // the data folder is disposed.
                side.Root.Dispose();
            }
        }

        [Fact]
        public void AntispamEngineDoesNotStartWithoutItsProfileFolder()
        {
            // The profile folder is left out on purpose.
            using (var data = new TestDataFolder("bases\\as\\bases\\", "bases\\as\\pqueue\\"))
            {
                var side = new ExampleServiceSide(data.Path);
                // Creating the container does not throw. The missing folder is reported only when
                // eager initialization runs.
                side.CreateAntispam();

                var error = Assert.Throws<DirectoryNotFoundException>(() => side.EagerObjectsInitializer.Initialize());
                // The message has to contain the full resolved path of the missing folder, not
                // only its relative name.
                Assert.Contains(data.Resolve("bases\\as\\profile\\"), error.Message);
            }
        }

        [Fact]
        public void CompilerWorksOnCopiesOfTheInstallationDatabasesAndGetsTheLogLevel()
        {
            using (var install = new TestDataFolder())
            using (var root = new LiteContainer())
            {
                var settings = install.WriteFile("antispam_services_config.kvdb", "settings");
                var storage = install.WriteFile("antispam_storage.kvdb", "storage");
                // The last argument, 3, is a raw log level. It is expected to reach the loader
                // unchanged, while the compiler and infrastructure report their own levels.
                var container = new KasCompilerContainer(root, install.Path, install.Resolve("service"), install.Resolve("bases"), install.Resolve("temp"), install.Resolve("db.fs"), 3);

                var compiler = container.KasCompiler();
                var loader = compiler.Loader;
                var config = loader.Infrastructure.Config;
                // The settings and storage databases must be copies. Their paths differ from the
                // originals, but their contents match.
                Assert.NotEqual(settings, config.SettingsDbFilePath);
                Assert.NotEqual(storage, config.DataDbFilePath);
                Assert.Equal("settings", File.ReadAllText(config.SettingsDbFilePath));
                Assert.Equal("storage", File.ReadAllText(config.DataDbFilePath));
                // Settings changes are not saved, so the compiler does not write back to the
                // installation databases.
                Assert.False(config.SaveSettingsChanges);

                Assert.Equal(install.Resolve("x64\\libkas-loader.dll"), loader.LoaderLibraryPath);
                Assert.Equal(install.Resolve("bases"), loader.BasesFolder);
                Assert.Equal(install.Resolve("db.fs"), loader.DatabasePath);
                Assert.Equal(install.Resolve("temp"), loader.TempFolder);
                Assert.Equal(3, loader.LogLevel);
                // The compiler's own level is expected to be Warning, whatever raw number the
                // loader gets.
                Assert.Equal(LogLevel.Warning, compiler.LogLevel);
                Assert.Equal(install.Resolve("service"), compiler.ServiceDirectory);
                Assert.Equal(EkaTraceLevel.Debug, loader.Infrastructure.VerbosityLevel);
            }
        }

        [Fact]
        public void KsnContainerCreatesItsFoldersAndBuildsTheSenderOverTheHost()
        {
            using (var data = new TestDataFolder())
            {
                var side = new ExampleServiceSide(data.Path);
                // Eager initialization runs before the Ksn container is created. The folders are
                // checked only after the facade has been requested.
                side.EagerObjectsInitializer.Initialize();
                var ksn = side.CreateKsn();

                var infrastructure = ksn.InfrastructureFacade();
                // All three folders are expected to exist even though the test never creates them.
                Assert.True(Directory.Exists(data.Resolve("bases\\ksn\\pqueue")));
                Assert.True(Directory.Exists(data.Resolve("bases\\ksn\\")));
                Assert.True(Directory.Exists(data.Resolve("bases\\ksn\\cache\\")));

                var config = infrastructure.Config;
                Assert.Equal(Installed("ksn_settings.kvdb"), config.SettingsDbFilePath);
                Assert.Equal(Installed("ksn_storage.kvdb"), config.DataDbFilePath);
                // The array is compared element by element, so the order of the module files
                // matters as well as the names.
                Assert.Equal(new[] { "instrumental.esm", "app_core.esm", "ksn.esm", "crypto_pdk.esm" }, config.EsmFiles);
                // Both save flags must be true. The single assertion fails if either one is false.
                Assert.True(config.SaveSettingsChanges && config.SaveDataChanges);
                Assert.Equal(data.Resolve("bases\\ksn\\"), config.BasesFolder);
                Assert.Equal(data.Resolve("bases\\ksn\\cache\\"), config.ModuleCacheFolder);

                var environment = (KsnEnvironment)((EkaEnvironmentLoggingDecorator)infrastructure.Environment).Inner;
                Assert.Equal(data.Resolve("bases\\ksn\\pqueue\\ksn_pq.db"), environment.PersistentQueueDbPath);
                Assert.Equal(side.Host.InstallationIdentifier, environment.InstallationId);
                // The host object itself must be the notifier of the state change handler, so
                // state changes reach the host directly.
                Assert.Same(side.Host, ((KsnStateChangeHandler)infrastructure.StateChangeHandler).Notifier);
                side.Root.Dispose();
            }
        }

        [Fact]
        public void NotModifiableConfigPointsAtCopiesThatDisposeRemoves()
        {
            using (var install = new TestDataFolder())
            {
                var settings = install.WriteFile("licensing_settings.kvdb", "settings");
                var storage = install.WriteFile("licensing_storage.kvdb", "storage");

                // The non-modifiable holder copies both licensing databases into one folder, and
                // its config points at the copies.
                var holder = LicensingInfrastructureConfigHolderFactory.Create(new PathResolver(install.Path));
                var config = holder.InfrastructureConfig;
                Assert.NotEqual(settings, config.SettingsDbFilePath);
                Assert.NotEqual(storage, config.DataDbFilePath);
                Assert.Equal("settings", File.ReadAllText(config.SettingsDbFilePath));
                Assert.Equal("storage", File.ReadAllText(config.DataDbFilePath));
                var copiesFolder = Path.GetDirectoryName(config.SettingsDbFilePath);
                // Both copies are expected to share one folder, which is what allows a single
                // directory removal on dispose.
                Assert.Equal(copiesFolder, Path.GetDirectoryName(config.DataDbFilePath));

                holder.Dispose();
                // Disposing the holder removes the copies folder but leaves the original files in
                // place.
                Assert.False(Directory.Exists(copiesFolder));
                Assert.True(File.Exists(settings) && File.Exists(storage));
            }
        }

        [Fact]
        public void ModifiableConfigPointsAtTheOriginalsAndABlankPathIsPassedOn()
        {
            using (var install = new TestDataFolder())
            {
                var settings = install.WriteFile("licensing_settings.kvdb", "settings");
                var storage = install.WriteFile("licensing_storage.kvdb", "storage");

                // The modifiable holder uses the installation files directly and saves settings
                // changes.
                using (var modifiable = LicensingInfrastructureConfigHolderFactory.CreateModifiable(new PathResolver(install.Path)))
                {
                    Assert.Equal(settings, modifiable.InfrastructureConfig.SettingsDbFilePath);
                    Assert.Equal(storage, modifiable.InfrastructureConfig.DataDbFilePath);
                    Assert.True(modifiable.InfrastructureConfig.SaveSettingsChanges);
                }

                // An empty settings path is passed through. With the final argument false, the
                // storage path is still replaced by a copy, whose contents are then checked.
                using (var blank = new InfrastructureConfigHolder(install.Path, "", storage, new[] { "app_core.esm" }, false))
                {
                    Assert.Equal("", blank.InfrastructureConfig.SettingsDbFilePath);
                    Assert.NotEqual(storage, blank.InfrastructureConfig.DataDbFilePath);
                    Assert.Equal("storage", File.ReadAllText(blank.InfrastructureConfig.DataDbFilePath));
                }
            }
        }
    }
}
