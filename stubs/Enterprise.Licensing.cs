// Stand-in for the product's licensing library (namespace Enterprise.Licensing): a small replacement written for this layer, not the product's code.
using System;
using System.Threading;
using Enterprise.AI.Interop.Licensing;
using Enterprise.Common.Licensing;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Logging;
using Enterprise.Common.TimeManagment;
using Enterprise.Common.Threading;
using Enterprise.Configuration;
using Enterprise.Configuration.UpdateNotifications;
using Enterprise.Licensing.LicensingStatus;

namespace Enterprise.Licensing
{
    public interface ILicensingKeyDataProvider
    {
    }

    public interface ILicensingManagementContainer
    {
        Func<ILicensingProvider> LicensingProvider { get; }

        void Save();
    }

    public class ActivationSettingsProvider
    {
        private readonly string _localizationId;

        public ActivationSettingsProvider(IConfigurationManager configurationManager, string localizationId)
        {
            _localizationId = localizationId;
        }

        public object GetActivationSettings()
        {
            return _localizationId;
        }
    }

    public class ActiveOnRequestLicensingProvider : ILicensingProvider
    {
        private readonly Lazy<ILicensingManagementContainer> _managementContainer;

        public ActiveOnRequestLicensingProvider(
            IComponentLogger<LicensingEventType> logger,
            Func<ILiteContainerContentManager, ILicensingManagementContainer> createManagementContainer)
        {
            _managementContainer = new Lazy<ILicensingManagementContainer>(
                () => createManagementContainer(new Enterprise.Common.LiteContainer.LiteContainer()),
                LazyThreadSafetyMode.ExecutionAndPublication);
        }

        public ILicensingManagementContainer GetManagementContainer()
        {
            return _managementContainer.Value;
        }
    }

    public class BaseManagementLicensingProvider : ILicensingProvider
    {
        public BaseManagementLicensingProvider(ILicensingProvider inner, Action save)
        {
            Inner = inner;
        }

        public ILicensingProvider Inner { get; }
    }

    public class BasesInfoForLicensingProvider : IBasesInfoForLicensingProvider
    {
        public BasesInfoForLicensingProvider(Func<IBasesStatus> basesStatus)
        {
        }
    }

    public class LicensingDataStorage : ILicensingDataStorage
    {
        private int _persistCount;

        public LicensingDataStorage(IConfigurationManager configurationManager)
        {
        }

        public int PersistCount
        {
            get { return Volatile.Read(ref _persistCount); }
        }

        public void Persist()
        {
            Interlocked.Increment(ref _persistCount);
        }
    }

    public class LicensingDataStorageAutoRefresher
    {
        public LicensingDataStorageAutoRefresher(
            ILicensingProvider provider,
            IDelayedJobExecuter delayedJobExecuter,
            IComponentLogger<LicensingEventType> logger,
            TimeSpan refreshPeriod)
        {
        }
    }

    public class LicensingKeyDataProvider : ILicensingKeyDataProvider
    {
        public LicensingKeyDataProvider(ILicensingStatusProvider statusProvider)
        {
            StatusProvider = statusProvider;
        }

        public ILicensingStatusProvider StatusProvider { get; }
    }

    public class LicensingProvider : ILicensingProvider
    {
        public LicensingProvider(ILicensingPdkFacade pdkFacade)
        {
            PdkFacade = pdkFacade;
        }

        public ILicensingPdkFacade PdkFacade { get; }
    }

    public class LicensingProviderSynchronizingWrapper : ILicensingProvider
    {
        public LicensingProviderSynchronizingWrapper(ILicensingProvider inner)
        {
            Inner = inner;
        }

        public ILicensingProvider Inner { get; }
    }

    public class LicensingProviderWithCorrectExpirationInAllTimeZonesWrapper : ILicensingProvider
    {
        public LicensingProviderWithCorrectExpirationInAllTimeZonesWrapper(ILicensingProvider inner, ILicensingCurrentTimeProvider timeProvider)
        {
            Inner = inner;
        }

        public ILicensingProvider Inner { get; }
    }

    public class LicensingProxySettingsSwitcher
    {
        public LicensingProxySettingsSwitcher(
            SubsetUpdatingNotifier subsetUpdatingNotifier,
            LicensingInfrastructure licensingInfrastructure,
            Func<ProxySettings> proxySettings,
            IComponentLogger<LicensingEventType> logger)
        {
        }
    }

    public class TestableLicensingProviderDecorator : ILicensingProvider
    {
        public TestableLicensingProviderDecorator(ILicensingProvider inner)
        {
            Inner = inner;
        }

        public ILicensingProvider Inner { get; }
    }
}
