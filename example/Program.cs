/*
 * Runs the whole example. It checks the command line, builds the service side over the data
 * folder, creates each container and facade, and runs eager initialization once. It then prints
 * paths, controller types, timeouts and settings taken from the built objects. Services fetched
 * through local service providers are unwrapped by casting through their decorator chains. The
 * root container is disposed in a finally block, whether or not a step throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Enterprise.AI.Interop.Licensing;
using Enterprise.Common.Ksn;
using Enterprise.Common.Licensing;
using Enterprise.Common.Services;
using Enterprise.Common.Services.Wcf;
using Enterprise.Containers.Antispam;
using Enterprise.Containers.Antivirus;
using Enterprise.Containers.Ksn;
using Enterprise.Containers.Licensing;
using Enterprise.Containers.Updater;
using Enterprise.Licensing;
using Enterprise.Licensing.Adapters;
using Enterprise.Licensing.LicensingStatus;
using Enterprise.Scanning.Antivirus;
using Enterprise.Scanning.Antivirus.Adapters;
using Enterprise.UpdaterFacade;
using Enterprise.UpdaterFacade.UpdaterServices;
using Enterprise.UpdaterFacade.UpdaterServices.Adapters;
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.Containers.Example
{
    // The library's caller: builds every container over the folders on its command line and prints what they computed.
    public static class Program
    {
        /// <summary>
        /// Returns 2 when fewer than two arguments are given, 1 when Run throws and 0 on success;
        /// for example, "Example C:\data C:\compiler" runs with an empty serial number.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Example <data folder> <anti-spam compiler databases folder> [licence serial number]");
                return 2;
            }

            try
            {
                // With only two arguments the serial number is the empty string, and it is later
                // handed to the updater unchanged.
                Run(args[0], args[1], args.Length > 2 ? args[2] : string.Empty);
                return 0;
            }
            catch (Exception exception)
            {
                Console.WriteLine("error: " + exception.Message);
                return 1;
            }
        }

        private static void Run(string dataFolder, string compilerDatabasesFolder, string serialNumber)
        {
            var side = new ExampleServiceSide(dataFolder);
            try
            {
                var common = side.Common;
                // Fetches services from side.Endpoint, the endpoint on which the host's three
                // services were published.
                var serviceProvider = new LocalServiceProvider(side.Endpoint);
                var updaterConfiguration = new ProductSpecificUpdaterConfiguration("Example", "1.0.0.0", "Example server security", false);

                // The proxy getter ignores the configuration manager it receives and always
                // returns proxy settings built from an empty string.
                var licensing = side.CreateLicensing(configurationManager => new ProxySettings(string.Empty));
                // The lambda asks the service provider again on every invocation, so the consumer
                // gets the provider currently served at the endpoint.
                var licensingConsumption = side.CreateLicensingConsumption(() => serviceProvider.GetService<ILicensingProvider>());
                var updater = side.CreateUpdater(updaterConfiguration);
                var antivirus = side.CreateAntivirusScanner("1.0.0.0", scanner => scanner);
                var antispam = side.CreateAntispam();
                // The licensing facade has no bases path, so its bases flag is false; the
                // antivirus facade passes bases\av\bases\, so its flag is true. The licensing,
                // updater and KSN facade containers below all share serviceFacade.
                var serviceFacade = side.CreateFacade("Licensing", "licensing-service", new CommonOutprocServiceFacadeSettings(), MemoryUsageLimitationPolicyFactory.GetDefaultPolicy);
                var antivirusServiceFacade = side.CreateFacade("Antivirus", "antivirus-service", new AntivirusScannerFacadeSettings(), MemoryUsageLimitationPolicyFactory.GetDefaultPolicy, "bases\\av\\bases\\");
                var licensingFacade = new LicensingFacadeContainer(side.Root, serviceFacade, common.SupportInformationLogger);
                var updaterFacade = new UpdaterFacadeContainer(side.Root, serviceFacade, common.SupportInformationLogger);
                var ksnFacade = new KsnFacadeContainer(side.Root, serviceFacade, common.SupportInformationLogger);
                var antivirusFacade = new AntivirusScannerFacadeContainer(side.Root, antivirusServiceFacade, common.SupportInformationLogger);
                // Runs after every container and facade above has been constructed; the KSN and
                // anti-spam compiler containers are created only later in this method.
                side.EagerObjectsInitializer.Initialize();

                Console.WriteLine("common: data path of bases\\av\\bases\\ = " + common.DataPathResolver().Resolve("bases\\av\\bases\\"));
                Console.WriteLine("common: dumps directory = " + common.GetDumpsDirectory());
                Console.WriteLine("common: product culture = " + common.ProductCulture().DisplayName);

                Console.WriteLine("facades: licensing-service controller = " + serviceFacade.ServiceOutprocControllerWithState().GetType().Name
                    + ", antivirus-service controller = " + antivirusServiceFacade.ServiceOutprocControllerWithState().GetType().Name);
                // Each service is cast to its pool adapter type to read Timeout, so a facade
                // returning any other type makes this line throw InvalidCastException.
                Console.WriteLine("facades: timeouts licensing = " + ((LicensingProviderAdapterForPool<ILicensingProvider>)licensingFacade.LicensingProvider()).Timeout
                    + ", updater = " + ((UpdateServiceAdapterForPool)updaterFacade.UpdaterService()).Timeout
                    + ", bases information = " + ((BasesInformationServiceAdapterForPool<IBasesInformationService>)updaterFacade.BasesInformationService()).Timeout
                    + ", KSN = " + ((ZufLightStatisticsSenderAdapterForPool)ksnFacade.ZufLightStatisticsSender()).Timeout
                    + ", antivirus = " + ((AntivirusScannerAdapterForPool)antivirusFacade.AntivirusScanner()).Timeout);

                // Peels the published licensing provider through three wrappers to reach its
                // management container; the next statement goes through two more to reach the PDK
                // facade. Each cast depends on this exact wrapping order.
                var licensingManagement = ((ActiveOnRequestLicensingProvider)((LicensingProviderSynchronizingWrapper)((TestableLicensingProviderDecorator)
                    serviceProvider.GetService<ILicensingProvider>()).Inner).Inner).GetManagementContainer();
                var pdkFacade = (LicensingPdkFacade)((LicensingProvider)((LicensingProviderWithCorrectExpirationInAllTimeZonesWrapper)
                    ((BaseManagementLicensingProvider)licensingManagement.LicensingProvider()).Inner).Inner).PdkFacade;
                Console.WriteLine("licensing: kl.pbv " + pdkFacade.Settings.KlPbv.Length + " bytes, oper.pbv " + pdkFacade.Settings.OperPbv.Length
                    + " bytes, verbose logging " + (pdkFacade.Infrastructure.IsVerboseLoggingEnabled ? "on" : "off"));
                // Prints True only when the consumer's caching status provider wraps the very
                // object the service provider returns; the comparison is by reference.
                Console.WriteLine("licensing: consumer's status provider is over the published provider = "
                    + (((LicensingStatusProviderWithCaching)licensingConsumption.LicensingStatusProvider()).Inner == serviceProvider.GetService<ILicensingProvider>()));

                // Builds a second describer for this process with Local pipe security; the updater
                // services are fetched from it rather than from side.Endpoint.
                var localServices = new LocalServiceProvider(new ServiceProviderFromProcess().CreateEndpointDescriberForProcess(Process.GetCurrentProcess(), WcfServicePipeSecurityType.Local));
                var updateService = localServices.GetService<IUpdateService>();
                // Of the five relative folders, only those that exist after construction are
                // listed; missing ones are dropped silently by the Directory.Exists filter.
                Console.WriteLine("updater: folders created = " + string.Join(", ", new[] { "kvdb", "bases\\ksn\\", "bases\\cache\\", "temp\\updater", "bases\\updater\\pqueue\\" }
                    .Select(folder => common.DataPathResolver().Resolve(folder)).Where(Directory.Exists)));
                Console.WriteLine("updater: Local endpoint serves " + updateService.GetType().Name + " and " + localServices.GetService<IBasesInformationService>().GetType().Name);
                // Unwraps the decorator to reach the updater facade provider, then builds an
                // initialized updater for the serial number, which may be empty, with the
                // BasicPlusXBit instruction set.
                var config = ((UpdateService)((TestableUpdaterServiceDecorator)updateService).Inner).UpdaterFacadeProvider.GetInitializedUpdater(serialNumber, BasesInstructionSet.BasicPlusXBit).Config;
                Console.WriteLine("updater: config ApplicationId = " + config.ApplicationId + ", BuildNumber = " + config.BuildNumber + ", SerialNumber = " + config.SerialNumber
                    + ", InstructionSet = " + config.UserInstructionSet + ", SessionId = " + config.SessionId + ", TempFolder = " + config.TempFolder);

                Console.WriteLine("antivirus: bases folder = " + antivirus.InfrastructureFacade().Config.BasesFolder + ", safe-scan mode = " + antivirus.InfrastructureFacade().IsSafeScanModeEnabled
                    + ", published scanner = " + serviceProvider.GetService<IProductAntivirusScanner>().GetType().Name);

                var ksn = side.CreateKsn();
                // The result is discarded; the KSN folders are listed only after this call.
                ksn.InfrastructureFacade();
                Console.WriteLine("anti-spam: database path = " + antispam.DatabasePath());
                Console.WriteLine("KSN: folders created = " + string.Join(", ", new[] { "bases\\ksn\\", "bases\\ksn\\cache\\", "bases\\ksn\\pqueue" }
                    .Select(folder => common.DataPathResolver().Resolve(folder)).Where(Directory.Exists)));
                // The arguments are the compiler databases folder, its service subfolder, the
                // resolved bases\as\bases\ folder, the system temp path and the anti-spam database
                // path, followed by the literal 2.
                var compiler = new KasCompilerContainer(side.Root, compilerDatabasesFolder, Path.Combine(compilerDatabasesFolder, "service"), common.DataPathResolver().Resolve("bases\\as\\bases\\"),
                    Path.GetTempPath(), antispam.DatabasePath(), 2);
                var compilerConfig = compiler.KasCompiler().Loader.Infrastructure.Config;
                Console.WriteLine("anti-spam compiler: database copies = " + compilerConfig.SettingsDbFilePath + ", " + compilerConfig.DataDbFilePath);
            }
            finally
            {
                // Disposing the root is the only cleanup here; none of the containers built over
                // it is disposed separately.
                side.Root.Dispose();
            }
        }
    }
}
