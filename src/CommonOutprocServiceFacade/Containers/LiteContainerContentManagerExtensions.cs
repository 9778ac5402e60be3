/*
 * Registers a WCF services publisher as a container singleton and queues it for eager creation, so
 * services get published when eager initialization runs. Nothing is built during the
 * PublishServices call itself. The services function, aspect applier and logger delegates run only
 * when the singleton factory first executes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Enterprise.Common.Aop;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.LiteContainer.EagerInitialization;
using Enterprise.Common.Logging;
using Enterprise.Common.ServiceInfrastructure;
using Enterprise.Common.Services;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Common.Services.Wcf;

namespace Enterprise.Containers
{
    public static class LiteContainerContentManagerExtensions
    {
        public static void PublishServices(
            this ILiteContainerContentManager container,
            Func<IEnumerable<PublishedService>> publishedServices,
            IEagerObjectsInitializer eagerObjectsInitializer,
            Func<IAspectApplier> loggingAspectApplier,
            Func<IComponentLogger> logger,
            WcfServicePipeSecurityType wcfServicePipeSecurityType = WcfServicePipeSecurityType.NetLocalSystemAndAdmins,
            EventSeverity wcfPublishedEventSeverity = EventSeverity.Info)
        {
            // Each service instance is wrapped by the logging aspect applier under its own
            // interface type. ToArray materializes the wrapped list once for each time this
            // delegate is called.
            Func<IEnumerable<PublishedService>> publishedServicesWithAspectsGetter = () =>
                publishedServices()
                        .Select(service => PublishedService.CreatePublishedService(loggingAspectApplier().Apply(service.ServiceInstance, service.ServiceInterfaceType), service.ServiceInterfaceType, true))
                        .ToArray();

            // RegisterSingleton returns an accessor delegate, and calling it is what invokes this
            // factory. The pipe endpoint is described for the current process using the requested
            // pipe security type.
            Func<WcfServicesPublisher> publishedServiceGetter = container.RegisterSingleton(() =>
                new WcfServicesPublisher(
                    publishedServicesWithAspectsGetter(),
                    new ServiceProviderFromProcess().CreateEndpointDescriberForProcess(Process.GetCurrentProcess(), wcfServicePipeSecurityType),
                    logger(),
                    null,
                    wcfPublishedEventSeverity
                )
            );

            // The eager initializer only gets a lambda that calls the accessor, so the publisher
            // comes into being when the initializer runs its queued items.
            eagerObjectsInitializer.Add(() => publishedServiceGetter());
        }
    }
}
