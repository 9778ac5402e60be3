/*
 * Builds the licensing infrastructure and its supporting settings from one
 * LicensingContainerArguments object. The constructor registers activation settings, licensing
 * settings and the current time provider, then registers the infrastructure from the config,
 * environment, bases info, time and certificate delegates returned by the private Register
 * helpers. The infrastructure factory builds a tracer with fixed message adjustments, then applies
 * proxy and verbosity settings before returning the object. Each helper returns its registered
 * delegate, and that delegate, not a built object, is what the infrastructure factory receives.
 */
using System;
using System.IO;
using Enterprise.AI.Interfaces;
using Enterprise.AI.Interop;
using Enterprise.AI.Interop.Licensing;
using Enterprise.Common.EkaEnviroments;
using Enterprise.Common.EkaTracer;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Logging;
using Enterprise.Common.TimeManagment;
using Enterprise.Common.Utilities;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Subsets;
using Enterprise.Eka.Interfaces;
using Enterprise.Eka.Interfaces.Licensing;
using Enterprise.Eka.Interfaces.Service.ProcessManagement;
using Enterprise.Licensing;
using Enterprise.Resources.Strings;

namespace Enterprise.Containers.Licensing
{
    public sealed class LicensingInfrastructureContainer : LiteContainerBase
    {
        private readonly LicensingContainerArguments _arguments;
        public LicensingInfrastructureContainer(LicensingContainerArguments arguments) : base(arguments.Container)
        {
            // Kept for the factory lambdas, which read the arguments only when they run.
            _arguments = arguments;

            ActivationSettingsProvider = RegisterSingleton(() => new ActivationSettingsProvider(arguments.ConfigurationManager.Invoke(), arguments.LocalizationId.Invoke()));
            // Reads two files resolved from the installation path; File.ReadAllBytes throws if
            // either is missing or unreadable, and that exception surfaces from this factory.
            LicensingSettings = RegisterSingleton(() => new LicensingSettings(File.ReadAllBytes(_arguments.InstallationPathResolver.Invoke().Resolve("kl.pbv")),
                File.ReadAllBytes(_arguments.InstallationPathResolver.Invoke().Resolve("oper.pbv")), _arguments.AppInfoId));
            // Registered before the infrastructure so the same delegate serves both the public
            // property and the infrastructure factory.
            LicensingCurrentTimeProvider = RegisterLicensingCurrentTimeProvider();
            LicensingInfrastructure = RegisterLicensingInfrastructure(RegisterInfrastructureConfig(), RegisterEnvironment(), RegisterBasesInfoProvider(), LicensingCurrentTimeProvider, RegisterTrustedCertificatesProvider());
        }

        public Func<LicensingInfrastructure> LicensingInfrastructure { get; }
        public Func<ILicensingCurrentTimeProvider> LicensingCurrentTimeProvider { get; }
        public Func<LicensingSettings> LicensingSettings { get; }
        public Func<ActivationSettingsProvider> ActivationSettingsProvider { get; }

        private Func<IBasesInfoForLicensingProvider> RegisterBasesInfoProvider()
        {
            return RegisterSingleton(() => new BasesInfoForLicensingProvider(_arguments.BasesStatus));
        }

        private Func<ILicensingCurrentTimeProvider> RegisterLicensingCurrentTimeProvider()
        {
            return RegisterSingleton(() => new LicensingCurrentTimeProvider(_arguments.CurrentTimeProvider.Invoke(), _arguments.ConfigurationManager.Invoke()));
        }

        private Func<ITrustedCertificatesProvider> RegisterTrustedCertificatesProvider()
        {
            return RegisterSingleton(() => new TrustedCertificatesProvider());
        }

        private Func<InfrastructureConfig> RegisterInfrastructureConfig()
        {
            // Wraps the caller's delegate in a registration of this container.
            return RegisterSingleton(() => _arguments.InfrastructureConfig.Invoke());
        }

        private Func<IEkaEnvironment> RegisterEnvironment()
        {
            // The data folder is passed as a delegate, so the path is resolved from local settings
            // only when the environment invokes it, while the temp path is read when the factory
            // runs.
            return RegisterSingleton(() => new EkaEnvironmentLoggingDecorator(_arguments.LicensingComponentLogger.Invoke(), new LicensingEnvironment(Path.GetTempPath(),
                () => _arguments.InstallationPathResolver.Invoke().Resolve(_arguments.ConfigurationManagerForLocalSettings.Invoke().Load<IProductFolders>().DataFolderPath))));
        }

        private Func<LicensingInfrastructure> RegisterLicensingInfrastructure(Func<InfrastructureConfig> infrastructureConfig, Func<IEkaEnvironment> environment, Func<IBasesInfoForLicensingProvider> basesInfoProvider,
                                                                              Func<ILicensingCurrentTimeProvider> licensingCurrentTimeProvider, Func<ITrustedCertificatesProvider> trustedCertificatesProvider)
        {
            return RegisterSingleton(() =>
            {
                // The tracer maps logger levels to errors and verbose, and each record pairs one
                // of the listed message texts with EkaTraceLevel.Important.
                var licensingInfrastructure = new LicensingInfrastructure(new TraceMessagesAdjustmentEkaTracerAdapter(
                        new EkaTracerAdapter(_arguments.LicensingComponentLogger.Invoke(), EkaTraceLevelMappings.ToErrorsAndVerbose),
                        new []
                        {
                              new TraceMessageAdjustmentRecord("Unknown protection level:0", EkaTraceLevel.Important) ,
                              new TraceMessageAdjustmentRecord("Unknown updater level:0", EkaTraceLevel.Important) ,
                              new TraceMessageAdjustmentRecord("checkActiveLicense failed: 0xa04c001e", EkaTraceLevel.Important) ,
                              new TraceMessageAdjustmentRecord("Can't get alive service iface=0x00000000, serviceKey=0x6084d671", EkaTraceLevel.Important) ,
                              new TraceMessageAdjustmentRecord("Failed to get ITrustedTimeSecureStorage", EkaTraceLevel.Important),
                              new TraceMessageAdjustmentRecord("Failed getting IActivationCodeProvider", EkaTraceLevel.Important),
                        }),
                    infrastructureConfig.Invoke(),
                    environment.Invoke(),
                    basesInfoProvider.Invoke(),
                    licensingCurrentTimeProvider.Invoke(),
                    trustedCertificatesProvider.Invoke());
                // Proxy and verbosity are set before the object is returned, so callers of
                // LicensingInfrastructure receive it already configured.
                licensingInfrastructure.SetProxySettings(_arguments.ProxySettings.Invoke());
                // Passes Maximum together with the verbose-logging flag read from the arguments
                // when the factory runs.
                licensingInfrastructure.SetVerbosityLevel(EkaTraceLevel.Maximum, _arguments.IsVerboseLoggingEnabled.Invoke());
                return licensingInfrastructure;
            });
        }
    }
}
