// Stand-in for the product's service access library (namespace Enterprise.Common.Services): a small in-process replacement written for this layer, not the product's code.
using System;
using System.Diagnostics;
using Enterprise.Common.Aop;
using Enterprise.Common.ServiceInfrastructure;
using Enterprise.Common.Services.Wcf;

namespace Enterprise.Common.Services
{
    public interface IProvider
    {
        T GetService<T>();
    }

    public interface IDisposableServiceProvider : IProvider, IDisposable
    {
    }

    public class ServiceProviderFromProcess
    {
        public ServiceProviderFromProcess()
        {
        }

        public IWcfServiceEndpointDescriber CreateEndpointDescriberForProcess(Process process, WcfServicePipeSecurityType securityType)
        {
            return new ProcessEndpointDescriber("net.pipe://localhost/" + process.Id + "/" + securityType);
        }

        private sealed class ProcessEndpointDescriber : IWcfServiceEndpointDescriber
        {
            public ProcessEndpointDescriber(string endpointName)
            {
                EndpointName = endpointName;
            }

            public string EndpointName { get; }
        }
    }

    public class AspectedServiceProviderFromProcess
    {
        public AspectedServiceProviderFromProcess(ServiceProviderFromProcess serviceProviderFromProcess, IAspectApplier aspectApplier)
        {
        }
    }

    public class LocalServiceProvider : IDisposableServiceProvider
    {
        private readonly IWcfServiceEndpointDescriber _endpointDescriber;

        public LocalServiceProvider(IWcfServiceEndpointDescriber endpointDescriber)
        {
            _endpointDescriber = endpointDescriber;
        }

        public T GetService<T>()
        {
            PublishedService[] published = PublishedServicesRegistry.GetPublished(_endpointDescriber.EndpointName);
            for (int i = published.Length - 1; i >= 0; i--)
            {
                if (published[i].ServiceInstance is T service)
                {
                    return service;
                }
            }
            throw new InvalidOperationException("No service of type " + typeof(T).Name + " is published at the endpoint " + _endpointDescriber.EndpointName + ".");
        }

        public void Dispose()
        {
        }
    }
}
