/*
 * Builds a licensing provider whose data lives in a LicensingDataStorage backed by the
 * configuration manager, and lets that provider persist its changes. The same storage accessor is
 * given to a LicensingProviderContainer, and Save, passed as a callback to the management
 * provider, calls Persist on that storage.
 */
using System;
using Enterprise.Common.LiteContainer;
using Enterprise.Configuration;
using Enterprise.Licensing;

namespace Enterprise.Containers.Licensing
{
    public sealed class LicensingSubsetStorageBasedContainer : LiteContainerBase, ILicensingManagementContainer
    {
        private readonly LicensingProviderContainer _licensingProviderContainer;
        private readonly Func<LicensingDataStorage> _licensingDataStorage;

        public Func<Common.Licensing.ILicensingProvider> LicensingProvider { get; }

        public LicensingSubsetStorageBasedContainer(ILiteContainerContentManager container, LicensingInfrastructureContainer licensingInfrastructureContainer, LicensingContainerArguments arguments) : base(container)
        {
            // Must be assigned before the provider container is constructed, since the accessor
            // held in this field is passed to it directly.
            _licensingDataStorage = RegisterLicensingDataStorage(arguments.ConfigurationManager);

            _licensingProviderContainer = new LicensingProviderContainer(container, licensingInfrastructureContainer, _licensingDataStorage, arguments.LicensingComponentLogger);
            LicensingProvider = RegisterManagementLicensingProvider();
        }

        /// <summary>
        /// Persists the same storage instance the inner provider container was given.
        /// </summary>
        public void Save()
        {
            _licensingDataStorage().Persist();
        }

        private Func<LicensingDataStorage> RegisterLicensingDataStorage(Func<IConfigurationManager> configurationManager)
        {
            return RegisterSingleton(() => new LicensingDataStorage(configurationManager()));
        }

        private Func<Common.Licensing.ILicensingProvider> RegisterManagementLicensingProvider()
        {
            return RegisterSingleton(() => new BaseManagementLicensingProvider(_licensingProviderContainer.LicensingProvider(), Save));
        }
    }
}
