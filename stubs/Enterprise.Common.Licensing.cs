// Stand-in for the product's common licensing library (namespace Enterprise.Common.Licensing): a small replacement written for this layer, not the product's code.
using Enterprise.Licensing.LicensingStatus;

namespace Enterprise.Common.Licensing
{
    public enum LicensingEventType
    {
    }

    public interface IBasesStatus
    {
    }

    public interface ILicensingDataStorage
    {
    }

    public interface ILicensingProvider : ILicensingStatusProvider
    {
    }

    public class ProxySettings
    {
        public ProxySettings(string address)
        {
        }
    }
}
