// Stand-in for the product's application infrastructure interfaces library (namespace Enterprise.AI.Interfaces): a small replacement written for this layer, not the product's code.
namespace Enterprise.AI.Interfaces
{
    public interface IKsnStateChangeHandler
    {
    }

    public interface IKsnStatisticsPermissionChecker
    {
    }

    public class InfrastructureConfig
    {
        public InfrastructureConfig(string appCoreDllFolder, string settingsDbFilePath, string dataDbFilePath, bool saveSettingsChanges, bool saveDataChanges, string[] esmFiles)
        {
            AppCoreDllFolder = appCoreDllFolder;
            SettingsDbFilePath = settingsDbFilePath;
            DataDbFilePath = dataDbFilePath;
            SaveSettingsChanges = saveSettingsChanges;
            SaveDataChanges = saveDataChanges;
            EsmFiles = esmFiles;
        }

        public string AppCoreDllFolder { get; }
        public string SettingsDbFilePath { get; }
        public string DataDbFilePath { get; }
        public bool SaveSettingsChanges { get; }
        public bool SaveDataChanges { get; }
        public string[] EsmFiles { get; }
        public string PragueModulesFolder { get; set; }
        public string BasesFolder { get; set; }
        public string ModuleCacheFolder { get; set; }
    }
}
