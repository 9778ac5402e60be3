// Stand-in for the product's licensing time management library (namespace Enterprise.Common.TimeManagment): a small replacement written for this layer, not the product's code.
using Enterprise.Configuration;

namespace Enterprise.Common.TimeManagment
{
    public interface ILicensingCurrentTimeProvider
    {
    }

    public class LicensingCurrentTimeProvider : ILicensingCurrentTimeProvider
    {
        public LicensingCurrentTimeProvider(ICurrentTimeProvider currentTimeProvider, IConfigurationManager configurationManager)
        {
        }
    }
}
