/*
 * Creates the updater's infrastructure config holder after making sure its four folders exist.
 * Create and CreateModifiable differ only in the saveChanges flag passed to the holder.
 */
using Enterprise.Common.Helpers;

namespace Enterprise.Containers.Updater
{
    public static class UpdaterInfrastructureConfigHolderFactory
    {
        public static InfrastructureConfigHolder Create(string installationFolder, string kvdbDataFolder, string basesFolder, string moduleCacheFolder)
        {
            return Create(installationFolder, kvdbDataFolder, basesFolder, moduleCacheFolder, false);
        }

        public static InfrastructureConfigHolder CreateModifiable(string installationFolder, string kvdbDataFolder, string basesFolder, string moduleCacheFolder)
        {
            return Create(installationFolder, kvdbDataFolder, basesFolder, moduleCacheFolder, true);
        }

        private static InfrastructureConfigHolder Create(string installationFolder, string kvdbDataFolder, string basesFolder, string moduleCacheFolder, bool saveChanges)
        {
            // Directories are ensured before the holder is built, so the paths handed to it point
            // at existing folders.
            PathHelper.EnsureDirectoryExists(installationFolder);
            PathHelper.EnsureDirectoryExists(kvdbDataFolder);
            PathHelper.EnsureDirectoryExists(basesFolder);
            PathHelper.EnsureDirectoryExists(moduleCacheFolder);
            return new InfrastructureConfigHolder(
                installationFolder,
                System.IO.Path.Combine(installationFolder, "updater_settings.kvdb"),
                System.IO.Path.Combine(kvdbDataFolder, "updater_storage.kvdb"),
                new[] { "app_core.esm", "updater.esm", "ksn.esm", "instrumental.esm", "crypto_pdk.esm" },
                saveChanges)
                   {
                       // The nested initializer sets properties on the holder's existing
                       // InfrastructureConfig object rather than assigning a new one.
                       InfrastructureConfig =
                           {
                               PragueModulesFolder = installationFolder,
                               BasesFolder = basesFolder,
                               ModuleCacheFolder = moduleCacheFolder
                           }
                   };
        }
    }
}
