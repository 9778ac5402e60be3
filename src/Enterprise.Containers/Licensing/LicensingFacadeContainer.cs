/*
 * Exposes the client side of the licensing service: an adapter over a pool of out-of-process
 * ILicensingProvider services obtained from the shared facade container, with an operation timeout
 * that callers can replace. The service instance controller is forwarded from the facade container
 * on each call rather than registered here.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Enterprise.Common.Licensing;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Logging;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Licensing.Adapters;

namespace Enterprise.Containers.Licensing
{
    public class LicensingFacadeContainer : LiteContainerBase
    {
        public LicensingFacadeContainer(ILiteContainerContentManager container, CommonOutprocServiceFacadeContainer outprocServiceFacadeContainer, Func<ISupportInformationLogger> supportInformationLogger) : base(container)
        {
            // The first lambda reads this property back and the default is ten minutes; the
            // provider factory below calls the accessor at the moment the adapter is constructed.
            LicensingOperationTimeout = RegisterOverridableSingleton(() => LicensingOperationTimeout, () => TimeSpan.FromMinutes(10));

            LicensingProvider = RegisterSingleton(() => new LicensingProviderAdapterForPool<ILicensingProvider>(outprocServiceFacadeContainer.GetServicePool<ILicensingProvider>(true), outprocServiceFacadeContainer.ServiceOutprocControllerWithState(), supportInformationLogger(), LicensingOperationTimeout()));
            ServiceInstanceController = () => outprocServiceFacadeContainer.ServiceOutprocControllerWithState();
        }

        public Func<ILicensingProvider> LicensingProvider { get; private set; }
        public Func<IProcessServiceInstanceController> ServiceInstanceController { get; private set; }

        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", MessageId = "Enterprise.Containers.Licensing.LicensingFacadeContainer.set_LicensingOperationTimeout(System.Func`1<System.TimeSpan>)", Justification = "Are be readable CHANGE_ME ...")]
        public Func<TimeSpan> LicensingOperationTimeout { private get; set; }
    }
}
