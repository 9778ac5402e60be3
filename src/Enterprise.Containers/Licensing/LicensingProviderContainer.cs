/*
 * Builds a licensing provider on top of a PDK facade. The facade combines the infrastructure,
 * settings and activation settings of a LicensingInfrastructureContainer with a caller-supplied
 * data storage and a logger adapted for interop. The provider is a LicensingProvider over that
 * facade, wrapped together with the licensing current time provider. Both registrations read the
 * stored infrastructure container when their factories run.
 */
using System;
using Enterprise.AI.Interop.Licensing;
using Enterprise.Common.Licensing;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Logging;
using Enterprise.Eka.Interfaces.Licensing;
using Enterprise.Licensing;

namespace Enterprise.Containers.Licensing
{
    public sealed class LicensingProviderContainer : LiteContainerBase
    {
        /// <summary>
        /// Stored before the registrations because both factory lambdas dereference it when they
        /// are invoked.
        /// </summary>
        private readonly LicensingInfrastructureContainer _licensingInfrastructureContainer;

        public LicensingProviderContainer(ILiteContainerContentManager container, LicensingInfrastructureContainer licensingInfrastructureContainer, Func<ILicensingDataStorage> licensingDataStorage, Func<IComponentLogger<LicensingEventType>> licensingComponentLogger) : base(container)
        {
            _licensingInfrastructureContainer = licensingInfrastructureContainer;
            // The facade accessor is only handed to the provider factory and is not exposed as a
            // property.
            Func<ILicensingPdkFacade> licensingPdkFacade = RegisterLicensingPdkFacade(licensingDataStorage, licensingComponentLogger);
            LicensingProvider = RegisterLicensingProvider(licensingPdkFacade);
        }

        public Func<ILicensingProvider> LicensingProvider { get; }

        private Func<ILicensingProvider> RegisterLicensingProvider(Func<ILicensingPdkFacade> licensingPdkFacade)
        {
            // The wrapper takes its time source from the infrastructure container's licensing time
            // provider, not from the service's general current time provider.
            return RegisterSingleton<ILicensingProvider>(() =>
                                                    new LicensingProviderWithCorrectExpirationInAllTimeZonesWrapper(
                                                        new LicensingProvider(licensingPdkFacade()),
                                                        _licensingInfrastructureContainer.LicensingCurrentTimeProvider()));
        }

        private Func<ILicensingPdkFacade> RegisterLicensingPdkFacade(Func<ILicensingDataStorage> licensingDataStorage, Func<IComponentLogger<LicensingEventType>> licensingComponentLogger)
        {
            return RegisterSingleton(() =>
                                     new LicensingPdkFacade(
                                         _licensingInfrastructureContainer.LicensingInfrastructure(),
                                         licensingDataStorage(),
                                         _licensingInfrastructureContainer.LicensingSettings(),
                                         _licensingInfrastructureContainer.ActivationSettingsProvider().GetActivationSettings(),
                                         new Common.Logging.InteropLoggerAdapterForComponentLogger(licensingComponentLogger())));
        }
    }
}
