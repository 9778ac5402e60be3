// Stand-in for the product's service safety valve (namespace Enterprise.Common.Services.ServiceProcessManagement.SafetyValve): a small replacement written for this layer, not the product's code.
namespace Enterprise.Common.Services.ServiceProcessManagement.SafetyValve
{
    public class ThroughputSafetyValve
    {
        public ThroughputSafetyValve(int throughput)
        {
        }
    }
}
