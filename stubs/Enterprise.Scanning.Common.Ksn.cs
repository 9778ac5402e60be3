// Stand-in for the product's scanning KSN helpers (namespace Enterprise.Scanning.Common.Ksn): a small replacement written for this layer, not the product's code.
using Enterprise.Configuration;
using Enterprise.Configuration.UpdateNotifications;
using Exchange.Scanning.Antispam.Interop;

namespace Enterprise.Scanning.Common.Ksn
{
    public class ProxySettingsUpdater
    {
        public ProxySettingsUpdater(IConfigurationManager configurationManager, SubsetUpdatingNotifier subsetUpdatingNotifier, AntispamInfrastructure antispamInfrastructure)
        {
        }
    }
}
