// Stand-in for the product's reactive tests support library (namespace Enterprise.Common.ReactiveTests): a small replacement written for this layer, not the product's code.
using System;
using System.Diagnostics;
using System.IO;
using Enterprise.Common.ServiceInfrastructure;
using Enterprise.Common.Services;
using Enterprise.Common.Services.Wcf;

namespace Enterprise.Common.ReactiveTests
{
    public class ReactiveTestsFacadePublisher
    {
        /// <summary>
        /// All three arguments are ignored; this stub publishes no services.
        /// </summary>
        public ReactiveTestsFacadePublisher(PublishedService[] publishedServices, string processName, IDisposableServiceProvider serviceProvider)
        {
        }

        public static IDisposableServiceProvider CreateDefaultServiceProvider()
        {
            return new LocalServiceProvider(
                new ServiceProviderFromProcess().CreateEndpointDescriberForProcess(Process.GetCurrentProcess(), WcfServicePipeSecurityType.Local));
        }
    }

    public static class TestHarnessPresenceSignaler
    {
        private const string EnvironmentVariableName = "ENTERPRISE_TEST_HARNESS";
        private const string EnablerFileName = "test-harness.enabler";

        public static bool IsTestHarnessPresent
        {
            get
            {
                return Environment.GetEnvironmentVariable(EnvironmentVariableName) == "1"
                    || File.Exists(Path.Combine(AppContext.BaseDirectory, EnablerFileName));
            }
        }
    }
}
