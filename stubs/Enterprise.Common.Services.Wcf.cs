// Stand-in for the product's WCF named-pipe service transport (namespace Enterprise.Common.Services.Wcf): a small in-process replacement written for this layer, not the product's code.
using System.Collections.Generic;
using Enterprise.Common.Logging;
using Enterprise.Common.ServiceInfrastructure;

namespace Enterprise.Common.Services.Wcf
{
    public interface IWcfServiceEndpointDescriber
    {
        string EndpointName { get; }
    }

    public enum WcfServicePipeSecurityType
    {
        Local,
        NetLocalSystemAndAdmins
    }

    public class WcfServicesPublisher
    {
        public WcfServicesPublisher(IEnumerable<PublishedService> services, IWcfServiceEndpointDescriber endpointDescriber, IComponentLogger logger, object behaviour, EventSeverity publishedEventSeverity)
        {
            PublishedServicesRegistry.Publish(endpointDescriber.EndpointName, services);
        }
    }

    internal static class PublishedServicesRegistry
    {
        private static readonly Dictionary<string, List<PublishedService>> Endpoints = new Dictionary<string, List<PublishedService>>();

        public static void Publish(string endpointName, IEnumerable<PublishedService> services)
        {
            lock (Endpoints)
            {
                if (!Endpoints.TryGetValue(endpointName, out List<PublishedService> published))
                {
                    published = new List<PublishedService>();
                    Endpoints.Add(endpointName, published);
                }
                published.AddRange(services);
            }
        }

        public static PublishedService[] GetPublished(string endpointName)
        {
            lock (Endpoints)
            {
                return Endpoints.TryGetValue(endpointName, out List<PublishedService> published) ? published.ToArray() : new PublishedService[0];
            }
        }
    }
}
