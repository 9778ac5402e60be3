// Stand-in for the product's licensing PDK interop library (namespace Enterprise.AI.Interop.Licensing): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.AI.Interfaces;
using Enterprise.Common.Interop.Interfaces;
using Enterprise.Common.Licensing;
using Enterprise.Common.TimeManagment;
using Enterprise.Eka.Interfaces;
using Enterprise.Eka.Interfaces.Licensing;

namespace Enterprise.AI.Interop.Licensing
{
    public interface IBasesInfoForLicensingProvider
    {
    }

    public interface ILicensingPdkFacade
    {
    }

    public interface ITrustedCertificatesProvider
    {
    }

    public class LicensingEnvironment : IEkaEnvironment
    {
        /// <summary>
        /// Both arguments are ignored in this stub: no temp folder is kept and getDataFolder is
        /// never called.
        /// </summary>
        public LicensingEnvironment(string tempFolder, Func<string> getDataFolder)
        {
        }
    }

    public class LicensingInfrastructure
    {
        /// <summary>
        /// This stub keeps only the configuration; the tracer, environment, bases-info, time and
        /// certificate providers are dropped.
        /// </summary>
        public LicensingInfrastructure(
            IEkaTracer tracer,
            InfrastructureConfig config,
            IEkaEnvironment environment,
            IBasesInfoForLicensingProvider basesInfoProvider,
            ILicensingCurrentTimeProvider currentTimeProvider,
            ITrustedCertificatesProvider trustedCertificatesProvider)
        {
            Config = config;
        }

        public InfrastructureConfig Config { get; }

        public ProxySettings ProxySettings { get; private set; }

        public EkaTraceLevel VerbosityLevel { get; private set; }

        public bool IsVerboseLoggingEnabled { get; private set; }

        public void SetProxySettings(ProxySettings proxySettings)
        {
            ProxySettings = proxySettings;
        }

        public void SetVerbosityLevel(EkaTraceLevel level, bool isVerboseLoggingEnabled)
        {
            VerbosityLevel = level;
            IsVerboseLoggingEnabled = isVerboseLoggingEnabled;
        }
    }

    public class LicensingPdkFacade : ILicensingPdkFacade
    {
        /// <summary>
        /// The logger argument is dropped in this stub; the other four arguments are only stored.
        /// </summary>
        public LicensingPdkFacade(
            LicensingInfrastructure infrastructure,
            ILicensingDataStorage dataStorage,
            LicensingSettings settings,
            object activationSettings,
            IInteropLogger logger)
        {
            Infrastructure = infrastructure;
            DataStorage = dataStorage;
            Settings = settings;
            ActivationSettings = activationSettings;
        }

        public LicensingInfrastructure Infrastructure { get; }

        public ILicensingDataStorage DataStorage { get; }

        public LicensingSettings Settings { get; }

        public object ActivationSettings { get; }
    }

    public class LicensingSettings
    {
        public LicensingSettings(byte[] klPbv, byte[] operPbv, WellKnownAppInfoId appInfoId)
        {
            KlPbv = klPbv;
            OperPbv = operPbv;
            AppInfoId = appInfoId;
        }

        public byte[] KlPbv { get; }

        public byte[] OperPbv { get; }

        public WellKnownAppInfoId AppInfoId { get; }
    }

    public class TrustedCertificatesProvider : ITrustedCertificatesProvider
    {
        public TrustedCertificatesProvider()
        {
        }
    }
}
