// Stand-in for the product's service infrastructure library (namespace Enterprise.Common.ServiceInfrastructure): a small replacement written for this layer, not the product's code.
using System;

namespace Enterprise.Common.ServiceInfrastructure
{
    public class PublishedService
    {
        private PublishedService(object serviceInstance, Type serviceInterfaceType)
        {
            ServiceInstance = serviceInstance;
            ServiceInterfaceType = serviceInterfaceType;
        }

        public object ServiceInstance { get; }

        public Type ServiceInterfaceType { get; }

        public static PublishedService CreatePublishedService(object serviceInstance, Type serviceInterfaceType, bool forLocalClient)
        {
            return new PublishedService(serviceInstance, serviceInterfaceType);
        }

        public static PublishedService CreatePublishedService<TService>(TService serviceInstance, bool forLocalClient)
        {
            return new PublishedService(serviceInstance, typeof(TService));
        }

        public static PublishedService CreatePublishedService<TService>(TService serviceInstance, bool forLocalClient, bool forNonLocalClient)
        {
            return new PublishedService(serviceInstance, typeof(TService));
        }
    }
}
