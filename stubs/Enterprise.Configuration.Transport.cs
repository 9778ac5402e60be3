// Stand-in for the product's configuration transport library (namespace Enterprise.Configuration.Transport): a small replacement written for this layer, not the product's code.
using System;
using Enterprise.Configuration.Persistence;
using Enterprise.Configuration.Storage;
using Enterprise.Configuration.UpdateNotifications;

namespace Enterprise.Configuration.Transport
{
    public interface ISettingsService
    {
        object LoadSubset(Type subsetType);
    }

    public class RemoteConfigManager : IConfigurationManager
    {
        private readonly ISettingsService _settingsService;

        public RemoteConfigManager(ISettingsService settingsService, IXmlSubsetSerializerProvider subsetSerializerProvider, SubsetUpdatingNotifier subsetUpdatingNotifier, ISubsetTypeManager subsetTypeManager)
        {
            _settingsService = settingsService;
        }

        public object Load(Type subsetType)
        {
            object subset = _settingsService.LoadSubset(subsetType);
            if (subset == null)
            {
                throw new InvalidOperationException("The settings service returned no subset of type " + subsetType.Name + ".");
            }
            return subset;
        }
    }
}
