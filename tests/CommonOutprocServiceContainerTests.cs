/*
 * Tests the common out-of-process container exposed as ExampleServiceSide.Common after eager
 * initialization. The checks cover the resolution of relative data paths, a dumps directory that
 * is under the executing assembly's Logs folder or empty when crash dumps are turned off, and the
 * publishing of the termination waiter as the process terminator. They also check logger component
 * ids and that unknown configuration subsets and services fail with messages naming the requested
 * interface.
 */
using System;
using System.IO;
using Enterprise.Common.Helpers;
using Enterprise.Common.OutprocInfrastructure;
using Enterprise.Common.Services;
using Enterprise.Configuration;
using Enterprise.Containers.Example;
using Enterprise.Logging.ComponentLogging;
using Xunit;

namespace Enterprise.Containers.Tests
{
    public sealed class CommonOutprocServiceContainerTests
    {
        /// <summary>
        /// Empty marker interfaces. Their names are what the failure messages are checked against.
        /// </summary>
        public interface IUnservedSubset
        {
        }

        public interface IUnpublishedService
        {
        }

        [Fact]
        public void ServiceSideResolvesDataAndDumpsPathsAndPublishesItsTerminator()
        {
            using (var data = new TestDataFolder())
            {
                var side = new ExampleServiceSide(data.Path);
                var common = side.Common;
                side.EagerObjectsInitializer.Initialize();

                Assert.Equal(data.Resolve("bases\\av\\bases\\"), common.DataPathResolver().Resolve("bases\\av\\bases\\"));
                Assert.Equal(Path.Combine(PathHelper.GetExecutingAssemblyDirectoryFullPath(), "Logs"), common.GetDumpsDirectory());
                // The waiter from the container and the service fetched through the endpoint must
                // be the same instance.
                Assert.Same(common.GetTerminationWaiter(), new LocalServiceProvider(side.Endpoint).GetService<IProcessTerminator>());
                // The cast assumes the logger is a ComponentLogger. The id must equal the name
                // passed in.
                Assert.Equal("Scanner", ((ComponentLogger)common.CreateComponentLogger("Scanner")).LoggingComponentId);
                side.Root.Dispose();
            }
        }

        [Fact]
        public void DumpsOffGivesEmptyDumpsDirectory()
        {
            using (var data = new TestDataFolder())
            {
                var side = new ExampleServiceSide(data.Path);
                // The flag is set before initialization, and the test then expects an empty dumps
                // directory rather than the Logs path.
                side.Host.CreateCrashDumpOnUnhandledExceptions = false;
                side.EagerObjectsInitializer.Initialize();

                Assert.Equal(string.Empty, side.Common.GetDumpsDirectory());
                side.Root.Dispose();
            }
        }

        [Fact]
        public void UnservedSubsetAndUnpublishedServiceFailNamingThem()
        {
            using (var data = new TestDataFolder())
            {
                var side = new ExampleServiceSide(data.Path);
                side.EagerObjectsInitializer.Initialize();

                // ThrowsAny accepts any exception type, so only the message content is pinned down
                // for either failure.
                var subsetError = Assert.ThrowsAny<Exception>(() => side.Common.ConfigurationManager().Load<IUnservedSubset>());
                Assert.Contains(nameof(IUnservedSubset), subsetError.Message);
                var serviceError = Assert.ThrowsAny<Exception>(() => side.Common.ServiceProvider().GetService<IUnpublishedService>());
                Assert.Contains(nameof(IUnpublishedService), serviceError.Message);
                side.Root.Dispose();
            }
        }
    }
}
